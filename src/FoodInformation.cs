/*
 * Builds the rich-text tooltip for a food at its current cooking stage, listing hunger and
 * stamina, special effects, burn poison, weight and cooking progress, followed by a preview of the
 * next stage. `Good` and `Bad` wrap text in green and purple color tags. The numbers shown are the
 * fractional amounts from `FoodPlayerState.Eat` multiplied by 100.
 */
using System.Text;
using UnityEngine;

namespace MinecraftFoods
{
    internal static class FoodInformation
    {
        private static string Good(string s) => "<color=#9CDF62>" + s + "</color>";
        private static string Bad(string s) => "<color=#BF68E6>" + s + "</color>";
        private static string Special(FoodDefinition f, int s)
        {
            // Burned food has no special effects, and `Describe` returns before using this text.
            if (s >= f.wreck) return "";
            switch (f.id)
            {
                // Stage adds to the poison, matching `Eat`. At stage 2, for example, the immediate
                // poison is 30 + 5 = 35 and the later poison is 35 + 10 = 45.
                case "pufferfish": return Bad($"获得 {30 + 2.5f * s:0.#} 点中毒；60 秒内再累积 {35 + 5 * s} 点中毒\n15 秒内增加 15 点饥饿、20 点嗜睡（其中 10 点立即生效）");
                case "rotten_flesh": return Bad("80% 概率在 30 秒内增加 20 点饥饿" + (s > 0 ? $"；增加 {Mathf.Min(50, 5 * s)} 点中毒" : ""));
                case "spider_eye": return Bad($"立即增加 {5 + 2.5f * s:0.#} 点中毒，4 秒内再增加 {5 + 2.5f * s:0.#} 点");
                case "poisonous_potato": return Bad($"60% 概率立即增加 {5 + 2.5f * s:0.#} 点中毒，5 秒内再增加 {5 + 2.5f * s:0.#} 点");
                // Raw meat and fish carry a risk only at stage 0, so any cooking clears the line.
                case "chicken": return s == 0 ? Bad("30% 概率增加 12 点中毒；烤熟消除生食风险") : "";
                case "beef":
                case "mutton":
                case "rabbit":
                case "porkchop": return s == 0 ? Bad("15% 概率增加 8 点中毒；烤熟消除生食风险") : "";
                case "salmon":
                case "cod": return s == 0 ? Bad("20% 概率增加 10 点中毒；烤熟消除生食风险") : "";
                case "tropical_fish": return s == 0 ? Bad("20% 概率增加 10 点中毒；加热消除生食风险") : "";
                default:
                    // Once scorched, the six foods with special effects show only an expired note,
                    // matching the `unscorched` guard in `Eat`; the other foods show nothing.
                    if (s >= f.scorch) return (f.id == "golden_apple" || f.id == "enchanted_golden_apple" || f.id == "milk_bucket" ||
                        f.id == "honey_bottle" || f.id == "chorus_fruit" || f.id == "suspicious_stew") ? Bad("烧焦：特殊效果已失效") : "";
                    switch (f.id)
                    {
                        case "golden_apple":
                            return Good("获得 5 秒无敌；5 秒内移除 20 点受伤\n获得 20 点受伤吸收盾，持续 60 秒") +
                                (Plugin.AppleAftereffects.Value ? "\n" + Bad("无敌结束后：睡意值拉满并维持 6 秒") : "");
                        case "enchanted_golden_apple":
                            return Good("获得 12 秒无敌；20 秒内移除 80 点受伤\n获得 80 点受伤吸收盾，持续 60 秒\n60 秒内受伤减少 20%，免疫炎热增长") +
                                (Plugin.AppleAftereffects.Value ? "\n" + Bad("无敌结束后：睡意值拉满并维持 12 秒") : "");
                        case "honey_bottle": return Good("移除全部中毒及本模组持续中毒；同时清除孢子");
                        case "milk_bucket": return Good("清除临时效果、全部中毒与嗜睡") + "\n" + Bad("同时移除无敌、吸收盾等正面效果");
                        case "chorus_fruit": return Good("随机传送至水平 30 米内安全落脚点；无落脚点则留在原地");
                        case "suspicious_stew": return "随机获得以下之一（每项 12.5%）：\n" + Good("8 秒恢复 15 点受伤／20 点额外体力／6 秒低重力／4 秒免疫炎热增长") +
                            "\n" + Bad("8 秒失明／5 点中毒并在 12 秒内再增加 15 点／10 点嗜睡／8 秒内增加 15 点受伤");
                        default: return "";
                    }
            }
        }

        internal static string Describe(FoodMarker m)
        {
            var food = m.Definition;
            if (food == null) return "";
            int s = m.Stage;
            var builder = new StringBuilder();
            // Burned food returns early with just a warning and the description.
            if (s >= food.wreck) return Bad("已烧毁，无法食用") + "\n" + food.description;
            builder.AppendLine(Good($"移除 {food.HungerAt(s):0.#} 点饥饿值"));
            if (food.BonusAt(s) > 0) builder.AppendLine(Good($"获得 {food.BonusAt(s):0.#} 点额外体力"));
            var special = Special(food, s);
            if (special.Length > 0) builder.AppendLine(special);
            // Fractional burn poison is shown in display units, so 0.3 becomes 30.
            if (food.BurnPoisonAt(s) > 0) builder.AppendLine(Bad($"烧焦额外增加 {food.BurnPoisonAt(s) * 100f:0.#} 点中毒"));
            var item = m.GetComponent<Item>();
            // Displayed weight is `CarryWeight` scaled by 2.5.
            builder.AppendLine($"<color=#B87838>{item.CarryWeight * 2.5f:0.#} 重量</color>");
            builder.AppendLine($"已烹饪 {s} 次；{food.scorch} 次起烧焦，{food.wreck} 次烧毁");
            // The preview warns instead of listing values when the next heating would burn the
            // food.
            if (s + 1 >= food.wreck) builder.AppendLine(Bad("下次烹饪：烧毁，无法食用"));
            else
            {
                builder.AppendLine("下次烹饪：" + food.NameAt(s + 1));
                builder.AppendLine(Good($"· 移除 {food.HungerAt(s + 1):0.#} 点饥饿；获得 {food.BonusAt(s + 1):0.#} 点额外体力"));
                if (food.BurnPoisonAt(s + 1) > 0) builder.AppendLine(Bad($"· 烧焦附加 {food.BurnPoisonAt(s + 1) * 100f:0.#} 点中毒"));
                if (food.id == "pufferfish" || food.id == "rotten_flesh" || food.id == "spider_eye" || food.id == "poisonous_potato")
                    builder.AppendLine(Bad("· 有毒食物加热后毒性继续增加"));
            }
            if (food.uses > 1) builder.AppendLine($"可食用 {food.uses} 次，以上为每次效果");
            // `TrimEnd` removes the newline left by the last `AppendLine`.
            return builder.ToString().TrimEnd();
        }
    }
}
