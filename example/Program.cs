// The start: plays BepInEx's and PEAK's part for the Minecraft Foods plug-in, with the stand-ins of stubs/.
using System.Collections.Generic; using System.Linq; using UnityEngine; using Zorro.Core;

public static class Program {
  // As BepInEx: the plug-in is added to a GameObject (Awake); as the game: frames run until the foods are registered.
  public static GameObject Start() {
    var host = new GameObject("BepInEx_Manager");
    host.AddComponent<MinecraftFoods.Plugin>();
    for (int frame = 0; frame < 3 && !Foods().Any(); frame++) PlayerLoop.Frame();
    return host;
  }
  public static IEnumerable<Item> Foods() => SingletonAsset<ItemDatabase>.Instance.itemLookup.Values.Where(x => x.GetComponent<MinecraftFoods.FoodMarker>());
  static int Main(string[] args) {
    Start();
    return Foods().Any() ? 0 : 1;
  }
}
