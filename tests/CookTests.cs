/*
 * Checks that a food's cooking stage, kept as CookedAmount in its item data, drives its mesh,
 * material, tint, collider, eat action, name and inventory slot view. Cooked builds instance data
 * already at a given stage, so names and slots can be checked without cooking an item.
 */
using MinecraftFoods; using TMPro; using UnityEngine; using UnityEngine.UI;

[Collection("game")]
public sealed class CookTests {
  static FoodDefinition Beef => Plugin.Foods["beef"];
  static ItemInstanceData Cooked(int stage) { var data = new ItemInstanceData(); data.data[DataEntryKey.CookedAmount] = new IntItemData { Value = stage }; return data; }

  [Fact]
  public void Each_step_raises_the_stage_the_model_follows_and_at_wreck_the_food_is_wrecked() {
    var item = Game.Spawn("beef"); var cooking = item.GetComponent<ItemCooking>(); var marker = item.GetComponent<FoodMarker>();
    // Beef is cooked one step at a time up to its wreck stage, and it keeps its eat action only
    // below wreck.
    for (int stage = 1; stage <= Beef.wreck; stage++) {
      cooking.Cook();
      Assert.Equal(stage, marker.Stage);
      Assert.Equal(Beef.TextureAt(stage), marker.mesh.sharedMesh.name); Assert.Equal(Beef.TextureAt(stage), marker.visual.sharedMaterial.mainTexture.name);
      Assert.Equal(Beef.TintAt(stage), marker.visual.sharedMaterial.color);
      Assert.Equal(marker.mesh.sharedMesh.bounds.size.x, marker.visual.GetComponent<BoxCollider>().size.x);
      Assert.Equal(stage < Beef.wreck, (bool)item.GetComponent<FoodEatAction>());
    }
    // Setting the data back to 0 and running frames restores the raw model, so the marker follows
    // the stored stage and not only Cook calls.
    item.GetData<IntItemData>(DataEntryKey.CookedAmount).Value = 0; Game.Frames(.05f);
    Assert.Equal("beef", marker.mesh.sharedMesh.name);
  }

  [Fact]
  public void The_name_follows_the_stage() {
    var beef = Game.Spawn("beef"); var fish = Game.Spawn("tropical_fish");
    Assert.Equal("生牛肉", beef.GetName());
    // Tropical fish has no cooked name of its own, so its name gets a cook count. With null data,
    // beef's name is the one for its current stage, 1.
    beef.GetComponent<ItemCooking>().Cook(); fish.GetComponent<ItemCooking>().Cook();
    Assert.Equal("牛排", beef.GetName()); Assert.Equal("热带鱼（加热1次）", fish.GetName());
    Assert.Equal("牛排（烧焦）", beef.GetItemName(Cooked(Beef.scorch))); Assert.Equal("牛排（烧毁，不能食用）", beef.GetItemName(Cooked(Beef.wreck)));
    Assert.Equal("牛排", beef.GetItemName(null));
  }

  [Fact]
  public void An_inventory_slot_shows_the_icon_tint_and_name_of_the_stage_and_follows_a_new_one() {
    var ui = new GameObject("Slot").AddComponent<InventoryItemUI>(); ui.icon = ui.gameObject.AddComponent<RawImage>(); ui.nameText = ui.gameObject.AddComponent<TextMeshProUGUI>();
    var data = Cooked(1);
    ui.SetItem(new ItemSlot { prefab = Game.Prefab("beef"), data = data });
    Assert.Equal("cooked_beef", ui.icon.texture.name); Assert.Equal(Beef.TintAt(1), ui.icon.color); Assert.Equal("牛排", ui.nameText.text);
    ((IntItemData)data.data[DataEntryKey.CookedAmount]).Value = Beef.scorch; ui.UpdateCookedAmount();
    Assert.Equal(Beef.TintAt(Beef.scorch), ui.icon.color); Assert.Equal("牛排（烧焦）", ui.nameText.text);
    // Item 0 isn't one of these foods, so its slot keeps its own name and a plain tint halfway
    // from white.
    var trailMix = Zorro.Core.SingletonAsset<ItemDatabase>.Instance.itemLookup[0];
    ui.SetItem(new ItemSlot { prefab = trailMix, data = Cooked(2) });
    Assert.Equal("TrailMix", ui.nameText.text); Assert.Equal(Color.Lerp(Color.white, new Color(.4f, .3f, .2f), .5f), ui.icon.color);
  }
}
