/*
 * Checks what loading the plug-in produces: the registered foods with unique item IDs, models and
 * icons, and how foods are split across luggage loot pools by the configured shares. Separate runs
 * of the example check the audit exit codes, a broken catalogue and a changed grip template.
 */
using System; using System.IO; using System.Linq; using MinecraftFoods; using UnityEngine; using Zorro.Core;

[Collection("game")]
public sealed class LoadTests {
  [Fact]
  public void Every_catalogue_food_is_registered_with_model_and_icon_and_diagnostics_are_written() {
    Assert.Equal(19, Plugin.Foods.Count);
    foreach (FoodDefinition food in Plugin.Foods.Values) {
      Item item = Game.Prefab(food.id);
      Assert.Same(item, SingletonAsset<ItemDatabase>.Instance.itemLookup[item.itemID]);
      Assert.Equal(food.name, item.UIData.itemName); Assert.True(item.UIData.icon);
      Assert.Equal(4 * (2 * 16 * 16 + 4 * 16), item.GetComponent<FoodMarker>().mesh.sharedMesh.vertices.Length); // opaque 16x16: front, back and border sides
    }
    Assert.Equal(19, Plugin.Registered.Select(x => x.itemID).Distinct().Count());
    Assert.Contains("LuggageClown: Minecraft", File.ReadAllText(Path.Combine(BepInEx.Paths.BepInExRootPath, "MinecraftFoods-diagnostics.txt")));
    // A model with a renderer below it is replaced whole, where the model stood.
    Item nested = Game.Spawn("beef"); var marker = nested.GetComponent<FoodMarker>();
    var below = new GameObject("Below"); below.transform.SetParent(marker.visual.transform, false); below.transform.localPosition = Vector3.one; below.AddComponent<MeshRenderer>();
    Visuals.Build(nested, marker);
    // Build destroys the model together with its child, skips the dead child, and puts the one new
    // model where the old one stood.
    Assert.Equal(new Vector3(0, .05f, 0), Assert.Single(nested.GetComponentsInChildren<MeshRenderer>(true)).transform.localPosition);
  }

  static double Share(SpawnPool pool, Func<FoodDefinition, bool> which) {
    var weights = LootData.AllSpawnWeightData[pool];
    // The share of a pool's total spawn weight held by registered foods that match which; a food
    // absent from the pool counts 0.
    return Plugin.Registered.Where(x => which(x.GetComponent<FoodMarker>().Definition)).Sum(x => weights.TryGetValue(x.itemID, out int w) ? w : 0) / (double)weights.Values.Sum();
  }
  [Fact]
  public void Luggage_gives_the_configured_share_split_by_tier_and_share_0_leaves_foods_out() {
    LootData.PopulateLootData();
    // Each row gives a pool, the foods' share of it, and the part of that share taken by the three
    // special foods. For Cursed, .35 x .10 means those three hold .035 of the pool.
    foreach (var (pool, share, special) in new[] { (SpawnPool.LuggageBeach, .25, .03), (SpawnPool.LuggageCursed, .35, .10), (SpawnPool.LuggageClown, .30, .07) }) {
      Assert.Equal(share, Share(pool, f => true), .001);
      Assert.Equal(share * special, Share(pool, f => f.id is "golden_apple" or "enchanted_golden_apple" or "chorus_fruit"), .001);
    }
    Plugin.CursedLootShare.Value = 0; Plugin.Foods["beef"].rarity = "epic"; // an epic food outside the three special ones
    try {
      LootData.PopulateLootData(); Assert.Equal(0, Share(SpawnPool.LuggageCursed, f => true)); Assert.Equal(.25, Share(SpawnPool.LuggageJungle, f => true), 2);
      // Beef made epic falls in the tier that gets .03 of Jungle's share.
      Assert.Equal(.25 * .03, Share(SpawnPool.LuggageJungle, f => f.rarity == "epic"), .001);
    }
    finally { Plugin.CursedLootShare.Value = .35f; Plugin.Foods["beef"].rarity = "common"; LootData.PopulateLootData(); }
  }

  [Fact]
  public void Audit_run_ends_with_0() => Assert.Equal(0, Game.Run(AppContext.BaseDirectory, "--mcfoods-audit").code);

  [Fact]
  public void A_broken_catalogue_fails_the_load_is_logged_and_ends_the_audit_with_2() {
    string folder = Game.CopyOfOutput(); Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
    // Setting beef's wreck equal to its scorch, 2 and 2, makes the catalogue invalid.
    File.WriteAllText(Path.Combine(folder, "catalogue.json"), File.ReadAllText("catalogue.json").Replace("\"scorch\": 2, \"wreck\": 4", "\"scorch\": 2, \"wreck\": 2"));
    var (code, output) = Game.Run(folder, "--mcfoods-audit");
    // The load fails, the exception naming the food is printed, and the audit exits with 2.
    Assert.Equal(2, code); Assert.Contains("initialization failed: System.IO.InvalidDataException: Invalid food definition: beef", output);
  }

  [Fact]
  public void With_GripTemplate_SmallEgg_the_foods_are_made_from_NestEgg_Raven() {
    string folder = Game.CopyOfOutput(); Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
    // A config with only GripTemplate = SmallEgg makes the foods be built on NestEgg_Raven, as the
    // diagnostics file records.
    File.WriteAllText(Path.Combine(folder, "BepInEx", "config", Plugin.Id + ".cfg"), "[Visuals]\nGripTemplate = SmallEgg\n");
    Assert.Equal(0, Game.Run(folder).code);
    Assert.Contains("Grip template: NestEgg_Raven", File.ReadAllText(Path.Combine(folder, "BepInEx", "MinecraftFoods-diagnostics.txt")));
  }
}
