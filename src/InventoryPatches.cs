/*
 * Harmony patches that make inventory slots, cooking and status changes follow this mod's staged
 * food definitions. For food items, SetItem and UpdateCookedAmount both end in Apply, which reads
 * the cooking stage from the item data and sets the slot's icon, tint and name for that stage.
 * Vanilla cooking is skipped for food items, and the stage is recomputed through FoodMarker.
 * Status increases on the local player pass through FoodPlayerState. A deliberate, non-natural
 * poison cure also clears that state's food poison timers.
 */
using HarmonyLib; using TMPro; using UnityEngine; using UnityEngine.UI;

namespace MinecraftFoods;
[HarmonyPatch(typeof(InventoryItemUI), nameof(InventoryItemUI.SetItem))]
internal static class SlotPatch {
  private static void Prefix(InventoryItemUI __instance, ItemSlot slot) {
    // For food prefabs, the slot's data is stored on the UI before the original SetItem runs, so
    // _itemData already holds it during the call and afterwards.
    if (slot?.prefab && slot.prefab.GetComponent<FoodMarker>()) __instance._itemData = slot.data;
  }
  private static void Postfix(InventoryItemUI __instance, ItemSlot slot) {
    if (slot == null || !slot.prefab) return;
    Apply(__instance, slot.prefab, slot.data);
  }
  /// <summary>
  /// Returns without changing anything for prefabs that are not food or that have no definition.
  /// Otherwise the stage read from the data selects the texture, tint and name, and nameText is
  /// optional.
  /// </summary>
  internal static void Apply(InventoryItemUI ui, Item prefab, ItemInstanceData data) {
    var marker = prefab ? prefab.GetComponent<FoodMarker>() : null;
    if (!marker || marker.Definition == null) return;
    int stage = FoodMarker.ReadStage(data);
    ui.icon.texture = Visuals.IconFor(marker.Definition.TextureAt(stage));
    ui.icon.color = marker.Definition.TintAt(stage);
    if (ui.nameText) ui.nameText.text = marker.Definition.NameAt(stage);
  }
}
[HarmonyPatch(typeof(InventoryItemUI), nameof(InventoryItemUI.UpdateCookedAmount))]
internal static class SlotCookingPatch {
  /// <summary>
  /// The four-underscore parameter is Harmony's injection of the private field _itemPrefab.
  /// UpdateCookedAmount receives no slot, so the data stored by SlotPatch's prefix is used instead.
  /// </summary>
  private static void Postfix(InventoryItemUI __instance, Item ____itemPrefab) => SlotPatch.Apply(__instance, ____itemPrefab, __instance._itemData);
}
[HarmonyPatch(typeof(ItemCooking), nameof(ItemCooking.UpdateCookedBehavior))]
internal static class CookingPatch {
  /// <summary>
  /// Returns true, and so runs vanilla, for anything without a food definition. For foods it
  /// returns false and the original method is skipped entirely.
  /// </summary>
  private static bool Prefix(ItemCooking __instance) {
    var marker = __instance.GetComponent<FoodMarker>();
    if (!marker || marker.Definition == null) return true;
    __instance.GetComponent<Item>().GetData<IntItemData>(DataEntryKey.CookedAmount);
    marker.Refresh();
    // Wrecks only once the refreshed stage reaches the definition's wreck threshold and the object
    // still carries a FoodEatAction.
    if (marker.Stage >= marker.Definition.wreck && __instance.GetComponent<FoodEatAction>()) __instance.Wreck();
    return false;
  }
}
[HarmonyPatch(typeof(CharacterAfflictions), nameof(CharacterAfflictions.AddStatus))]
internal static class StatusPatch {
  private static readonly System.Reflection.FieldInfo Invincible = AccessTools.Field(typeof(CharacterData), "isInvincible");
  /// <summary>
  /// Because amount is passed by ref, FilterStatus can change how much the original AddStatus
  /// applies.
  /// </summary>
  private static void Prefix(CharacterAfflictions __instance, CharacterAfflictions.STATUSTYPE statusType, ref float amount, bool fromRPC, bool ignoreInvincibility) {
    var character = __instance.character;
    // Only locally initiated changes on a living, unlocked, ordinary local character outside the
    // airport are filtered. Every other case falls through to vanilla unchanged.
    if (!character || !character.IsLocal || fromRPC || character.statusesLocked || character.data.dead || character.isZombie || character.isScoutmaster || character.data.isSkeleton || FoodPlayerState.InAirport(__instance)) return;
    if (Invincible.GetValue(character.data) is true && !ignoreInvincibility) return; // preserve vanilla protection; never overlap it.
    // Hunger for a character that cannot get hungry is left to vanilla.
    if (statusType == CharacterAfflictions.STATUSTYPE.Hunger && !__instance.canGetHungry) return;
    var state = character.GetComponent<FoodPlayerState>();
    if (state) state.FilterStatus(statusType, ref amount);
  }
}
[HarmonyPatch(typeof(CharacterAfflictions), nameof(CharacterAfflictions.SubtractStatus))]
internal static class CurePatch {
  private static void Postfix(CharacterAfflictions __instance, CharacterAfflictions.STATUSTYPE statusType, float amount, bool fromRPC, bool decreasedNaturally) {
    // Only a positive, locally initiated Poison reduction that is not natural decay, on an
    // unlocked local character, clears the food poison timers.
    if (statusType != CharacterAfflictions.STATUSTYPE.Poison || amount <= 0 || fromRPC || decreasedNaturally || !__instance.character || !__instance.character.IsLocal || __instance.character.statusesLocked) return;
    var state = __instance.character.GetComponent<FoodPlayerState>();
    if (state) state.RemoveFoodPoisonTimers();
  }
}
