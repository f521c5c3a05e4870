/*
 * Harmony prefixes replace `Item.GetName` and `Item.GetItemName` for items whose `FoodMarker` has
 * a known definition, so the name reflects the cooking stage. Returning false skips the original
 * method; returning true leaves other items unchanged.
 */
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using Zorro.Core;
using Zorro.Core.Serizalization;

namespace MinecraftFoods
{
    [HarmonyPatch(typeof(Item), "GetName")]
    internal static class NamePatch
    {
        private static bool Prefix(Item __instance, ref string __result)
        {
            var m = __instance.GetComponent<FoodMarker>();
            if (m && m.Definition != null)
            {
                __result = m.Definition.NameAt(m.Stage);
                return false;
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(Item), "GetItemName")]
    internal static class CookedNamePatch
    {
        private static bool Prefix(Item __instance, ItemInstanceData data, ref string __result)
        {
            var m = __instance.GetComponent<FoodMarker>();
            if (m && m.Definition != null)
            {
                // When instance data is passed in, the stage comes from that data rather than from
                // the item's own.
                __result = m.Definition.NameAt(data == null ? m.Stage : FoodMarker.ReadStage(data));
                return false;
            }
            return true;
        }
    }
}
