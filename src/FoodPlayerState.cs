/*
 * Applies food effects to one character and runs their lingering parts. `Eat` removes hunger and
 * adds stamina, then applies effects chosen by food id, with every amount being the displayed
 * value divided by 100. Effects spread over time are kept in keyed timers that `Update` ticks in
 * 0.25 s batches, only for the local character. The shield, injury resistance, heat immunity and
 * apple aftereffect are tracked as `Time.time` deadlines that `FilterStatus` and `Update` check.
 * `Apply` clears the afflictions' private airport flag around `AddStatus` when the
 * `AirportEffects` option is on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Peak.Afflictions;
using Photon.Pun;
using UnityEngine;

namespace MinecraftFoods
{
    public sealed class FoodPlayerState : MonoBehaviour
    {
        /// <summary>
        /// Injury absorption in status units. `FilterStatus` draws it down, and `Update` zeroes it
        /// once `shieldUntil` passes.
        /// </summary>
        internal float Shield;
        private float shieldUntil, resistUntil, fireUntil, afterAt, afterDrowsyDuration, drowsyHoldUntil, nextTeleport;
        /// <summary>
        /// Reflection reads and writes the private `m_inAirport` field of `CharacterAfflictions`.
        /// </summary>
        private static readonly FieldInfo Airport = AccessTools.Field(typeof(CharacterAfflictions), "m_inAirport");
        /// <summary>
        /// Keyed by effect name so that eating the same food again merges with the running timer
        /// instead of adding a second one.
        /// </summary>
        private readonly Dictionary<string, TimedStatus> timers = new Dictionary<string, TimedStatus>();
        private Character character;
        private float tick;
        /// <summary>
        /// `rate` is the amount applied per second. `healing` subtracts the status instead of
        /// adding it.
        /// </summary>
        private struct TimedStatus { internal CharacterAfflictions.STATUSTYPE status; internal float remaining, rate; internal bool healing; }
        internal static bool InAirport(CharacterAfflictions a) => (bool)Airport.GetValue(a);
        private void Awake() => character = GetComponent<Character>();
        internal void Eat(FoodDefinition f, int stage)
        {
            var a = character.refs.afflictions;
            // Catalogue values are in display units. For example, a hunger of 40 removes 0.4.
            a.SubtractStatus(CharacterAfflictions.STATUSTYPE.Hunger, f.HungerAt(stage) / 100f);
            character.AddExtraStamina(f.BonusAt(stage) / 100f);
            // Scorched food loses the special effects of honey, milk, the apples, chorus fruit and
            // stew, but keeps the poison of the harmful foods.
            bool unscorched = stage < f.scorch;
            switch (f.id)
            {
                case "pufferfish":
                    Apply(CharacterAfflictions.STATUSTYPE.Poison, .30f + .025f * stage);
                    // Spreads 0.35 plus 0.05 per stage over 60 s. At stage 0 that is about 0.0058
                    // per second.
                    Timed("puffer-poison", CharacterAfflictions.STATUSTYPE.Poison, 60, .35f + .05f * stage);
                    Timed("puffer-hunger", CharacterAfflictions.STATUSTYPE.Hunger, 15, .15f);
                    Apply(CharacterAfflictions.STATUSTYPE.Drowsy, .10f);
                    Timed("puffer-nausea", CharacterAfflictions.STATUSTYPE.Drowsy, 15, .10f);
                    break;
                case "rotten_flesh":
                    // This gives an 80% chance.
                    if (Random.value < .8f) Timed("rotten-hunger", CharacterAfflictions.STATUSTYPE.Hunger, 30, .2f);
                    if (stage > 0) Apply(CharacterAfflictions.STATUSTYPE.Poison, Mathf.Min(.5f, .05f * stage));
                    break;
                case "spider_eye":
                    Apply(CharacterAfflictions.STATUSTYPE.Poison, .05f + .025f * stage);
                    Timed("spider-poison", CharacterAfflictions.STATUSTYPE.Poison, 4, .05f + .025f * stage);
                    break;
                case "poisonous_potato":
                    if (Random.value < .6f)
                    {
                        Apply(CharacterAfflictions.STATUSTYPE.Poison, .05f + .025f * stage);
                        Timed("potato-poison", CharacterAfflictions.STATUSTYPE.Poison, 5, .05f + .025f * stage);
                    }
                    break;
                case "chicken":
                    if (stage == 0 && Random.value < .3f) Apply(CharacterAfflictions.STATUSTYPE.Poison, .12f);
                    break;
                case "beef":
                case "porkchop":
                case "mutton":
                case "rabbit":
                    if (stage == 0 && Random.value < .15f) Apply(CharacterAfflictions.STATUSTYPE.Poison, .08f);
                    break;
                case "salmon":
                case "cod":
                case "tropical_fish":
                    if (stage == 0 && Random.value < .2f) Apply(CharacterAfflictions.STATUSTYPE.Poison, .10f);
                    break;
                case "honey_bottle": if (unscorched) ClearPoison(); break;
                case "milk_bucket": if (unscorched) Milk(); break;
                case "golden_apple": if (unscorched) Golden(false); break;
                case "enchanted_golden_apple": if (unscorched) Golden(true); break;
                case "chorus_fruit": if (unscorched) Teleport(); break;
                case "suspicious_stew": if (unscorched) Stew(); break;
            }
            // Burn poison is added after each food's own effects, whatever the food.
            if (f.BurnPoisonAt(stage) > 0) Apply(CharacterAfflictions.STATUSTYPE.Poison, f.BurnPoisonAt(stage));
            Plugin.Log.LogInfo($"EAT {f.id} stage={stage} nutrition={f.HungerAt(stage):F2}/{f.BonusAt(stage):F2} receiver={character.photonView.ViewID} airport={InAirport(a)}");
        }
        private void Timed(string key, CharacterAfflictions.STATUSTYPE status, float seconds, float total, bool heal = false)
        {
            // Re-applying keeps the longer remaining time and the higher rate. For example, a
            // timer with 30 s left at 0.01/s, refreshed with 60 s at 0.005/s, becomes 60 s at
            // 0.01/s.
            float rate = total / seconds;
            if (timers.TryGetValue(key, out var old)) { seconds = Mathf.Max(seconds, old.remaining); rate = Mathf.Max(rate, old.rate); }
            timers[key] = new TimedStatus { status = status, remaining = seconds, rate = rate, healing = heal };
        }
        internal void Apply(CharacterAfflictions.STATUSTYPE status, float amount)
        {
            var a = character.refs.afflictions;
            bool airport = InAirport(a);
            try
            {
                // The flag is restored in `finally`, and only if it was set. Negative amounts are
                // clamped to zero.
                if (airport && Plugin.AirportEffects.Value) Airport.SetValue(a, false);
                a.AddStatus(status, Mathf.Max(0, amount));
            }
            finally { if (airport) Airport.SetValue(a, true); }
        }
        private void Golden(bool enchanted)
        {
            float invTime = enchanted ? 12 : 5;
            var afflictions = character.refs.afflictions;
            // Adds invincibility only when none exists or the existing one has less time left.
            // Otherwise it keeps the existing one and uses its remaining time to schedule the
            // aftereffect.
            if (!afflictions.HasAfflictionType(Affliction.AfflictionType.Invincibility, out var existing) ||
                existing.totalTime - existing.timeElapsed < invTime)
                afflictions.AddAffliction(new Affliction_Invincibility { totalTime = invTime });
            else invTime = existing.totalTime - existing.timeElapsed;
            // The larger shield wins, but its 60 s window restarts on every apple.
            Shield = Mathf.Max(Shield, enchanted ? .8f : .2f);
            shieldUntil = Time.time + 60;
            Timed("regeneration", CharacterAfflictions.STATUSTYPE.Injury, enchanted ? 20 : 5, enchanted ? .8f : .2f, true);
            if (enchanted) { resistUntil = Time.time + 60; fireUntil = Time.time + 60; }
            if (Plugin.AppleAftereffects.Value)
            {
                // A pending aftereffect keeps its longer drowsy duration. The start time is pushed
                // to at least the end of the invincibility.
                afterDrowsyDuration = Mathf.Max(afterAt > Time.time ? afterDrowsyDuration : 0f, enchanted ? 12 : 6);
                afterAt = Mathf.Max(afterAt, Time.time + invTime);
            }
        }
        /// <summary>
        /// Removes only the timers that add poison. Hunger, drowsy and injury timers stay.
        /// </summary>
        internal void RemoveFoodPoisonTimers() { foreach (var k in timers.Where(x => x.Value.status == CharacterAfflictions.STATUSTYPE.Poison).Select(x => x.Key).ToArray()) timers.Remove(k); }
        private void ClearPoison() { RemoveFoodPoisonTimers(); var a = character.refs.afflictions; a.RemoveAffliction(Affliction.AfflictionType.PoisonOverTime); a.SubtractStatus(CharacterAfflictions.STATUSTYPE.Poison, 1f); }
        private void Milk()
        {
            // Milk resets all of this component's state, including beneficial effects such as the
            // shield and the apple aftereffect.
            timers.Clear(); Shield = 0; shieldUntil = resistUntil = fireUntil = afterAt = afterDrowsyDuration = drowsyHoldUntil = 0;
            var a = character.refs.afflictions;
            // Iterates over a copy because `RemoveAffliction` changes the list.
            foreach (var x in a.afflictionList.ToArray()) a.RemoveAffliction(x);
            a.SubtractStatus(CharacterAfflictions.STATUSTYPE.Poison, 1f);
            a.SubtractStatus(CharacterAfflictions.STATUSTYPE.Drowsy, 1f);
        }
        private void Stew()
        {
            // The integer `Random.Range` excludes its upper bound, so this yields 0 to 7, each
            // with a 12.5% chance.
            switch (Random.Range(0, 8))
            {
                case 0: Timed("regeneration", CharacterAfflictions.STATUSTYPE.Injury, 8, .15f, true); break;
                case 1: character.AddExtraStamina(.2f); break;
                case 2: character.refs.afflictions.AddAffliction(new Affliction_LowGravity(1, 6f)); break;
                case 3: fireUntil = Mathf.Max(fireUntil, Time.time + 4); break;
                case 4: character.refs.afflictions.AddAffliction(new Affliction_Blind { totalTime = 8 }); break;
                case 5: Apply(CharacterAfflictions.STATUSTYPE.Poison, .05f); Timed("stew-poison", CharacterAfflictions.STATUSTYPE.Poison, 12, .15f); break;
                case 6: Apply(CharacterAfflictions.STATUSTYPE.Drowsy, .10f); break;
                case 7: Timed("stew-wither", CharacterAfflictions.STATUSTYPE.Injury, 8, .15f); break;
            }
        }
        private void Teleport()
        {
            // The character must be alive and fully conscious, and teleports are limited to one
            // per second.
            if (Time.time < nextTeleport || character.data.dead || !character.data.fullyConscious) return;
            nextTeleport = Time.time + 1f;
            Vector3 origin = character.Center;
            for (int i = 0; i < 16; i++)
            {
                // Tries up to 16 points in a 30 m disc. Each ray starts 4 m above the character
                // and reaches 12 m down, finding ground from 4 m above to 8 m below. Slopes with a
                // normal's y below 0.65 and rigidbodies are rejected.
                Vector2 o = Random.insideUnitCircle * 30f;
                if (!Physics.Raycast(origin + new Vector3(o.x, 4f, o.y), Vector3.down, out var h, 12, ~0, QueryTriggerInteraction.Ignore) || h.normal.y < .65f || h.rigidbody) continue;
                Vector3 feet = h.point + Vector3.up * .1f, center = feet + Vector3.up * .9f;
                // Rejects landings within 1 m of the start or more than 8 m above or below it.
                if (Vector3.Distance(center, origin) < 1f || Mathf.Abs(center.y - origin.y) > 8) continue;
                bool blocked = false;
                // Checks a 0.35 m-radius capsule from 0.36 m to 1.45 m above the feet, including
                // triggers.
                foreach (var c in Physics.OverlapCapsule(feet + Vector3.up * .36f, feet + Vector3.up * 1.45f, .35f, ~0, QueryTriggerInteraction.Collide))
                {
                    // Ignores the character's own colliders and any item.
                    if (c.GetComponentInParent<Character>() == character || c.GetComponentInParent<Item>()) continue;
                    string n = c.name.ToLowerInvariant();
                    // Any solid collider blocks the landing. A trigger blocks it only if its name
                    // contains one of the hazard words.
                    if (!c.isTrigger || n.Contains("lava") || n.Contains("water") || n.Contains("kill") || n.Contains("death") || n.Contains("fire"))
                    { blocked = true; break; }
                }
                if (blocked) continue;
                // The warp is sent to every client so that everyone moves the character.
                character.photonView.RPC("WarpPlayerRPC", RpcTarget.All, center, true);
                Plugin.Log.LogInfo("Chorus fruit teleport: " + center);
                return;
            }
            Plugin.Log.LogInfo("Chorus fruit: no clear landing found in 16 attempts; stayed in place.");
        }
        internal void FilterStatus(CharacterAfflictions.STATUSTYPE status, ref float amount)
        {
            if (amount <= 0) return;
            // Heat immunity cancels the whole amount.
            if (status == CharacterAfflictions.STATUSTYPE.Hot && Time.time < fireUntil) { amount = 0; return; }
            if (status == CharacterAfflictions.STATUSTYPE.Injury)
            {
                // Resistance applies before the shield. For example, 0.1 injury becomes 0.08, and
                // a shield of 0.2 then absorbs all of it, leaving 0.12.
                if (Time.time < resistUntil) amount *= .8f;
                if (Time.time < shieldUntil)
                {
                    float stored = Mathf.Min(Shield, amount);
                    Shield -= stored;
                    amount -= stored;
                }
            }
        }
        private void Update()
        {
            if (!character || !character.IsLocal) return;
            // On death, timers and deadlines are cleared so that nothing carries over.
            if (character.data.dead) { timers.Clear(); Shield = 0f; afterAt = resistUntil = fireUntil = shieldUntil = drowsyHoldUntil = 0f; return; }
            if (Time.time >= shieldUntil) Shield = 0f;
            // The aftereffect waits until no invincibility remains, then sets drowsiness to its
            // cap.
            if (afterAt > 0 && Time.time >= afterAt && !character.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.Invincibility, out _))
            {
                afterAt = 0;
                drowsyHoldUntil = Time.time + afterDrowsyDuration;
                character.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Drowsy, character.refs.afflictions.GetStatusCap(CharacterAfflictions.STATUSTYPE.Drowsy), true);
                afterDrowsyDuration = 0;
            }
            // Drowsiness is forced back to the cap every frame until the hold ends.
            if (drowsyHoldUntil > Time.time) character.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Drowsy, character.refs.afflictions.GetStatusCap(CharacterAfflictions.STATUSTYPE.Drowsy), true);
            tick += Time.deltaTime;
            // Time builds up until at least 0.25 s has passed, and the whole amount is applied in
            // one batch.
            if (tick < .25f) return;
            float dt = tick; tick = 0;
            // Iterates over a copy of the keys because entries are replaced or removed inside the
            // loop.
            foreach (var key in timers.Keys.ToArray())
            {
                // Limiting `apply` to the remaining time makes each timer deliver exactly `rate`
                // times its seconds. For example, 0.1 s left with `dt` of 0.25 applies only 0.1 s
                // worth.
                var e = timers[key]; float apply = Mathf.Min(dt, e.remaining);
                if (e.healing) character.refs.afflictions.SubtractStatus(e.status, e.rate * apply);
                else Apply(e.status, e.rate * apply);
                e.remaining -= apply;
                if (e.remaining <= 0) timers.Remove(key); else timers[key] = e;
            }
        }
    }
}
