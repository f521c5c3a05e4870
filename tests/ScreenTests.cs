/*
 * Checks what the player sees and hears with a food. The plug-in's own text overlay is printed
 * with a [GUI] prefix, ItemInfoDisplay's text takes its place when that mod is loaded, and a
 * looping sound plays while a local holder uses the food.
 */
using System; using MinecraftFoods; using UnityEngine; using Zorro.Core; using static Game;

[Collection("game")]
public sealed class ScreenTests {
  [Fact]
  public void Holding_a_food_shows_its_information_and_nothing_when_turned_off_or_for_another_item() {
    var p = Player(); Character.localCharacter = p;
    // localCharacter is static, so finally clears it for the other tests.
    try {
      p.data.currentItem = Spawn("beef");
      string shown = Capture(() => PlayerLoop.Frame(.05f));
      Assert.Contains("[GUI] <color=#9CDF62>移除 7.5 点饥饿值</color>", shown); Assert.Contains("已烹饪 0 次；2 次起烧焦，4 次烧毁\n下次烹饪：牛排", shown);
      Plugin.ShowInfo.Value = false; Assert.DoesNotContain("[GUI]", Capture(() => PlayerLoop.Frame(.05f))); Plugin.ShowInfo.Value = true;
      // Item 2 isn't one of these foods, so nothing is shown.
      p.data.currentItem = SingletonAsset<ItemDatabase>.Instance.itemLookup[2]; Assert.DoesNotContain("[GUI]", Capture(() => PlayerLoop.Frame(.05f)));
    } finally { Character.localCharacter = null; Plugin.ShowInfo.Value = true; }
  }

  [Fact]
  public void With_ItemInfoDisplay_its_text_is_the_foods_information_and_the_overlay_is_off() {
    // Runs the example in its own process so that ItemInfoDisplay is loaded before the plug-in.
    var (code, output) = Run(AppContext.BaseDirectory, "--iteminfodisplay");
    Assert.Equal(0, code); Assert.Contains("[ItemInfoDisplay] <color=#9CDF62>移除 7.5 点饥饿值", output); Assert.DoesNotContain("[GUI]", output);
  }

  [Fact]
  public void A_looping_eating_sound_plays_while_a_local_holder_eats_and_stops_after_or_when_disabled() {
    var item = Spawn("cake"); item.trueHolderCharacter = Player(); item.isUsingPrimary = true; PlayerLoop.Frame(.05f);
    // The first frame of a local holder's use adds the source as a child.
    var source = item.transform.Find("MCFoods_EatingSource").GetComponent<AudioSource>();
    Assert.True(source.isPlaying && source.loop); Assert.Equal("MCFoods_Eating", source.clip.name); Assert.Same(SFX_Player.instance.defaultMixerGroup, source.outputAudioMixerGroup);
    // After 2 s the sound has stopped, though primary use is still set; a new use, here secondary,
    // starts it again.
    Frames(2); Assert.False(source.isPlaying);
    item.isUsingPrimary = false; PlayerLoop.Frame(.05f); item.isUsingSecondary = true; PlayerLoop.Frame(.05f); Assert.True(source.isPlaying);
    item.gameObject.SetActive(false); Assert.False(source.isPlaying);
    var remote = Player(); remote.IsLocal = false; var other = Spawn("beef"); other.trueHolderCharacter = remote; other.isUsingPrimary = true; PlayerLoop.Frame(.05f);
    Assert.Null(other.transform.Find("MCFoods_EatingSource"));
  }
}
