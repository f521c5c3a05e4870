// Stand-in for the optional ItemInfoDisplay mod, which can't be had here: each frame it shows the local player's
// held item in its text and writes that text to standard output. Not the mod's code.
using System; using System.Runtime.CompilerServices; using BepInEx; using TMPro;

namespace ItemInfoDisplay {
  [BepInPlugin("ItemInfoDisplay", "Item Info Display", "1.0.0")]
  public sealed class Plugin : BaseUnityPlugin {
    public static TextMeshProUGUI itemInfoDisplayTextMesh;
    void Awake() => itemInfoDisplayTextMesh = gameObject.AddComponent<TextMeshProUGUI>();
    void Update() {
      var item = Character.localCharacter ? Character.localCharacter.data.currentItem : null;
      if (!item) return;
      ProcessItemGameObject(item); Console.WriteLine("[ItemInfoDisplay] " + itemInfoDisplayTextMesh.text);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    static void ProcessItemGameObject(Item item) => itemInfoDisplayTextMesh.text = item.GetName() + "\n" + item.CarryWeight + " weight";
  }
}
