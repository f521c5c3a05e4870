// The start: plays BepInEx's and PEAK's part for the Minecraft Foods plug-in, with the stand-ins of stubs/.
using System.Collections.Generic; using System.Linq; using System.Runtime.CompilerServices; using UnityEngine; using Zorro.Core;

public static class Program {
  // As BepInEx: installed mods are added to a GameObject (Awake); as the game: frames run until the foods are registered.
  public static GameObject Start(bool itemInfoDisplay = false) {
    var host = new GameObject("BepInEx_Manager"); new GameObject("SFX_Player").AddComponent<SFX_Player>();
    if (itemInfoDisplay) LoadItemInfoDisplay(host);
    host.AddComponent<MinecraftFoods.Plugin>();
    for (int frame = 0; frame < 3 && !Foods().Any(); frame++) PlayerLoop.Frame();
    return host;
  }
  [MethodImpl(MethodImplOptions.NoInlining)] static void LoadItemInfoDisplay(GameObject host) => host.AddComponent<ItemInfoDisplay.Plugin>();
  public static IEnumerable<Item> Foods() => SingletonAsset<ItemDatabase>.Instance.itemLookup.Values.Where(x => x.GetComponent<MinecraftFoods.FoodMarker>());
  static int Main(string[] args) {
    Start(args.Contains("--iteminfodisplay"));
    var food = Foods().FirstOrDefault(); if (!food) return 1;
    // The local player holds one food for a frame, so that what the screen shows is printed.
    var player = new GameObject("Player").AddComponent<Character>(); Character.localCharacter = player;
    var held = Object.Instantiate(food); held.gameObject.SetActive(true); held.trueHolderCharacter = player; player.data.currentItem = held;
    PlayerLoop.Frame();
    return 0;
  }
}
