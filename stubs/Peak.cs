// Stand-in for PEAK (the game), with its Zorro and Photon parts, which can't be had here: an item database with
// the game's TrailMix and NestEgg_Raven templates, loot pools, item use, cooking, characters with statuses and
// afflictions, inventory slots and one-process RPCs. Not the game's code; only what Minecraft Foods calls.
using System; using System.Collections; using System.Collections.Generic; using System.Linq; using System.Reflection; using System.Runtime.CompilerServices;
using Peak.Afflictions; using Photon.Pun; using UnityEngine; using UnityEngine.Audio; using UnityEngine.UI; using Zorro.Core; using Zorro.Core.Serizalization;

namespace Zorro.Core { public class SingletonAsset<T> : ScriptableObject where T : SingletonAsset<T>, new() { static T instance; public static T Instance => instance ??= new T(); } }
namespace Zorro.Core.Serizalization { public abstract class DataEntryValue { } }
namespace Photon.Pun {
  public enum RpcTarget { All, Others, MasterClient }
  // Every player is this one process: an RPC calls the method on the view's GameObject.
  public sealed class PhotonView : MonoBehaviour {
    static int next = 1;
    public int ViewID = next++;
    /// <summary>
    /// The target is ignored, and the method is found by name on the first component that has one,
    /// with or without the PunRPC attribute; in PUN, RpcTarget.Others does not run the method on
    /// the caller, but here every call runs locally and at once.
    /// </summary>
    public void RPC(string methodName, RpcTarget target, params object[] parameters) {
      var (component, method) = GetComponents<MonoBehaviour>().Select(c => (c, c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))).First(x => x.Item2 != null);
      method.Invoke(component, parameters);
    }
  }
}
namespace Peak.Afflictions {
  public abstract class Affliction {
    public enum AfflictionType { PoisonOverTime, Invincibility, LowGravity, Blind }
    public float totalTime, timeElapsed;
    public abstract AfflictionType GetAfflictionType();
  }
  public sealed class Affliction_Invincibility : Affliction { public override AfflictionType GetAfflictionType() => AfflictionType.Invincibility; }
  public sealed class Affliction_Blind : Affliction { public override AfflictionType GetAfflictionType() => AfflictionType.Blind; }
  public sealed class Affliction_LowGravity : Affliction {
    public int lowGravAmount;
    public Affliction_LowGravity(int lowGravAmount, float totalTime) { this.lowGravAmount = lowGravAmount; this.totalTime = totalTime; }
    public override AfflictionType GetAfflictionType() => AfflictionType.LowGravity;
  }
}

public static class LocalizedText { public static Dictionary<string, List<string>> mainTable = new(); }
[Flags] public enum SpawnPool { None = 0, LuggageBeach = 1, LuggageJungle = 2, LuggageCursed = 4, LuggageClown = 8, Campfire = 16 }
public enum Rarity { Common, Uncommon, Rare, Epic, Legendary, Mythic }
public enum DataEntryKey { None, CookedAmount = 1, ItemUses = 2 }
public class IntItemData : DataEntryValue { public int Value; }
public class OptionableIntItemData : DataEntryValue { public bool HasData; public int Value; }
public class ItemInstanceData {
  public Dictionary<DataEntryKey, DataEntryValue> data = new();
  public bool TryGetDataEntry<T>(DataEntryKey key, out T value) where T : DataEntryValue => (value = data.TryGetValue(key, out var v) ? v as T : null) != null;
}

public class ItemDatabase : SingletonAsset<ItemDatabase> {
  public Dictionary<ushort, Item> itemLookup = new();
  // The game's base items: two templates and plain items, each with loot data, kept under an inactive holder.
  public ItemDatabase() {
    var prefabs = new GameObject("ItemPrefabs"); prefabs.SetActive(false);
    for (ushort id = 0; id < 60; id++) {
      var go = new GameObject(id == 0 ? "TrailMix" : id == 1 ? "NestEgg_Raven" : "Item" + id); go.transform.SetParent(prefabs.transform, false);
      var item = go.AddComponent<Item>(); item.itemID = id; item.UIData.itemName = go.name; itemLookup[id] = item;
      var loot = go.AddComponent<LootData>(); loot.spawnLocations = new[] { SpawnPool.LuggageBeach | SpawnPool.LuggageJungle, SpawnPool.LuggageCursed, SpawnPool.LuggageClown, SpawnPool.Campfire }[id % 4]; loot.Rarity = (Rarity)(id % 3);
      if (id > 1) continue;
      go.AddComponent<ItemCooking>(); go.AddComponent<ItemUseFeedback>(); go.AddComponent<Action_ReduceUses>().OnCastFinished = true; go.AddComponent<Animator>();
      var model = new GameObject("Model"); model.transform.SetParent(go.transform, false); model.transform.localPosition = new Vector3(0, .05f, 0);
      model.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-.15f, -.1f, -.1f), new Vector3(.15f, .1f, .1f) } };
      model.AddComponent<MeshRenderer>(); model.AddComponent<BoxCollider>();
      foreach (var (hand, x) in new[] { ("Hand_L", -.1f), ("Hand_R", .1f) }) { var h = new GameObject(hand); h.transform.SetParent(go.transform, false); h.transform.localPosition = new Vector3(x, 0, 0); }
    }
  }
}

public class LootData : MonoBehaviour {
  public SpawnPool spawnLocations; public Rarity Rarity;
  public bool banInSolo, excludeBasedOnCustomRunSetting, excludeFromCustomRunSelection;
  public Item useOtherItemForSpawningValidity; public Dictionary<SpawnPool, Rarity> rarityOverrides = new();
  public static Dictionary<SpawnPool, Dictionary<ushort, int>> AllSpawnWeightData;
  // Spawn pool to itemID to weight, from every item's loot data.
  [MethodImpl(MethodImplOptions.NoInlining)]
  public static void PopulateLootData() {
    AllSpawnWeightData = new();
    foreach (var item in SingletonAsset<ItemDatabase>.Instance.itemLookup.Values) {
      var loot = item.GetComponent<LootData>(); if (!loot) continue;
      foreach (SpawnPool pool in Enum.GetValues(typeof(SpawnPool)))
        if ((loot.spawnLocations & pool) != 0) {
          if (!AllSpawnWeightData.TryGetValue(pool, out var weights)) AllSpawnWeightData[pool] = weights = new();
          weights[item.itemID] = 64 >> (int)loot.Rarity;
        }
    }
  }
}

public class Item : MonoBehaviour {
  [Flags] public enum ItemTags { None = 0, Food = 1 }
  public class ItemUIData { public string itemName, mainInteractPrompt, secondaryInteractPrompt; public Texture2D icon; public bool hasSecondInteract, hideSecondInteract, hideFuel; }
  public ushort itemID; public int totalUses = -1, carryWeight = 1; public float usingTimePrimary = 1;
  public ItemInstanceData data; public Item isSecretlyOtherItemPrefab; public ItemTags itemTags; public ItemUIData UIData = new();
  public bool canUseOnFriend, mustUseOnFriend, rightHandOnly, gliderHold, consuming, finishedCast, isUsingPrimary, isUsingSecondary;
  public Character trueHolderCharacter, friend; // friend: the one a secondary use feeds
  float castProgress;
  public int CarryWeight => carryWeight;
  public T GetData<T>(DataEntryKey key) where T : DataEntryValue, new() {
    data ??= new ItemInstanceData();
    if (!data.TryGetDataEntry(key, out T value)) { data.data[key] = value = new T(); if (value is OptionableIntItemData uses && key == DataEntryKey.ItemUses) uses.Value = totalUses; }
    return value;
  }
  public IEnumerator ConsumeDelayed(bool ignoreActions = false) { consuming = true; yield return null; Destroy(gameObject); }
  [MethodImpl(MethodImplOptions.NoInlining)] public string GetName() => UIData.itemName;
  [MethodImpl(MethodImplOptions.NoInlining)] public string GetItemName(ItemInstanceData data = null) => UIData.itemName;
  // While used, the cast grows each frame; when it is done the actions marked OnCastFinished run.
  void Update() {
    if (!isUsingPrimary && !isUsingSecondary) { castProgress = 0; finishedCast = false; return; }
    if (finishedCast || (castProgress += Time.deltaTime) < usingTimePrimary) return;
    finishedCast = true;
    foreach (var action in GetComponents<ItemActionBase>()) if (action.OnCastFinished) action.RunAction();
  }
}
public class ItemComponent : MonoBehaviour { public Item item => GetComponent<Item>(); }
public class AdditionalCookingBehavior { }
public class ItemCooking : ItemComponent {
  public int preCooked; public bool wreckWhenCooked, ignoreDefaultCookBehavior, ignoreDefaultPoisonBehavior;
  public AdditionalCookingBehavior[] additionalCookingBehaviors = new AdditionalCookingBehavior[0];
  bool disableCooking;
  // One cooking step, what a fire does.
  public void Cook() { if (disableCooking) return; item.GetData<IntItemData>(DataEntryKey.CookedAmount).Value++; UpdateCookedBehavior(); }
  [MethodImpl(MethodImplOptions.NoInlining)] public void UpdateCookedBehavior() { if (wreckWhenCooked) Wreck(); }
  public void Wreck() { foreach (var action in GetComponents<ItemActionBase>()) DestroyImmediate(action); }
}
public class ItemUseFeedback : MonoBehaviour { public AudioClip sfxUsed; }
public class ItemActionBase : MonoBehaviour {
  public bool OnCastFinished;
  public Item item => GetComponent<Item>();
  public Character character => item.isUsingSecondary ? item.friend : item.trueHolderCharacter;
  public virtual void RunAction() { }
}
public class ItemAction : ItemActionBase { }
public class Action_ReduceUses : ItemAction {
  public bool consumeOnFullyUsed;
  public override void RunAction() {
    var uses = item.GetData<OptionableIntItemData>(DataEntryKey.ItemUses);
    if (--uses.Value <= 0 && consumeOnFullyUsed) item.StartCoroutine(item.ConsumeDelayed());
  }
}

public class CharacterData { public bool dead, fullyConscious = true, isSkeleton; internal bool isInvincible; public Item currentItem; public float extraStamina; }
public class Character : MonoBehaviour {
  public class CharacterRefs { public CharacterAfflictions afflictions; }
  public static Character localCharacter;
  public CharacterRefs refs = new(); public CharacterData data = new(); public PhotonView photonView;
  public bool IsLocal = true, statusesLocked, isZombie, isScoutmaster;
  public Vector3 Center => transform.position;
  void Awake() { photonView = gameObject.AddComponent<PhotonView>(); refs.afflictions = gameObject.AddComponent<CharacterAfflictions>(); refs.afflictions.character = this; }
  public void AddExtraStamina(float add) => data.extraStamina = Mathf.Clamp01(data.extraStamina + add);
  public void WarpPlayerRPC(Vector3 position, bool poof) => transform.position = position;
}
public class CharacterAfflictions : MonoBehaviour {
  public enum STATUSTYPE { Injury, Hunger, Cold, Poison, Crab, Curse, Drowsy, Weight, Hot, Thorns, Spores, Web }
  public Character character; public bool canGetHungry = true; bool m_inAirport;
  public List<Affliction> afflictionList = new();
  readonly float[] statuses = new float[12];
  public float GetStatusCap(STATUSTYPE statusType) => 1f;
  public float GetCurrentStatus(STATUSTYPE statusType) => statuses[(int)statusType];
  public void SetStatus(STATUSTYPE statusType, float amount, bool pushStatus) => statuses[(int)statusType] = Mathf.Clamp(amount, 0, GetStatusCap(statusType));
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void AddStatus(STATUSTYPE statusType, float amount, bool fromRPC = false, bool ignoreInvincibility = false) {
    if (m_inAirport || character.data.isInvincible && !ignoreInvincibility) return;
    SetStatus(statusType, GetCurrentStatus(statusType) + amount, true);
  }
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void SubtractStatus(STATUSTYPE statusType, float amount, bool fromRPC = false, bool decreasedNaturally = false) => SetStatus(statusType, GetCurrentStatus(statusType) - amount, true);
  public void AddAffliction(Affliction affliction) { afflictionList.Add(affliction); Sync(); }
  public void RemoveAffliction(Affliction affliction) { afflictionList.Remove(affliction); Sync(); }
  public void RemoveAffliction(Affliction.AfflictionType afflictionType) { afflictionList.RemoveAll(a => a.GetAfflictionType() == afflictionType); Sync(); }
  public bool HasAfflictionType(Affliction.AfflictionType afflictionType, out Affliction affliction) => (affliction = afflictionList.FirstOrDefault(a => a.GetAfflictionType() == afflictionType)) != null;
  void Sync() => character.data.isInvincible = HasAfflictionType(Affliction.AfflictionType.Invincibility, out _);
  // Afflictions age each frame and end after their totalTime.
  void Update() { afflictionList.RemoveAll(a => (a.timeElapsed += Time.deltaTime) >= a.totalTime); Sync(); }
}

public class ItemSlot { public Item prefab; public ItemInstanceData data; }
public class InventoryItemUI : MonoBehaviour {
  public RawImage icon; public TMPro.TextMeshProUGUI nameText; public ItemInstanceData _itemData;
  Item _itemPrefab;
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void SetItem(ItemSlot slot) {
    _itemPrefab = slot?.prefab; _itemData = slot?.data; if (!_itemPrefab) return;
    icon.texture = _itemPrefab.UIData.icon; nameText.text = _itemPrefab.GetItemName(_itemData); UpdateCookedAmount();
  }
  // The game darkens a cooked item's icon.
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void UpdateCookedAmount() => icon.color = Color.Lerp(Color.white, new Color(.4f, .3f, .2f), _itemData != null && _itemData.TryGetDataEntry(DataEntryKey.CookedAmount, out IntItemData cooked) ? cooked.Value / 4f : 0);
}
public class SFX_Player : MonoBehaviour {
  public static SFX_Player instance;
  public AudioMixerGroup defaultMixerGroup;
  void Awake() { instance = this; defaultMixerGroup = new AudioMixerGroup { name = "SFX" }; }
}
