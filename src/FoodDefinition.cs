/*
 * Describes foods loaded into a serializable `Catalogue` and derives each value from a cooking
 * stage. `FoodMarker`, on an item, reads that stage from the item's `CookedAmount` data and
 * re-renders the mesh, material and collider whenever it changes. `FoodEatAction` checks whether
 * the item can be eaten, passes the definition and stage to the character's `FoodPlayerState`, and
 * then either reduces the item's uses or consumes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MinecraftFoods
{
    [Serializable]
    public sealed class Catalogue { public FoodDefinition[] foods; }

    [Serializable]
    public sealed class FoodDefinition
    {
        public string id, name, texture, cookedName, cookedTexture;
        public string rarity, description, effectDescription;
        public float hunger, bonusStamina;
        public float cookedHunger, cookedBonusStamina;
        public int scorch, wreck, weight;
        public float burnPoison;
        /// <summary>
        /// Defaults to a single use when the catalogue omits the field.
        /// </summary>
        public int uses = 1;

        public bool HasCooked => !string.IsNullOrEmpty(cookedTexture);
        /// <summary>
        /// A food counts as cooked only if it has a cooked texture and has been heated at least
        /// once.
        /// </summary>
        public bool Cooked(int stage) => HasCooked && stage >= 1;
        public string NameAt(int stage)
        {
            var baseName = Cooked(stage) ? cookedName : name;
            // `wreck` is checked before `scorch`, so a stage at or past both gets the burned
            // suffix.
            if (stage >= wreck) return baseName + "（烧毁，不能食用）";
            if (stage >= scorch) return baseName + "（烧焦）";
            // Only foods without a cooked variant show a heating count, because for the others the
            // cooked name already marks the change.
            return stage <= 0 || HasCooked ? baseName : baseName + "（加热" + stage + "次）";
        }
        public string TextureAt(int stage) => Cooked(stage) ? cookedTexture : texture;
        /// <summary>
        /// Scales nutrition down once the food is scorched. With `scorch` 3 and `wreck` 6: stage 2
        /// gives 1, stage 3 gives 0.7, stage 4 gives 0.4, stage 5 hits the 0.1 floor, and stage 6
        /// gives 0.
        /// </summary>
        public float NutritionFactor(int stage) => stage < wreck ? (stage < scorch ? 1f : Mathf.Max(0.1f, 1f - 0.3f * (stage - scorch + 1))) : 0f;
        /// <summary>
        /// Any stage of 1 or more uses the cooked values, even for foods with no cooked variant.
        /// </summary>
        public float HungerAt(int stage) => (stage >= 1 ? cookedHunger : hunger) * NutritionFactor(stage);
        public float BonusAt(int stage) => (stage >= 1 ? cookedBonusStamina : bonusStamina) * NutritionFactor(stage);
        /// <summary>
        /// Applies only between `scorch` and `wreck`, growing with each stage past `scorch`. For
        /// example, a `burnPoison` of 0.15 gives 0.15 at `scorch` and 0.3 one stage later, capped
        /// at 0.6.
        /// </summary>
        public float BurnPoisonAt(int stage) => stage >= scorch && stage < wreck ? Mathf.Min(0.6f, burnPoison * (stage - scorch + 1)) : 0f;
        public Color TintAt(int stage)
        {
            if (stage >= wreck) return new Color(0.08f, 0.065f, 0.055f);
            // Moves from brown toward near-black as the stage goes from `scorch` toward `wreck`.
            if (stage >= scorch) return Color.Lerp(new Color(0.48f, 0.30f, 0.20f), new Color(0.12f, 0.09f, 0.07f), (stage - scorch) / (float)Mathf.Max(1, wreck - scorch));
            return stage == 0 ? Color.white : Color.Lerp(Color.white, new Color(0.77f, 0.64f, 0.47f), stage / (float)scorch);
        }
    }

    public sealed class FoodMarker : MonoBehaviour
    {
        public string foodId;
        public MeshFilter mesh;
        public MeshRenderer visual;
        public float meshSize;
        private Item item;
        /// <summary>
        /// A null id is looked up as an empty key. This returns null when the id is not in
        /// `Plugin.Foods`.
        /// </summary>
        public FoodDefinition Definition => Plugin.Foods.TryGetValue(foodId ?? "", out var f) ? f : null;
        /// <summary>
        /// Falls back to `GetComponent` when `Awake` has not yet cached the item. Stages are
        /// clamped to the range 0 to 12.
        /// </summary>
        public int Stage => ReadStage(item ? item.data : GetComponent<Item>()?.data);
        public static int ReadStage(ItemInstanceData data) =>
            data != null && data.TryGetDataEntry<IntItemData>(DataEntryKey.CookedAmount, out var x) ? Mathf.Clamp(x.Value, 0, 12) : 0;
        private void Awake() => item = GetComponent<Item>();
        private int lastStage = -1;
        public void Refresh()
        {
            var food = Definition;
            if (food == null || !visual || !mesh) return;
            // Caching the stage lets `LateUpdate` redraw only when it changes.
            lastStage = Stage;
            mesh.sharedMesh = Visuals.MeshFor(food.TextureAt(lastStage));
            visual.sharedMaterial = Visuals.MaterialFor(food.TextureAt(lastStage), food.TintAt(lastStage));
            var c = visual.GetComponent<BoxCollider>();
            if (c)
            {
                c.center = mesh.sharedMesh.bounds.center;
                c.size = new Vector3(mesh.sharedMesh.bounds.size.x, mesh.sharedMesh.bounds.size.y, 0.09f);
            }
        }
        private void LateUpdate()
        {
            if (Stage != lastStage) Refresh();
        }
    }

    public sealed class FoodEatAction : ItemAction
    {
        private float lastUse = -100f;
        public override void RunAction()
        {
            var c = character;
            var marker = item.GetComponent<FoodMarker>();
            // Blocks non-local characters, items already being consumed, uses within 0.3 s of the
            // last one, and burned food.
            if (!c || !c.IsLocal || !marker || item.consuming || Time.time - lastUse < 0.3f || marker.Stage >= marker.Definition.wreck) return;
            // When the item tracks uses, it cannot be eaten once none remain.
            if (item.totalUses > 0 && item.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value <= 0) return;
            lastUse = Time.time;
            (c.GetComponent<FoodPlayerState>() ?? c.gameObject.AddComponent<FoodPlayerState>()).Eat(marker.Definition, marker.Stage);
            // Multi-use items lose one use; single-use items are consumed.
            if (item.totalUses > 1) item.GetComponent<Action_ReduceUses>().RunAction();
            else item.StartCoroutine(item.ConsumeDelayed(true));
        }
    }
}
