/*
 * Rewrites every Luggage spawn pool after the game populates loot data, so that the registered
 * foods take a configured share of each pool's weight. Existing entries are scaled up, and a food
 * target is derived from the share. That target is split across four tiers using per-pool budgets,
 * and within each tier by the foods' own weights. When Registered is empty the postfix does
 * nothing, so it only acts once registration has filled that list.
 */
using HarmonyLib; using System; using System.Collections.Generic; using System.Linq;
namespace MinecraftFoods;
[HarmonyPatch(typeof(LootData), nameof(LootData.PopulateLootData))]
internal static class LootPatch {
  private static void Postfix() {
    if (Plugin.Registered.Count == 0 || LootData.AllSpawnWeightData == null) return;
    var byId = Plugin.Registered.ToDictionary(x => x.itemID, x => x.GetComponent<FoodMarker>().Definition);
    foreach (var pool in LootData.AllSpawnWeightData) {
      if (!pool.Key.ToString().StartsWith("Luggage", StringComparison.Ordinal)) continue;
      double share = ShareFor(pool.Key.ToString());
      // Food entries are removed first so that the original sum counts only vanilla items. With a
      // share of 0 the foods are left out of the pool entirely.
      foreach (ushort id in byId.Keys) pool.Value.Remove(id);
      if (share <= 0) continue;
      // Scaling vanilla weights by 128 keeps their ratios but gives integer rounding room, so
      // small food weights stay distinct.
      foreach (ushort id in pool.Value.Keys.ToArray()) pool.Value[id] *= 128;
      double original = pool.Value.Values.Sum(v => (double)v);
      // Solving ours / (original + ours) = share. For example, a share of 0.25 and an original of
      // 1000 give 1000 × 0.25 / 0.75 ≈ 333.3.
      double target = original * share / (1 - share);
      // An empty pool has no ratio to preserve, so the raw food weights are used.
      if (original == 0) target = byId.Values.Sum(v => v.weight);
      string poolName = pool.Key.ToString();
      var tierWeights = poolName == "LuggageCursed"
        ? new Dictionary<string, double> { ["common"] = 35, ["uncommon"] = 25, ["rare"] = 30, ["special"] = 10 }
        : poolName == "LuggageClown"
          ? new Dictionary<string, double> { ["common"] = 45, ["uncommon"] = 30, ["rare"] = 18, ["special"] = 7 }
          : new Dictionary<string, double> { ["common"] = 60, ["uncommon"] = 25, ["rare"] = 12, ["special"] = 3 };
      var weightByTier = byId.Values.GroupBy(f => LootTier(f, poolName)).ToDictionary(g => g.Key, g => g.Sum(f => f.weight));
      // Every tier gets the pool-specific cursed/clown/normal budget; within a tier, the food weights set the
      // relative odds. Every registered food keeps a weight of at least 1.
      foreach (var f in byId) {
        string tier = LootTier(f.Value, poolName);
        // For example, a common food of weight 2 in a common tier totalling 4, in an ordinary
        // pool, gets 0.60 × 2 / 4 = 0.3, so round(333.3 × 0.3) = 100. The shares add up to the
        // target only when all four tiers contain foods.
        double weight = tierWeights[tier] / 100 * f.Value.weight / weightByTier[tier];
        pool.Value[f.Key] = Math.Max(1, (int)Math.Round(target * weight));
      }
    }
  }
  /// <summary>
  /// The cursed and clown pools have their own settings, and every other Luggage pool uses the
  /// ordinary share.
  /// </summary>
  internal static double ShareFor(string poolName) => poolName == "LuggageCursed"
        ? Plugin.CursedLootShare.Value
        : poolName == "LuggageClown" ? Plugin.ClownLootShare.Value : Plugin.LootShare.Value;
  /// <summary>
  /// Always returns one of the four keys present in tierWeights, so the lookup above cannot miss. A
  /// null or unrecognised rarity becomes common, and epic maps to special.
  /// </summary>
  private static string LootTier(FoodDefinition food, string poolName) {
    if (food.id is "golden_apple" or "enchanted_golden_apple" or "chorus_fruit") return "special";
    if (poolName == "LuggageCursed" && food.id == "rotten_flesh") return "uncommon";
    string rarity = food.rarity?.ToLowerInvariant();
    return rarity == "epic" ? "special" : rarity is "uncommon" or "rare" or "special" ? rarity : "common";
  }
}
