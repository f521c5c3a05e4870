// Stand-in for PEAKLib (PEAKLib.Core and PEAKLib.Items), the game's modding library, which can't be had here:
// a mod definition per plug-in, and item registration under a free itemID. Not PEAKLib's code.
using System.Collections.Generic; using System.Linq; using BepInEx; using Zorro.Core;

namespace PEAKLib.Core {
  public sealed class ModDefinition {
    static readonly Dictionary<string, ModDefinition> Mods = new();
    public string Id;
    public static ModDefinition GetOrCreate(PluginInfo info) => Mods.TryGetValue(info.Metadata.GUID, out var mod) ? mod : Mods[info.Metadata.GUID] = new ModDefinition { Id = info.Metadata.GUID };
  }
}
namespace PEAKLib.Items {
  public sealed class ItemContent {
    public Item Item;
    public ItemContent(Item item) => Item = item;
    public void Register(Core.ModDefinition mod) {
      var lookup = SingletonAsset<ItemDatabase>.Instance.itemLookup;
      Item.itemID = (ushort)(lookup.Keys.Max() + 1); lookup[Item.itemID] = Item;
    }
  }
}
