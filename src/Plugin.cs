/*
 * BepInEx entry point that loads the food catalogue, registers each food as a game item through
 * PEAKLib, and shows food information. Awake binds settings, validates catalogue.json into Foods
 * and applies the Harmony patches. Update then polls every frame until the item database and
 * localisation exist, and runs Register once. Register clones a template item for each food,
 * strips it down, adds the food components, and then reruns loot population so LootPatch can
 * insert the foods. The failed flag stops any further attempt after an error. The --mcfoods-audit
 * argument makes the game quit with 0 or 2 once the outcome is known.
 */
using BepInEx; using BepInEx.Logging; using HarmonyLib; using Newtonsoft.Json; using PEAKLib.Core; using PEAKLib.Items; using System; using System.Collections.Generic; using System.Collections; using System.Diagnostics; using System.IO; using System.Linq; using System.Reflection; using UnityEngine; using Zorro.Core;

namespace MinecraftFoods;
[BepInPlugin(Id, "Minecraft Foods", "1.25.0")]
[BepInDependency("com.github.PEAKModding.PEAKLib.Items", "1.6.2")]
[BepInDependency("com.github.PEAKModding.PEAKLib.Core", BepInDependency.DependencyFlags.HardDependency)]
[BepInDependency("me.loaforc.soundapi", "2.0.13")]
public sealed class Plugin : BaseUnityPlugin {
  public const string Id = "codex.peak.minecraftfoods";
  internal static Plugin Instance;
  internal static ManualLogSource Log;
  internal static string Root;
  /// <summary>
  /// Keyed by food id with ordinal comparison, and filled only in Awake.
  /// </summary>
  internal static readonly Dictionary<string, FoodDefinition> Foods = new(StringComparer.Ordinal);
  /// <summary>
  /// Stays empty until Register succeeds item by item. LootPatch and the diagnostics read it in
  /// this registration order.
  /// </summary>
  internal static readonly List<Item> Registered = new();
  internal static BepInEx.Configuration.ConfigEntry<float> LootShare, CursedLootShare, ClownLootShare;
  internal static BepInEx.Configuration.ConfigEntry<bool> AirportEffects, AppleAftereffects;
  internal static BepInEx.Configuration.ConfigEntry<string> GripTemplate;
  internal static BepInEx.Configuration.ConfigEntry<bool> ShowInfo;
  /// <summary>
  /// ready and failed gate Update. externalInfo turns off the built-in OnGUI panel. templates
  /// parents the inactive prefab clones.
  /// </summary>
  Harmony harmony; bool ready, failed, externalInfo; GameObject templates;
  void Awake() {
    Instance = this; Log = Logger; Root = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    // These loot shares are what "probability" means to players, and changing them after host-side loot has
    // already populated would be misleading. They therefore need a restart instead of accidental live reload.
    LootShare = Config.Bind("Loot", "MinecraftShare", 0.25f, new BepInEx.Configuration.ConfigDescription("Minecraft food share per ordinary luggage slot. Host setting; restart for changes.", new BepInEx.Configuration.AcceptableValueRange<float>(0f, 0.8f)));
    CursedLootShare = Config.Bind("Loot", "CursedLuggageMinecraftShare", 0.35f, new BepInEx.Configuration.ConfigDescription("Minecraft food share per cursed luggage slot. Host setting; restart for changes.", new BepInEx.Configuration.AcceptableValueRange<float>(0f, 0.8f)));
    ClownLootShare = Config.Bind("Loot", "ClownLuggageMinecraftShare", 0.30f, new BepInEx.Configuration.ConfigDescription("Minecraft food share per clown luggage slot. Host setting; restart for changes.", new BepInEx.Configuration.AcceptableValueRange<float>(0f, 0.8f)));
    AirportEffects = Config.Bind("Effects", "AllowFoodEffectsInAirport", true, "Allow only this mod's food effects in the airport, for testing. Does not unlock environmental damage.");
    AppleAftereffects = Config.Bind("Effects", "GoldenAppleAftereffects", true, "Golden/enchanted apple: hold PEAK Drowsy at maximum for 6/12 seconds after invulnerability ends (no forced loss of control).");
    GripTemplate = Config.Bind("Visuals", "GripTemplate", "TrailMix", "TrailMix (recommended) or SmallEgg. Restart after changing.");
    ShowInfo = Config.Bind("UI", "ShowFoodInformation", true, "Show names, nutrition, effects and cooking thresholds; independent of other personal mods.");
    try {
      // A missing or malformed file throws inside the try, which marks the plugin failed and
      // leaves it unpatched.
      string path = Path.Combine(Root, "catalogue.json"); var catalogue = JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(path));
      if (catalogue?.foods == null || catalogue.foods.Length == 0) throw new InvalidDataException("catalogue.json contains no foods");
      // Ordinal sorting makes Foods, and so the registration order, follow ids rather than file
      // order.
      foreach (var food in catalogue.foods.OrderBy(x => x.id, StringComparer.Ordinal)) {
        // Requires a non-empty unique id, 1 ≤ scorch < wreck ≤ 12, weight > 0 and uses ≥ 1. A
        // single bad entry aborts the whole load, because patching happens only after the loop.
        if (string.IsNullOrEmpty(food.id) || Foods.ContainsKey(food.id) || food.scorch < 1 || food.wreck <= food.scorch || food.wreck > 12 || food.weight <= 0 || food.uses < 1) throw new InvalidDataException("Invalid food definition: " + food.id);
        // Textures are requested during loading, so any exception TextureFor raises stops
        // initialisation here.
        Foods.Add(food.id, food); Visuals.TextureFor(food.texture); if (food.HasCooked) Visuals.TextureFor(food.cookedTexture);
      }
      harmony = new Harmony(Id); harmony.PatchAll();
    } catch (Exception exception) { failed = true; Log.LogError("Minecraft Foods initialization failed: " + exception); if (Environment.GetCommandLineArgs().Contains("--mcfoods-audit")) Application.Quit(2); }
  }
  void Update() {
    if (ready || failed) return;
    ItemDatabase db = SingletonAsset<ItemDatabase>.Instance;
    // Returns and retries on the next frame until the database holds at least 50 items and the
    // localisation table exists.
    if (db == null || db.itemLookup.Count < 50 || LocalizedText.mainTable == null) return;
    bool audit = Environment.GetCommandLineArgs().Contains("--mcfoods-audit");
    // ready is set only after Register finishes. Because an exception sets failed instead,
    // registration is never retried, and items registered before the error stay registered.
    try { Register(db); ready = true; if (audit) RuntimeAudit.Run(); }
    catch (Exception exception) { failed = true; Log.LogError("Food registration failed; fix before entering a multiplayer game: " + exception); }
    finally { if (audit) Application.Quit(failed ? 2 : 0); }
  }
  void Register(ItemDatabase db) {
    // Any setting other than "SmallEgg" selects TrailMix. If the chosen item is absent,
    // NestEgg_Raven is tried before giving up.
    string wanted = GripTemplate.Value == "SmallEgg" ? "NestEgg_Raven" : "TrailMix";
    Item template = db.itemLookup.Values.FirstOrDefault(x => x.name == wanted) ?? db.itemLookup.Values.FirstOrDefault(x => x.name == "NestEgg_Raven");
    if (!template) throw new InvalidOperationException("Neither TrailMix nor Small Egg template was found.");
    // The inactive parent is kept across scene loads, so the clones survive and never run as live
    // objects.
    templates = new GameObject("MinecraftFoods_PrefabStorage"); templates.SetActive(false); DontDestroyOnLoad(templates);
    ModDefinition definition = ModDefinition.GetOrCreate(Info); SpawnPool luggage = 0;
    // Every SpawnPool member whose name starts with Luggage is OR-ed into one value, so each food
    // can spawn in all of them.
    foreach (SpawnPool pool in Enum.GetValues(typeof(SpawnPool))) if (pool.ToString().StartsWith("Luggage", StringComparison.Ordinal)) luggage |= pool;
    foreach (FoodDefinition food in Foods.Values) {
      GameObject copy = UnityEngine.Object.Instantiate(template.gameObject, templates.transform, false); copy.SetActive(false); copy.name = "MCFood_" + food.id;
      // Actions, every ItemComponent except ItemCooking, and animators are removed, leaving only
      // the behaviour added below.
      foreach (var action in copy.GetComponentsInChildren<ItemActionBase>(true)) UnityEngine.Object.DestroyImmediate(action);
      foreach (var component in copy.GetComponents<ItemComponent>()) if (component is not ItemCooking) UnityEngine.Object.DestroyImmediate(component);
      foreach (var animator in copy.GetComponentsInChildren<Animator>(true)) UnityEngine.Object.DestroyImmediate(animator);
      // Single-use foods get totalUses = -1. Honey takes 2 seconds to use and every other food
      // 1.6.
      var item = copy.GetComponent<Item>(); item.totalUses = food.uses > 1 ? food.uses : -1; item.data = null; item.isSecretlyOtherItemPrefab = null; item.canUseOnFriend = true; item.mustUseOnFriend = true; item.rightHandOnly = template.rightHandOnly; item.gliderHold = false; item.usingTimePrimary = food.id == "honey_bottle" ? 2f : 1.6f;
      var feedback = copy.GetComponent<ItemUseFeedback>(); if (feedback) feedback.sfxUsed = null; copy.AddComponent<FoodAudio>();
      item.itemTags = Item.ItemTags.Food;
      // The fuel bar is hidden for single-use foods. milk_bucket and honey_bottle get a different
      // main prompt from the rest.
      item.UIData = new Item.ItemUIData { itemName = food.name, icon = Visuals.IconFor(food.texture), mainInteractPrompt = food.id == "milk_bucket" || food.id == "honey_bottle" ? "饮用" : "吃", secondaryInteractPrompt = "喂食", hasSecondInteract = true, hideSecondInteract = false, hideFuel = food.uses == 1 };
      var marker = copy.AddComponent<FoodMarker>(); marker.foodId = food.id; Visuals.Build(item, marker);
      // Default cooking and poison behaviour are switched off so that CookingPatch alone drives
      // the stages. disableCooking is private and is set by reflection.
      var cooking = copy.GetComponent<ItemCooking>() ?? copy.AddComponent<ItemCooking>(); cooking.preCooked = 0; cooking.wreckWhenCooked = false; cooking.ignoreDefaultCookBehavior = true; cooking.ignoreDefaultPoisonBehavior = true; cooking.additionalCookingBehaviors = Array.Empty<AdditionalCookingBehavior>();
      AccessTools.Field(typeof(ItemCooking), "disableCooking").SetValue(cooking, false);
      copy.AddComponent<FoodEatAction>().OnCastFinished = true;
      // Only multi-use foods get an Action_ReduceUses, which consumes the item when its uses run
      // out.
      if (food.uses > 1) copy.AddComponent<Action_ReduceUses>().consumeOnFullyUsed = true;
      // Rarity overrides are cleared so the mapped rarity applies in every luggage pool.
      var loot = copy.GetComponent<LootData>() ?? copy.AddComponent<LootData>(); loot.spawnLocations = luggage; loot.Rarity = RarityFor(food.rarity); loot.banInSolo = false; loot.excludeBasedOnCustomRunSetting = false; loot.excludeFromCustomRunSelection = false; loot.useOtherItemForSpawningValidity = null; loot.rarityOverrides = new();
      new ItemContent(item).Register(definition);
      // A missing or different item under the new id throws, which marks the plugin failed.
      if (!db.itemLookup.TryGetValue(item.itemID, out Item check) || check != item) throw new InvalidOperationException("PEAKLib did not register " + food.id);
      Registered.Add(item);
    }
    // Loot is populated again now that Registered is filled, so LootPatch's postfix inserts the
    // foods.
    LootData.PopulateLootData(); InstallInfoIntegration();
    Log.LogInfo($"REGISTERED {Registered.Count} independent Minecraft foods; template={template.name}; no PeakCustomItemMod dependency.");
    var diag = new List<string> { "Minecraft Foods 1.25.0", "Grip template: " + template.name, "Config: " + Config.ConfigFilePath };
    foreach (Item item in Registered) {
      var marker = item.GetComponent<FoodMarker>(); diag.Add($"{marker.foodId} ID={item.itemID} L={item.transform.Find("Hand_L")?.localPosition} R={item.transform.Find("Hand_R")?.localPosition} model={marker.visual.transform.localPosition} size={marker.meshSize:F3}");
    }
    foreach (var pool in LootData.AllSpawnWeightData.Where(x => x.Key.ToString().StartsWith("Luggage"))) {
      // A pool with a total of zero reports 0% instead of dividing by zero.
      double total = pool.Value.Values.Sum(v => (double)v), ours = Registered.Sum(i => pool.Value.TryGetValue(i.itemID, out int w) ? w : 0);
      diag.Add($"{pool.Key}: Minecraft {ours}/{total} ({(total > 0 ? ours / total : 0):P2})");
    }
    File.WriteAllLines(Path.Combine(BepInEx.Paths.BepInExRootPath, "MinecraftFoods-diagnostics.txt"), diag);
  }
  /// <summary>
  /// Compares case-sensitively, unlike LootTier, which lowercases. Any unmatched rarity, including
  /// null, becomes Common.
  /// </summary>
  static Rarity RarityFor(string rarity) => rarity == "epic" ? Rarity.Mythic : rarity == "rare" ? Rarity.Rare : rarity == "uncommon" ? Rarity.Uncommon : Rarity.Common;
  void InstallInfoIntegration() {
    // The optional info-display plugin is found by type name. If the type or the method with an
    // Item parameter is absent, externalInfo stays false and OnGUI draws instead.
    Type type = AccessTools.TypeByName("ItemInfoDisplay.Plugin"); MethodInfo method = type == null ? null : AccessTools.Method(type, "ProcessItemGameObject", new[] { typeof(Item) });
    if (method == null) return;
    harmony.Patch(method, prefix: new HarmonyMethod(typeof(Plugin), nameof(ReplaceExternalInfo))); externalInfo = true;
  }
  // Replaces ItemInfoDisplay's text for this mod's foods and skips its own processing.
  static bool ReplaceExternalInfo(Item __0) {
    // __0 binds the first argument by position. Returning true lets the original run for non-food
    // items, when info is disabled, or when the text mesh field is missing.
    var marker = __0 ? __0.GetComponent<FoodMarker>() : null;
    if (!marker || !ShowInfo.Value) return true;
    Type plugin = AccessTools.TypeByName("ItemInfoDisplay.Plugin"); FieldInfo meshField = AccessTools.Field(plugin, "itemInfoDisplayTextMesh");
    object mesh = meshField?.GetValue(null); if (mesh == null) return true;
    AccessTools.Property(mesh.GetType(), "text")?.SetValue(mesh, Describe(marker)); return false;
  }
  internal static string Describe(FoodMarker m) => FoodInformation.Describe(m);
  void OnGUI() {
    // Draws only after registration, when the setting is on and no external integration was
    // installed.
    if (!ready || !ShowInfo.Value || externalInfo) return;
    var character = Character.localCharacter; var marker = character && character.data.currentItem ? character.data.currentItem.GetComponent<FoodMarker>() : null;
    if (!marker) return;
    // The style is built lazily on the first draw, because GUI.skin is only available inside
    // OnGUI.
    if (infoStyle == null) { infoStyle = new GUIStyle(GUI.skin.label) { richText = true, wordWrap = true, font = Font.CreateDynamicFontFromOSFont("Microsoft YaHei", 18), normal = { textColor = new Color(1f, .96f, .8f) } }; }
    // Scales with screen height: 1080 / 65 ≈ 16.6, which rounds to 17, clamped to the range 12 to
    // 25.
    infoStyle.fontSize = Mathf.Clamp(Mathf.RoundToInt(Screen.height / 65f), 12, 25); string text = Describe(marker);
    float width = Screen.width * .31f, height = infoStyle.CalcHeight(new GUIContent(text), width);
    // The panel starts at 67% of the width and is 31% wide. Its bottom sits at 80% of the height,
    // but its top never goes above 20 px; for example, 1080 × 0.8 − 200 gives y = 664.
    GUI.Label(new Rect(Screen.width * .67f, Mathf.Max(20f, Screen.height * .8f - height), width, height), text, infoStyle);
  }
  GUIStyle infoStyle;
}
