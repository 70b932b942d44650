/*
 * Holds every kind of static game definition in a string-keyed dictionary, and a type parameter
 * fixes the concrete model type for each kind. Lookups by id return the base model type. When an
 * id is missing they report a critical MISSING_STATIC event to analytics and the Unity log, then
 * return null. Setters downcast into the dictionaries, and each dictionary can be written out as
 * JSON through the injected IJsonSystem. UseBundleInCache, Set and SetAndSave fill a target object
 * from a JSON bundle. They try the copy persisted in ObscuredPrefs first, then a Resources text
 * asset, and accept a source only when its MD5 matches the expected crc.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.Quests;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace zaltanix.corebase
{
	/// <summary>
	/// Each type parameter narrows one dictionary's value type. The exception is leveling, which is
	/// declared with the base LevelingStaticModel, so SetLeveling's cast to TLeveling stores null
	/// for any value that is not a TLeveling.
	/// </summary>
	[Serializable]
	public class GameStaticModel<TInApps, TInGames, TResources, TCharacters, TLeveling, TItems, TBuildings, TInventory, TConfig, TGachaSpin, TBundle, TArena, TQuest, TQuestGroup> : IGameStaticModel where TInApps : InAppStaticModel where TInGames : InGameStaticModel where TResources : zaltanix.resources.ResourceStaticModel where TCharacters : zaltanix.core.model.character.CharacterStaticModel where TLeveling : LevelingStaticModel where TItems : ItemStaticModel where TBuildings : zaltanix.buildings.BuildingStaticModel where TInventory : InventoryStaticModel where TConfig : ConfigurationStaticModel where TGachaSpin : GachaSpinStaticModel where TBundle : BundleModel where TArena : ArenaStaticModel where TQuest : QuestStaticModel where TQuestGroup : QuestGroupStaticModel
	{
		/// <summary>
		/// These fields are filled by Zenject injection, not by a constructor. Serializing,
		/// reporting a missing definition and loading bundles all need an instance that has been
		/// injected.
		/// </summary>
		[Inject]
		private zaltanix.json.IJsonSystem _jsonSystem;

		[Inject]
		private zaltanix.coreserver.CoreServerSettings settings;

		[Inject]
		private zaltanix.security.ISecuritySigner _security;

		[Inject]
		private IAnalyticsProvider _analyticsProvider;

		/// <summary>
		/// Maps an id to a CRC string. Unlike the other lookups, GetCrc returns string.Empty rather
		/// than null when the id is missing.
		/// </summary>
		public Dictionary<string, string> crcList = new Dictionary<string, string>();

		public Dictionary<string, TInApps> inApps = new Dictionary<string, TInApps>();

		public Dictionary<string, TInGames> inGames = new Dictionary<string, TInGames>();

		public Dictionary<string, TResources> resources = new Dictionary<string, TResources>();

		public Dictionary<string, TCharacters> characters = new Dictionary<string, TCharacters>();

		public Dictionary<string, LevelingStaticModel> leveling = new Dictionary<string, LevelingStaticModel>();

		public Dictionary<string, TItems> items = new Dictionary<string, TItems>();

		public Dictionary<string, TBuildings> buildings = new Dictionary<string, TBuildings>();

		public Dictionary<string, TInventory> inventories = new Dictionary<string, TInventory>();

		public Dictionary<string, TConfig> config = new Dictionary<string, TConfig>();

		public Dictionary<string, TGachaSpin> spins = new Dictionary<string, TGachaSpin>();

		public Dictionary<string, TBundle> bundles = new Dictionary<string, TBundle>();

		public Dictionary<string, TArena> arenas = new Dictionary<string, TArena>();

		public Dictionary<string, TQuestGroup> questGroups = new Dictionary<string, TQuestGroup>();

		public Dictionary<string, TQuest> quests = new Dictionary<string, TQuest>();

		/// <summary>
		/// Persisted through ObscuredPrefs so it survives restarts. SendMissingDefinitionError
		/// appends it to every missing-definition report.
		/// </summary>
		public string LocalUserId
		{
			get
			{
				return ObscuredPrefs.GetString("lpid", "");
			}
			set
			{
				ObscuredPrefs.SetString("lpid", value);
			}
		}

		/// <summary>
		/// cacheBundleName, cacheBundleCrc and cacheBundleContent describe the last bundle that
		/// SetAndSave accepted. Every get and set goes straight to ObscuredPrefs, so each read of
		/// cacheBundleContent loads the whole JSON text again.
		/// </summary>
		protected string cacheBundleName
		{
			get
			{
				return ObscuredPrefs.GetString("gdbn", "");
			}
			set
			{
				ObscuredPrefs.SetString("gdbn", value);
			}
		}

		protected string cacheBundleCrc
		{
			get
			{
				return ObscuredPrefs.GetString("gdc", "");
			}
			set
			{
				ObscuredPrefs.SetString("gdc", value);
			}
		}

		protected string cacheBundleContent
		{
			get
			{
				return ObscuredPrefs.GetString("gdf", "");
			}
			set
			{
				ObscuredPrefs.SetString("gdf", value);
			}
		}

		public Dictionary<string, ChestStaticModel> chests = new Dictionary<string, ChestStaticModel>();


		/// <summary>
		/// JsonIgnore keeps these key views out of serialization. Each one is a live view of a
		/// dictionary's keys, so calling a setter while enumerating it makes the enumerator throw
		/// InvalidOperationException.
		/// </summary>
		[JsonIgnore]
		public IEnumerable<string> Crcs => crcList.Keys;

		[JsonIgnore]
		public IEnumerable<string> InApps => inApps.Keys;

		[JsonIgnore]
		public IEnumerable<string> InGames => inGames.Keys;

		[JsonIgnore]
		public IEnumerable<string> Resources => resources.Keys;

		[JsonIgnore]
		public IEnumerable<string> Characters => characters.Keys;

		[JsonIgnore]
		public IEnumerable<string> Levelings => leveling.Keys;

		[JsonIgnore]
		public IEnumerable<string> Items => items.Keys;

		[JsonIgnore]
		public IEnumerable<string> Buildings => buildings.Keys;

		[JsonIgnore]
		public IEnumerable<string> Inventories => inventories.Keys;

		[JsonIgnore]
		public IEnumerable<string> Configurations => config.Keys;

		[JsonIgnore]
		public IEnumerable<string> GachaSpins => spins.Keys;

		[JsonIgnore]
		public IEnumerable<string> Bundles => bundles.Keys;

		[JsonIgnore]
		public IEnumerable<string> Arenas => arenas.Keys;

		[JsonIgnore]
		public IEnumerable<string> QuestGroups => questGroups.Keys;

		[JsonIgnore]
		public IEnumerable<string> Quests => quests.Keys;

		[JsonIgnore]
		public IEnumerable<string> Chests => chests.Keys;

		/// <summary>
		/// Empties all sixteen dictionaries, but leaves the bundle cache in ObscuredPrefs
		/// untouched, so UseBundleInCache can refill the model afterwards.
		/// </summary>
		public void Clear()
		{
			crcList.Clear();
			inApps.Clear();
			inGames.Clear();
			resources.Clear();
			characters.Clear();
			leveling.Clear();
			items.Clear();
			buildings.Clear();
			inventories.Clear();
			config.Clear();
			spins.Clear();
			bundles.Clear();
			arenas.Clear();
			questGroups.Clear();
			quests.Clear();
			chests.Clear();
		}

		/// <summary>
		/// Every Get-by-id method follows this pattern: TryGetValue, and on a miss, report and
		/// return a fallback value. Callers must therefore handle null, or an empty string here.
		/// </summary>
		public string GetCrc(string id)
		{
			if (!crcList.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Crc", id);
				return string.Empty;
			}
			return value;
		}

		public InAppStaticModel GetInApp(string id)
		{
			if (!inApps.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("InApp", id);
				return null;
			}
			return value;
		}

		public InGameStaticModel GetInGame(string id)
		{
			if (!inGames.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("InGame", id);
				return null;
			}
			return value;
		}

		public zaltanix.resources.ResourceStaticModel GetResource(string id)
		{
			if (!resources.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Resource", id);
				return null;
			}
			return value;
		}

		public zaltanix.core.model.character.CharacterStaticModel GetCharacter(string id)
		{
			if (!characters.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Character", id);
				return null;
			}
			return value;
		}

		/// <summary>
		/// Returns the dictionary itself, not a copy, so changes made by the caller change this
		/// model.
		/// </summary>
		public Dictionary<string, LevelingStaticModel> GetLeveling()
		{
			return leveling;
		}

		public ItemStaticModel GetItem(string id)
		{
			if (!items.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Item", id);
				return null;
			}
			return value;
		}

		public zaltanix.buildings.BuildingStaticModel GetBuilding(string id)
		{
			if (!buildings.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Building", id);
				return null;
			}
			return value;
		}

		public InventoryStaticModel GetInventory(string id)
		{
			if (!inventories.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Inventory", id);
				return null;
			}
			return value;
		}

		/// <summary>
		/// The configuration lives under the fixed key "config". A missing entry is reported with
		/// that key as the id.
		/// </summary>
		public ConfigurationStaticModel GetConfiguration()
		{
			if (!config.TryGetValue("config", out var value))
			{
				SendMissingDefinitionError("Configuration", "config");
				return null;
			}
			return value;
		}

		public GachaSpinStaticModel GetGachaSpin(string id)
		{
			if (!spins.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Spin", id);
				return null;
			}
			return value;
		}

		public BundleModel GetBundleModel(string id)
		{
			if (!bundles.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Bundle", id);
				return null;
			}
			return value;
		}

		public ArenaStaticModel GetArena(string id)
		{
			if (!arenas.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Arena", id);
				return null;
			}
			return value;
		}

		public QuestGroupStaticModel GetQuestGroup(string id)
		{
			if (!questGroups.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("QuestGroup", id);
				return null;
			}
			return value;
		}

		public QuestStaticModel GetQuest(string id)
		{
			if (!quests.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Quest", id);
				return null;
			}
			return value;
		}

		public ChestStaticModel GetChest(string id)
		{
			if (!chests.TryGetValue(id, out var value))
			{
				SendMissingDefinitionError("Chest", id);
				return null;
			}
			return value;
		}

		/// <summary>
		/// Copies the values into a new array sized by resources.Count, in the dictionary's
		/// enumeration order.
		/// </summary>
		public zaltanix.resources.ResourceStaticModel[] GetResourcesArray()
		{
			zaltanix.resources.ResourceStaticModel[] array = new zaltanix.resources.ResourceStaticModel[resources.Count];
			int num = 0;
			foreach (TResources value in resources.Values)
			{
				array[num] = value;
				num++;
			}
			return array;
		}

		/// <summary>
		/// Returns the id of the first resource flagged premium that the enumeration yields, or
		/// null when no resource has the flag.
		/// </summary>
		public string GetPremiumResourceId()
		{
			foreach (KeyValuePair<string, TResources> resource in resources)
			{
				zaltanix.resources.ResourceStaticModel value = resource.Value;
				if (value.premium)
				{
					return value.id;
				}
			}
			return null;
		}

		/// <summary>
		/// Setters assign through the indexer, so an existing id is overwritten instead of raising
		/// a duplicate-key error.
		/// </summary>
		public void SetCrc(string id, string value)
		{
			crcList[id] = value;
		}

		/// <summary>
		/// The as cast stores null when the argument is not the concrete subtype. Because the key
		/// then exists, a later GetInApp returns that null without reporting it.
		/// </summary>
		public void SetInApp(string id, InAppStaticModel inApp)
		{
			inApps[id] = inApp as TInApps;
		}

		public void SetInGame(string id, InGameStaticModel inGame)
		{
			inGames[id] = inGame as TInGames;
		}

		public void SetResource(string id, zaltanix.resources.ResourceStaticModel resource)
		{
			resources[id] = resource as TResources;
		}

		public void SetCharacter(string id, zaltanix.core.model.character.CharacterStaticModel character)
		{
			characters[id] = character as TCharacters;
		}

		public void SetLeveling(string id, LevelingStaticModel leveling)
		{
			this.leveling[id] = leveling as TLeveling;
		}

		public void SetItem(string id, ItemStaticModel item)
		{
			items[id] = item as TItems;
		}

		public void SetBuilding(string id, zaltanix.buildings.BuildingStaticModel building)
		{
			buildings[id] = building as TBuildings;
		}

		public void SetInventory(string id, InventoryStaticModel inventory)
		{
			inventories[id] = inventory as TInventory;
		}

		public void SetGachaSpin(string id, GachaSpinStaticModel gachaSpin)
		{
			spins[id] = gachaSpin as TGachaSpin;
		}

		public void SetArena(string id, ArenaStaticModel arena)
		{
			arenas[id] = arena as TArena;
		}

		public void SetQuestGroup(string id, QuestGroupStaticModel questGroup)
		{
			questGroups[id] = questGroup as TQuestGroup;
		}

		public void SetQuest(string id, QuestStaticModel quest)
		{
			quests[id] = quest as TQuest;
		}

		/// <summary>
		/// Chests have no type parameter, so the model is stored exactly as passed, with no cast.
		/// </summary>
		public void SetChest(string id, ChestStaticModel chest)
		{
			chests[id] = chest;
		}

		/// <summary>
		/// Each serializer serializes the whole dictionary, which produces one JSON object keyed by
		/// id.
		/// </summary>
		public string GetSerializedInAppData()
		{
			return _jsonSystem.SerializeObject(inApps);
		}

		public string GetSerializedInGameData()
		{
			return _jsonSystem.SerializeObject(inGames);
		}

		public string GetSerializedResourceData()
		{
			return _jsonSystem.SerializeObject(resources);
		}

		public string GetSerializedCharacterData()
		{
			return _jsonSystem.SerializeObject(characters);
		}

		public string GetSerializedLevelingData()
		{
			return _jsonSystem.SerializeObject(leveling);
		}

		public string GetSerializedItemData()
		{
			return _jsonSystem.SerializeObject(items);
		}

		public string GetSerializedBuildingData()
		{
			return _jsonSystem.SerializeObject(buildings);
		}

		public string GetSerializedInventoryData()
		{
			return _jsonSystem.SerializeObject(inventories);
		}

		public string GetSerializedConfigurationData()
		{
			return _jsonSystem.SerializeObject(config);
		}

		public string GetSerializedGachaSpinData()
		{
			return _jsonSystem.SerializeObject(spins);
		}

		public string GetSerializedArenaData()
		{
			return _jsonSystem.SerializeObject(arenas);
		}

		public string GetSerializedQuestGroupData()
		{
			return _jsonSystem.SerializeObject(questGroups);
		}

		public string GetSerializedQuestData()
		{
			return _jsonSystem.SerializeObject(quests);
		}

		public string GetSerializedChestData()
		{
			return _jsonSystem.SerializeObject(chests);
		}

		/// <summary>
		/// The message combines the kind, the id and LocalUserId. It goes to analytics as a
		/// Critical ErrorEvent and is also logged with Debug.LogError.
		/// </summary>
		private void SendMissingDefinitionError(string elementType, string templateId)
		{
			string text = "Missing static of type " + elementType + " with id " + templateId + " and user id " + LocalUserId;
			ErrorEvent @event = new ErrorEvent("MISSING_STATIC", ErrorEvent.ESeverity.Critical, text);
			_analyticsProvider.SendEvent(@event);
			Debug.LogError(text);
		}

		/// <summary>
		/// The cached copy is used only when the stored name and stored crc both equal the
		/// arguments and the MD5 of the stored content also equals crc. A hit returns Set's result
		/// directly, so cached JSON that fails to deserialize returns false without trying
		/// Resources.
		/// </summary>
		public bool UseBundleInCache(object target, string bundleName, string crc)
		{
			if (cacheBundleName == bundleName && cacheBundleCrc == crc)
			{
				string content = cacheBundleContent;
				if (_security.Md5(content) == crc)
				{
					Debug.Log("Using GameData from cache! " + bundleName);
					return Set(target, content);
				}
				Debug.Log("GameData cache file wrong CRC. Local=" + _security.Md5(content) + " Remote=" + crc + " Requesting a new file.");
			}
			// The fallback loads Resources/Bundles/<bundleName> as a TextAsset. It returns false
			// if the asset is absent or its MD5 differs from crc. On a match, SetAndSave parses it
			// and persists it.
			Debug.Log("Trying bundle data from resources " + bundleName);
			TextAsset textAsset = UnityEngine.Resources.Load("Bundles/" + bundleName) as TextAsset;
			if (textAsset == null)
			{
				return false;
			}
			string text = textAsset.text;
			if (_security.Md5(text) == crc)
			{
				if (SetAndSave(target, bundleName, crc, text))
				{
					return true;
				}
				Debug.LogError("Error populating bundle contents from resources, bad json or bad types in target.");
			}
			return false;
		}

		/// <summary>
		/// PopulateObject writes into the existing target instead of creating a new one. Any
		/// exception is caught and logged, and the method returns false.
		/// </summary>
		protected bool Set(object target, string content)
		{
			try
			{
				_jsonSystem.PopulateObject(content, target);
				return true;
			}
			catch (Exception arg)
			{
				Debug.LogError("UNABLE TO DESERIALIZE GAME STATIC DATA CONTENT. FORCING RELOAD. " + arg);
				return false;
			}
		}

		/// <summary>
		/// The cache is written only after Set succeeds, so bad JSON never replaces the stored
		/// copy. The stored crc is the MD5 of the content, not the crc argument, so a later cache
		/// hit needs the remote crc to equal that hash.
		/// </summary>
		public bool SetAndSave(object target, string bundleName, string crc, string content)
		{
			if (Set(target, content))
			{
				cacheBundleName = bundleName;
				cacheBundleCrc = _security.Md5(content);
				cacheBundleContent = content;
				Debug.Log("New game data used and saved for next boot ups " + bundleName);
				return true;
			}
			return false;
		}
	}
}
