/*
 * Checks eating through the item's timed use and through the eat action run directly, including
 * feeding a friend, refusals, and cake uses. Also checks each food's effects applied by
 * FoodPlayerState.Eat, which depend on the food and its stage, and how those effects end on a
 * cure, on death, or under the settings. Frames advance game time in .05 s steps.
 */
using System; using HarmonyLib; using MinecraftFoods; using Peak.Afflictions; using UnityEngine; using S = CharacterAfflictions.STATUSTYPE; using static Game;

[Collection("game")]
public sealed class EatTests {
  static float Status(Character c, S status) => c.refs.afflictions.GetCurrentStatus(status);
  static FoodPlayerState State(Character c) => c.gameObject.AddComponent<FoodPlayerState>();
  static FoodDefinition Food(string id) => Plugin.Foods[id];
  // The holder eats (or feeds the friend) through the item's use, over frames.
  static Item Eat(string id, Character holder, int stage = 0, Character friend = null) {
    var item = Game.Spawn(id); item.GetData<IntItemData>(DataEntryKey.CookedAmount).Value = stage;
    // Primary use eats and secondary use feeds the friend; frames run just past usingTimePrimary
    // so the use completes.
    item.trueHolderCharacter = holder; item.friend = friend; item.isUsingPrimary = !friend; item.isUsingSecondary = friend;
    Game.Frames(item.usingTimePrimary + .1f);
    return item;
  }
  /// <summary>
  /// Runs the eat action at once, skipping the use time, with c as the holder.
  /// </summary>
  static void Run(Item item, Character c) { item.trueHolderCharacter = c; item.GetComponent<FoodEatAction>().RunAction(); }

  [Fact]
  public void Eating_lowers_hunger_adds_extra_stamina_and_consumes_the_food() {
    var p = Player(); p.refs.afflictions.SetStatus(S.Hunger, .5f, true);
    var item = Eat("porkchop", p, 1);
    // Porkchop at stage 1 takes hunger from .5 to .3 and gives .12 extra stamina, and the
    // destroyed item tests false.
    Assert.Equal(.3, Status(p, S.Hunger), .001); Assert.Equal(.12, p.data.extraStamina, .001); Assert.False(item);
  }

  [Fact]
  public void Fed_to_a_friend_the_friend_gets_the_food_and_the_holder_does_not() {
    Character holder = Player(), friend = Player();
    Eat("porkchop", holder, 1, friend);
    Assert.Equal(.12, friend.data.extraStamina, .001); Assert.Equal(0, holder.data.extraStamina);
  }

  [Fact]
  public void Golden_apple_gives_invincibility_a_shield_and_healing_then_holds_drowsiness() {
    var p = Player(); var a = p.refs.afflictions; a.SetStatus(S.Injury, .5f, true);
    Eat("golden_apple", p);
    Assert.True(a.HasAfflictionType(Affliction.AfflictionType.Invincibility, out _));
    Game.Frames(5.5f);
    // After 5.5 s, injury .5 has healed to .3 and drowsiness is at 1. A further .3 injury raises
    // injury by only .1, because the shield takes the rest.
    Assert.Equal(.3, Status(p, S.Injury), .01); Assert.Equal(1, Status(p, S.Drowsy));
    a.AddStatus(S.Injury, .3f); Assert.Equal(.4, Status(p, S.Injury), .01);
    // By about 12 s, the hold on drowsiness has ended, so drowsiness set to 0 stays at 0.
    Game.Frames(6.5f); a.SetStatus(S.Drowsy, 0, true); Game.Frames(.1f); Assert.Equal(0, Status(p, S.Drowsy));
  }

  [Fact]
  public void Chorus_fruit_lands_the_eater_on_clear_ground_within_30_m_or_leaves_it_in_place() {
    // The floor's top is at y 0 around x 1000. The eater lands 1 above it and is moved, but by no
    // more than 30 m. With no ground near x -1000, the eater stays where it was and a message is
    // printed.
    var floor = new GameObject("Floor").AddComponent<BoxCollider>(); floor.transform.position = new Vector3(1000, -.5f, 0); floor.size = new Vector3(100, 1, 100);
    var p = Player(1000); Eat("chorus_fruit", p);
    Assert.Equal(1, p.transform.position.y, .01); Assert.InRange(Vector3.Distance(p.transform.position, new Vector3(1000, 1, 0)), .01f, 30);
    var alone = Player(-1000);
    Assert.Contains("no clear landing", Game.Capture(() => Eat("chorus_fruit", alone)));
    Assert.Equal(new Vector3(-1000, 0, 0), alone.transform.position);
  }

  [Fact]
  public void Burnt_food_no_uses_left_a_second_eat_within_03_s_and_a_remote_eater_are_refused() {
    var p = Player(); var cake = Game.Spawn("cake");
    Run(cake, p); Run(cake, p);
    // Two eats back to back count once: uses go from 7 to 6 and stamina to .02. A later eat with
    // no uses left, and an eat of wrecked beef, change nothing and consume neither item.
    Assert.Equal(6, cake.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value); Assert.Equal(.02, p.data.extraStamina, .001);
    cake.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value = 0; Game.Frames(.5f); Run(cake, p);
    var burnt = Game.Spawn("beef"); burnt.GetData<IntItemData>(DataEntryKey.CookedAmount).Value = Food("beef").wreck; Run(burnt, p);
    Assert.Equal(.02, p.data.extraStamina, .001); Assert.True(cake); Assert.True(burnt);
    var remote = Player(); remote.IsLocal = false; Run(Game.Spawn("porkchop"), remote);
    Assert.Equal(0, remote.data.extraStamina);
  }

  [Fact]
  public void Cake_takes_one_of_its_7_uses_per_eat_and_the_last_consumes_it() {
    var p = Player(); var cake = Game.Spawn("cake");
    // .35 s between eats is just past the .3 s gap. The seventh eat takes the last use and
    // destroys the cake.
    for (int left = 6; left >= 0; left--) { Assert.True(cake); Run(cake, p); Assert.Equal(left, cake.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value); Game.Frames(.35f); }
    Assert.False(cake);
  }

  [Fact]
  public void Foods_apply_their_own_effects_and_a_scorched_food_loses_its_special_effect() {
    var p = Player(); var s = State(p); var a = p.refs.afflictions;
    s.Eat(Food("pufferfish"), 0);
    Assert.Equal(.3, Status(p, S.Poison), .001); Assert.Equal(.1, Status(p, S.Drowsy), .001);
    Game.Frames(60.5f);
    // Pufferfish poison and drowsiness keep growing over the minute, to .65 and .2, and hunger
    // reaches .15.
    Assert.Equal(.65, Status(p, S.Poison), .01); Assert.Equal(.2, Status(p, S.Drowsy), .01); Assert.Equal(.15, Status(p, S.Hunger), .01);
    s.Eat(Food("spider_eye"), 0); s.Eat(Food("honey_bottle"), 0); Game.Frames(5);
    Assert.Equal(0, Status(p, S.Poison));
    s.Eat(Food("golden_apple"), 0); a.SetStatus(S.Drowsy, .5f, true); s.Eat(Food("milk_bucket"), 0);
    Assert.Empty(a.afflictionList); Assert.Equal(0, s.Shield); Assert.Equal(0, Status(p, S.Drowsy));
    s.Eat(Food("golden_apple"), Food("golden_apple").scorch);
    Assert.Empty(a.afflictionList); Assert.Equal(Food("golden_apple").BurnPoisonAt(1), Status(p, S.Poison), .001);
    Character raw = Player(), cooked = Player(); var rawState = State(raw); var cookedState = State(cooked);
    for (int i = 0; i < 30; i++) { rawState.Eat(Food("chicken"), 0); cookedState.Eat(Food("chicken"), 1); }
    Assert.True(Status(raw, S.Poison) > 0); Assert.Equal(0, Status(cooked, S.Poison));
  }

  [Fact]
  public void Enchanted_apple_cuts_injury_by_a_fifth_and_stops_heat_and_aftereffects_can_be_turned_off() {
    var p = Player(); var s = State(p); var a = p.refs.afflictions; Plugin.AppleAftereffects.Value = false;
    try {
      s.Eat(Food("enchanted_golden_apple"), 0); a.RemoveAffliction(Affliction.AfflictionType.Invincibility);
      a.AddStatus(S.Hot, .5f); a.AddStatus(S.Injury, 1); Assert.Equal(0, Status(p, S.Hot)); Assert.Equal(0, Status(p, S.Injury));
      // After injury 1 is taken fully, a further .5 adds only .4, a fifth less, and heat stays at
      // 0.
      a.AddStatus(S.Injury, .5f); Assert.Equal(.4, Status(p, S.Injury), .001);
      Game.Frames(1); Assert.Equal(0, Status(p, S.Drowsy));
    } finally { Plugin.AppleAftereffects.Value = true; }
  }

  [Fact]
  public void Curing_poison_ends_food_poison_timers_death_clears_timers_and_shield_and_airport_follows_the_setting() {
    var p = Player(); var s = State(p); var a = p.refs.afflictions;
    s.Eat(Food("pufferfish"), 0); a.SubtractStatus(S.Poison, .1f);
    // Taking away .1 poison ends the pufferfish timers, so poison stays at .2 instead of growing.
    Game.Frames(2); Assert.Equal(.2, Status(p, S.Poison), .001);
    var dead = Player(); var ds = State(dead); dead.refs.afflictions.SetStatus(S.Injury, .5f, true);
    // One frame dead ends the golden apple's timers and shield, so injury .5 isn't healed and no
    // drowsiness follows after 7 s.
    ds.Eat(Food("golden_apple"), 0); dead.data.dead = true; Game.Frames(.1f); dead.data.dead = false; Game.Frames(7);
    Assert.Equal(0, ds.Shield); Assert.Equal(.5, Status(dead, S.Injury), .001); Assert.Equal(0, Status(dead, S.Drowsy));
    // m_inAirport is private and is set by reflection. Spider eye still poisons there and leaves
    // the flag set.
    var traveller = Player(); var ts = State(traveller); var airport = AccessTools.Field(typeof(CharacterAfflictions), "m_inAirport"); airport.SetValue(traveller.refs.afflictions, true);
    ts.Eat(Food("spider_eye"), 0);
    Assert.Equal(.05, Status(traveller, S.Poison), .001); Assert.True((bool)airport.GetValue(traveller.refs.afflictions));
    Plugin.AirportEffects.Value = false;
    try { ts.Eat(Food("spider_eye"), 0); Assert.Equal(.05, Status(traveller, S.Poison), .001); } finally { Plugin.AirportEffects.Value = true; }
  }
}
