/*
 * Checks every food definition against the item registered for it, matched by FoodMarker.foodId:
 * its place in the item database, its marker, built model, icon, names, cooking, eat and use
 * actions and luggage spawn weights. Failures are gathered for every food rather than stopping at
 * the first, then thrown together in one exception; with none, a pass is logged.
 */
using HarmonyLib; using System; using System.Collections.Generic; using System.Linq; using Zorro.Core;

namespace MinecraftFoods;
// --mcfoods-audit: checks every registered food and throws listing all failures.
internal static class RuntimeAudit {
  internal static void Run() {
    var failures = new List<string>(); var lookup = SingletonAsset<ItemDatabase>.Instance.itemLookup;
    foreach (FoodDefinition food in Plugin.Foods.Values) {
      void Check(bool ok, string what) { if (!ok) failures.Add(food.id + ": " + what); }
      Item item = Plugin.Registered.FirstOrDefault(x => x.GetComponent<FoodMarker>().foodId == food.id);
      Check(item && lookup.TryGetValue(item.itemID, out Item found) && found == item, "not registered under its itemID");
      if (!item) continue;
      var marker = item.GetComponent<FoodMarker>();
      Check(marker.Definition == food, "definition");
      Check(marker.mesh && marker.visual && marker.mesh.sharedMesh && marker.mesh.sharedMesh.vertices.Length > 0, "model not built");
      Check(item.UIData.icon, "icon");
      // Stages run from 0 to food.wreck inclusive, so wreck 3 checks four names, each picked by
      // food.Cooked.
      for (int stage = 0; stage <= food.wreck; stage++) Check(!string.IsNullOrEmpty(food.Cooked(stage) ? food.cookedName : food.name), "name at stage " + stage);
      // disableCooking is private, so it is read through Harmony's AccessTools.
      Check(!(bool)AccessTools.Field(typeof(ItemCooking), "disableCooking").GetValue(item.GetComponent<ItemCooking>()), "cooking off");
      Check(item.GetComponent<FoodEatAction>()?.OnCastFinished == true, "eat action");
      Check(food.uses <= 1 || item.GetComponent<Action_ReduceUses>(), "Action_ReduceUses");
      // Only luggage pools that LootPatch.ShareFor gives a share above zero need a positive
      // weight.
      foreach (var pool in LootData.AllSpawnWeightData.Where(x => x.Key.ToString().StartsWith("Luggage", StringComparison.Ordinal) && LootPatch.ShareFor(x.Key.ToString()) > 0))
        Check(pool.Value.TryGetValue(item.itemID, out int weight) && weight > 0, "no weight in " + pool.Key);
    }
    if (failures.Count > 0) throw new InvalidOperationException("Runtime audit failed:\n" + string.Join("\n", failures));
    Plugin.Log.LogInfo($"AUDIT PASSED: {Plugin.Registered.Count} foods checked.");
  }
}
