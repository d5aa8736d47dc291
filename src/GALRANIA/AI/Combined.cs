/*
 * Declares shared types used across the game and its bundled libraries: enums for states and
 * options, small serializable parameter structs, callback delegates, and interfaces that let
 * systems call each other without naming concrete classes. None of these types has a method body,
 * so all behaviour comes from the classes that implement the interfaces or subscribe to the
 * delegates. What the declarations do fix is each signature and the integer behind each enum
 * member, and those integers are what a cast or a stored number depends on. A few types sit in the
 * global namespace and the rest in named namespaces, so one short name such as OnClickEvent can
 * mean different types depending on scope.
 */
using System;
using System.Collections.Generic;
using GALRANIA;
using GALRANIA.AI;
using GALRANIA.AI.Entities;
using GALRANIA.AI.Stealth;
using GALRANIA.Animations;
using GALRANIA.Audio;
using GALRANIA.Cutscenes;
using GALRANIA.Dynamics;
using GALRANIA.Entities;
using GALRANIA.Entities.Callbacks;
using GALRANIA.Entities.Followers;
using GALRANIA.Interactables;
using GALRANIA.Items;
using GALRANIA.LookObjects;
using GALRANIA.Patreon;
using GALRANIA.SaveLoad;
using GALRANIA.Settings;
using GALRANIA.Streaming;
using GALRANIA.Timers;
using GALRANIA.UI;
using GALRANIA.UI.Components;
using GALRANIA.Utils;
using GALRANIA.World;
using GALRANIA.World.Components;
using GALRANIA.WorldGen;
using I2.Loc;
using IESLights;
using LlockhamIndustries.Decals;
using LlockhamIndustries.Misc;
using LlockhamIndustries.VR;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Value type with fifteen fields, so assigning or passing it copies every field and edits to a
/// copy never reach the original. The width, depth and height fields and the min/max pairs are
/// plain floats, and nothing here requires min &lt;= max or non-negative sizes.
/// </summary>
[Serializable]
public struct FlockParams
{
	public float flockWidth;

	public float flockDepth;

	public float flockHeight;

	public float roamingWidth;

	public float roamingDepth;

	public float roamingHeight;

	public float minTurnSpeed;

	public float maxTurnSpeed;

	public float minSpeed;

	public float maxSpeed;

	public float minAnimationSpeed;

	public float maxAnimationSpeed;

	public bool avoidObstacles;

	/// <summary>
	/// Range only limits the Unity inspector slider to 0..1. A value assigned from code is not
	/// clamped, so anything reading this as a chance sees whatever was stored.
	/// </summary>
	[Range(0f, 1f)]
	public float soarChance;

	public float soarTime;
}

/// <summary>
/// Members have no explicit values, so they are numbered by position from menu = 0 to streaming =
/// 7. An unassigned GameState field therefore reads as menu, and inserting a member mid-list shifts
/// every later number and changes what any stored integer means.
/// </summary>
public enum GameState
{
	menu,
	active,
	cutscene,
	paused,
	gameOver,
	disableInput,
	loading,
	streaming
}

public enum GameType
{
	story,
	playground
}

public enum GridDirection
{
	up,
	down,
	left,
	right
}

public interface IAction
{
	void Do();
}

public interface IClickable
{
	void OnClick();
}

public interface IComplexConsumable
{
	void OnConsume();
}

public interface IComplexEquippable
{
	void OnEquip();
	void OnUnequip();
}

/// <summary>
/// Initialize is declared here, but nothing in the interface makes it run before CanConsume or Do.
/// An implementation that reads its consumable in those methods relies on its callers to call
/// Initialize first.
/// </summary>
public interface IConsumableAction
{
	void Initialize(ConsumableItem consumable);

	bool CanConsume();

	void Do();
}

/// <summary>
/// The Transform member is named receiverTransform, not transform, so a MonoBehaviour does not
/// satisfy it through its inherited Component.transform and must implement it explicitly.
/// </summary>
public interface IDamageReceiver
{
	string Name { get; }

	bool IsPlayer { get; }

	bool CanBeAttacked { get; }

	bool IsDead { get; }

	void Attack(float damage, AttackerData data);

	void InstaKill(AttackerData data);

	Transform receiverTransform { get; }
}

public interface IDraggable
{
	void OnDragBegin();

	void OnDragEnd();

	void WhileDragging(Vector2 delta);
}

public interface IGameModule
{
	void Register();
	void Deregister();
}

/// <summary>
/// TryAddItem and RemoveItem report success as a bool, but DropItem returns nothing, so its caller
/// learns nothing from the call itself. GetItem takes a raw index, and no range or out-of-range
/// behaviour is stated here.
/// </summary>
public interface IInventory<T>
{
	bool TryAddItem(T item);

	bool RemoveItem(T item);

	void DropItem(T item);

	int GetMaxSize();

	int GetItemCount();

	T GetItem(int index);

	List<T> GetAllItems();
}

/// <summary>
/// Loop returns the non-generic IEnumerator, which is the form Unity's StartCoroutine accepts.
/// </summary>
public interface ILoopingAction
{
	System.Collections.IEnumerator Loop();
}

public interface IMapGenerator
{
	void Generate();
}

public interface IPathfindingGridService
{
	Pathfinding.GridGraph playerGraph { get; }
}

public interface IPlayerInput
{
	void EnableControls();

	void DisableControls();
}

/// <summary>
/// transform matches the name and type of Component.transform, so a MonoBehaviour implements it
/// without extra code. front and back have no setters here and are supplied through ConnectFront
/// and ConnectBack.
/// </summary>
public interface IRoomPrefabConnector
{
	RoomPrefab front { get; }

	RoomPrefab back { get; }

	Transform transform { get; }

	void Initialize(DeterministicID id);

	void ConnectFront(RoomPrefab front);

	void ConnectBack(RoomPrefab back);
}

/// <summary>
/// Both methods take a save-file name as a string. ISerializeOnGameSave below instead receives an
/// already opened ES3File.
/// </summary>
public interface ISaveable
{
	void Save(string saveFile);
	void Load(string saveFile);
}

/// <summary>
/// The constraint limits T to ScriptableObject types, so GetSaver can only yield savers for assets
/// of that kind.
/// </summary>
public interface ISaveableSO<T> where T : ScriptableObject
{
	ScriptableObjectSaver<T> GetSaver();
}

public interface ISectorConnector
{
	Transform transform { get; }

	void Connect(SECTR_Sector front, SECTR_Sector back);
}

public interface ISerializeOnGameSave
{
	void Save(ES3File cachedFile);
}

public interface ISpawnedEntityLinker
{
	void OnSpawn(GameObject spawnedEntity);
}

public interface ITargetable
{
	void OnTarget();
	void OnUntarget();
}

/// <summary>
/// If a MonoBehaviour implements this interface, Unity also calls its public Start once as a
/// lifecycle message, on top of any explicit calls made through the interface.
/// </summary>
public interface IToggledAction
{
	void Start();
	void Stop();
}

public enum IntConditionalCompare
{
	LT,
	LTE,
	EQUALS,
	GT,
	GTE
}

public enum IntVariableAction
{
	add,
	set,
	subtract
}

public enum ModifierType
{
	add,
	subtract,
	multiply,
	divide
}

/// <summary>
/// The parameters (Animator, AnimatorStateInfo, int layerIndex) match Unity's
/// StateMachineBehaviour.OnStateExit, so such an override can forward its arguments unchanged.
/// </summary>
public delegate void OnAnimatorStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);

/// <summary>
/// A delegate with the same name and a GameObject parameter exists in GALRANIA.Entities.Callbacks.
/// Which one an unqualified OnClickEvent binds to depends on the namespace and using directives
/// where it is written.
/// </summary>
public delegate void OnClickEvent();

public delegate void OnStatChange(float f);

public delegate void OnStateChange(bool state);

public delegate void RoomPlacedEvent();

public delegate void RoomPrecombineDisabled();

public delegate void RoomPrecombineEnabled();

/// <summary>
/// The underlying values run 0 to 3, one per quarter turn. So (int)angle * 90 gives degrees: deg180
/// is 2, and 2 * 90 = 180.
/// </summary>
public enum RotateAngle
{
	deg0,
	deg90,
	deg180,
	deg270
}

public enum RotationAxis
{
	x,
	y,
	z
}

public enum SCP914RefinementLevel
{
	Rough,
	Coarse,
	OneToOne,
	Fine,
	VeryFine
}

/// <summary>
/// The struct holds references. Copying it copies the List and Transform references, not the list
/// contents, so two copies share one ancestors list.
/// </summary>
public struct SECTR_SectorChildCandidate
{
	public List<string> ancestors;
	public Transform transform;
	public Bounds bounds;
}

public delegate void SliderToggleEvent();

public enum UBER_PresetParamSection
{
	All,
	Wetness,
	Glitter,
	Translucency,
	Snow
}

namespace GALRANIA.AI
{
	/// <summary>
	/// readyToSpawn is 0, so a freshly created field or array element holds readyToSpawn until it
	/// is assigned.
	/// </summary>
	public enum EntitySpawnState
	{
		readyToSpawn,
		spawning,
		spawned,
		failedToSpawn
	}

	public interface ISpawnArea
	{
		Bounds GetSpawnBounds();
	}

	public interface ISpawnableAI
	{
		void Spawn();
	}

	public delegate void RoamerDespawn();

	public delegate void RoamerSpawn();

	/// <summary>
	/// The two flags are independent, so a handler may receive any of the four combinations,
	/// including canSpawn true while roamerIsEnabled is false.
	/// </summary>
	public delegate void RoamingStatusChangeEvent(bool roamerIsEnabled, bool canSpawn);

	/// <summary>
	/// This enum shares the member name following with SCP131State but not its number. Here
	/// following is 1, there it is 2, so casting one enum to the other through int does not keep
	/// member names.
	/// </summary>
	public enum SCP131InstanceState
	{
		playing,
		following,
		searching,
		watching,
		fleeing
	}

	public enum SCP131State
	{
		contained,
		active,
		following,
		watchingEntity,
		despawned
	}

	/// <summary>
	/// despawned is 0, so an unassigned SCP173State reads as despawned.
	/// </summary>
	public enum SCP173State
	{
		despawned,
		wandering,
		attacking,
		eventMode
	}

	/// <summary>
	/// Handlers receive both old and new states, so they can react to a specific transition without
	/// storing the previous state themselves.
	/// </summary>
	public delegate void SCP173StateChangedEvent(SCP173State oldState, SCP173State newState);
}

namespace GALRANIA.AI.Entities
{
	public interface IToggleEntityComponents
	{
		void Enable();

		void Disable();
	}
}

namespace GALRANIA.AI.Stealth
{
	/// <summary>
	/// Positions give crouch = 0, walk = 1 and sprint = 2. A comparison such as level &gt;= walk
	/// therefore holds for walk and sprint.
	/// </summary>
	public enum NoiseLevel
	{
		crouch,
		walk,
		sprint
	}

	public delegate void StealthChangeListener(StealthEmitter eventEmitter, float currentDetectionLevel);
}

namespace GALRANIA.Animations
{
	public enum PlayerAnimationState
	{
		disabled,
		moving,
		cutscene
	}

}

namespace GALRANIA.Audio
{
	public enum MusicCueType
	{
		mDiegetic,
		m0Global,
		m1Accents,
		m2Overlays,
		m3Ambient,
		m4Area,
		m5Event
	}

}

namespace GALRANIA.Cutscenes
{
	public interface ICutscene
	{
		void Initialize();
		void Play();
	}

}

namespace GALRANIA.Dynamics
{
	/// <summary>
	/// Explicit values pin each member to its integer, so a stored 6 reads back as Pressurized even
	/// if members are reordered in the source.
	/// </summary>
	public enum ArgonBoxState
	{
		DepletedCanister = 0,
		RemovingDepletedCanister = 1,
		NoCanister = 2,
		InsertingCanister = 3,
		ReadyToPressurize = 4,
		Pressurizing = 5,
		Pressurized = 6,
		Unlocking = 7,
		Unlocked = 8,
		Opening = 9,
		Open = 10
	}

	/// <summary>
	/// _init is 5, the highest value, not 0. The default of this enum is Replace.
	/// </summary>
	public enum ArgonScreenState
	{
		Replace = 0,
		Ready = 1,
		Purging = 2,
		Pressurizing = 3,
		Complete = 4,
		_init = 5
	}

	public enum ElevatorMoveDirection
	{
		up,
		down
	}

	/// <summary>
	/// Only the start event carries duration, target floor and direction. MovingElevatorStop has no
	/// parameters.
	/// </summary>
	public delegate void MovingElevatorStart(float duration, int targetFloor, ElevatorMoveDirection direction);

	public delegate void MovingElevatorStop();
}

namespace GALRANIA.Entities
{
	public enum FishBehavior
	{
		moving,
		chilling
	}

}

namespace GALRANIA.Entities.Callbacks
{
	/// <summary>
	/// This shares its name with the global parameterless OnClickEvent. Inside this namespace this
	/// GameObject-taking version is the one found.
	/// </summary>
	public delegate void OnClickEvent(GameObject invoker);

}

namespace GALRANIA.Entities.Followers
{
	public delegate void MoveToPlayerEvent();

	public delegate void StartFollowingEvent();

	/// <summary>
	/// The bool separates a dismissal by the player from any other stop, so a single handler can
	/// serve both cases.
	/// </summary>
	public delegate void StopFollowingEvent(bool dismissedByPlayer);

}

namespace GALRANIA.Interactables
{
	public enum ControlPanelState
	{
		closed,
		open
	}

	public delegate void DoorUnlockEvent();

	public enum EmissiveSwitchState
	{
		off,
		on
	}

	public delegate void ItemInsertedAction();

	public delegate void ItemRemovedAction();

	/// <summary>
	/// HasItemToTake is 0, so it is the default value of this enum.
	/// </summary>
	public enum ItemSwapperState
	{
		HasItemToTake = 0,
		Empty = 1,
		HasSwappedItems = 2
	}

	/// <summary>
	/// open is 0 here, so an unassigned LeverState reads as open, not closed.
	/// </summary>
	public enum LeverState
	{
		open,
		closed
	}

	public delegate void LeverToggleEvent(LeverState newState);

	public delegate void OnControlPanelToggled();

	/// <summary>
	/// none is last (4), so the default of this enum is area (0), not none.
	/// </summary>
	public enum TargetType
	{
		area,
		direct,
		indirect,
		closestInSphere,
		none
	}

	public delegate void ZoomBegin();

	public delegate void ZoomEnd();

}

namespace GALRANIA.Items
{
	/// <summary>
	/// None is 0 and is the default of this enum.
	/// </summary>
	public enum ConsumeValidator
	{
		None = 0,
		RequireOne = 1,
		RequireAll = 2
	}

	/// <summary>
	/// Enter and load both receive the owning InventoryItem, but OnInventoryExit receives nothing,
	/// so an implementer that needs the parent on exit must keep it from an earlier call.
	/// </summary>
	public interface IInventoryItemState
	{
		void OnInventoryEnter(InventoryItem parentItem);

		void OnInventoryLoad(InventoryItem parentItem);

		void OnInventoryExit();
	}

	public enum NoteType
	{
		scp,
		general
	}

	public enum SCP1079Level
	{
		None = 0,
		Low = 1,
		Medium = 2,
		Omega = 3
	}

	[Serializable]
	public struct SCP1079LevelData
	{
		public float bleedDuration;

		public float effectDuration;
	}
}

namespace GALRANIA.LookObjects
{
	public delegate void LookObjectBecomeHiddenEvent();

	public delegate void LookObjectBecomeVisibleEvent(LookDetector detector);

	public delegate void LookObjectIsSeenEvent(LookDetector detector);

}

namespace GALRANIA.Patreon
{
	public enum OfficeType
	{
		staff,
		patron
	}

	public enum PatronTier
	{
		JuniorStaff = 0,
		Agent = 1,
		TacticalResponsePersonnel = 2,
		ContainmentSpecialist = 3,
		SeniorContainmentSpecialist = 4,
		EliteTacticalPersonnel = 5
	}

}

namespace GALRANIA.SaveLoad
{
	public interface INeedsDeterministicSaveKey
	{
		void InjectKey(string key);
	}
}

namespace GALRANIA.Settings
{
	public enum AA_Options
	{
		fxaa,
		smaa,
		taa
	}

	/// <summary>
	/// Values run potato = 0 to ultra = 5 in order, so they can be compared or used as indices into
	/// six-element arrays.
	/// </summary>
	public enum QualityLevels
	{
		potato,
		lowest,
		low,
		moderate,
		high,
		ultra
	}

	public enum SSR_Options
	{
		off,
		low,
		high
	}

}

namespace GALRANIA.Streaming
{
	public delegate void AssetsLoadedEvent(List<UnityEngine.Object> assets);

	/// <summary>
	/// isLoading and isLoaded are separate flags, and nothing in the interface keeps both from
	/// being true at once.
	/// </summary>
	public interface IAsyncLoadable
	{
		bool isLoading { get; }

		bool isLoaded { get; }

		void Load();

		void Unload();

		void Cancel();
	}

	public interface IStreamableDependent
	{
		void OnChunkLoaded();
	}

	public interface IStreamableObject
	{
		void OnFirstLoad(IStreamableParent parent);

		void OnStreamableEnable(IStreamableParent parent);

		void OnStreamableDisable();
	}

	public interface IStreamableParent
	{
		RotateAngle parentAngle { get; }

		Transform worldPosition { get; }

		SECTR_Sector parentSector { get; }

		bool isPlaced { get; }

		string deterministicSaveKey { get; }
	}

	/// <summary>
	/// T is covariant (out), so an IStreamedAsset&lt;Texture2D&gt; can be used where an
	/// IStreamedAsset&lt;UnityEngine.Object&gt; is expected.
	/// </summary>
	public interface IStreamedAsset<out T> where T : UnityEngine.Object
	{
		string guid { get; }

		int refCount { get; }

		T Load();

		void Unload();

		void Destroy();
	}

	public enum LoadedPrecombineState
	{
		disabled,
		enabling,
		enabled,
		unloading
	}

	public delegate void PrecombineDisabledEvent(PrecombineHandler precombineHandler);

	public delegate void PrecombineEnabledEvent(PrecombineHandler precombineHandler);

	public delegate void PrecombineLoadEvent(Precombine precombine);

}

namespace GALRANIA.Timers
{
	public interface ITimer
	{
		float duration { get; }

		float timeTicked { get; }

		float timeLeft { get; }

		bool Done();

		void Start(bool reset);

		void Stop(bool reset);

		void Reset();

		void Tick();
	}

	public enum TimerDurationType
	{
		constant,
		range
	}

}

namespace GALRANIA.UI
{
	public interface IMaskActionTarget
	{
		RectTransform mask { get; }

		float minFill { get; }

		float maxFill { get; }

		void ResetMask();

		float GetMaskFill(float ratio);
	}

	public delegate void UIMaskActionComplete();

	public delegate void UIMaskActionDown();

	public delegate void ZoneTransitionEvent();

}

namespace GALRANIA.UI.Components
{
	public delegate void OnClickDetected(PointerEventData eventData);

}

namespace GALRANIA.Utils
{
	/// <summary>
	/// The first five members line up numerically with IntConditionalCompare (LT = 0 to GTE = 4),
	/// though the third is spelled EQUAL, not EQUALS. BETWEEN = 5 has no counterpart there.
	/// </summary>
	public enum DistanceComparator
	{
		LT,
		LTE,
		EQUAL,
		GT,
		GTE,
		BETWEEN
	}

}

namespace GALRANIA.World
{
	public enum MapType
	{
		prebaked,
		generated
	}
}

namespace GALRANIA.World.Components
{
	public delegate void OnFloorChanged(ElevatorFloor newFloor);
}

namespace GALRANIA.WorldGen
{
	public delegate void ClusterChangedEvent(RadialGridClusterBuilder cluster);

	public delegate void ClusterGeneratedEvent(RadialGridClusterBuilder generatedCluster);

	public delegate void FloorChangedEvent(GeneratedRGFloor floor);

	public delegate void FloorEnterEvent(GeneratedRGFloor floor);

	public delegate void FloorExitEvent(GeneratedRGFloor floor);

	public delegate void FloorGeneratedEvent(GeneratedRGFloor generatedCluster);

	public enum GenerationDirection
	{
		vertical,
		horizontal
	}

	public enum HallwayType
	{
		hallway1 = 0,
		hallway2 = 1,
		hallway2c = 2,
		hallway3 = 3,
		hallway4 = 4
	}

	public enum HorizontalChunkPositions
	{
		upperLeft = 0,
		bottomLeft = 1,
		above = 2,
		below = 3,
		upperRight = 4,
		bottomRight = 5
	}

	public interface IActiveLocationService
	{
		List<ILocation> GetActiveLocations();
	}

	public interface ILocation
	{
		string locationName { get; }

		Bounds locationBounds { get; }

		bool isSafe { get; }

		Transform root { get; }

		string locationId { get; }

		List<ILocationConnector> connectors { get; }

		List<SpawnWall> spawnWalls { get; }
	}

	public interface ILocationConnector
	{
		Bounds connectorBounds { get; }

		GameObject gameObject { get; }
	}

	public interface IMap
	{
		void OnLoad();
		void OnUnload();
	}

	/// <summary>
	/// The two streaming methods return IEnumerator&lt;float&gt;, so each step yields a float,
	/// unlike the object-yielding IEnumerator in ILoopingAction.
	/// </summary>
	public interface IMapService
	{
		void OnMapLoad(Map map);
		void OnMapGeometryCreated(GeneratedMap generatedMap);
		void OnPlayerPlaced();
		IEnumerator<float> _OnStreamAssets();
		IEnumerator<float> _PostStreamContent();
		void OnMapUnload();
		void SaveMapService(string fileName);
		void LoadMapService(string fileName);
		void OnGameOver();
	}

	public interface IMapServiceCollection
	{
		List<IMapService> GetServices();
	}

	public interface IPlayerLocationService
	{
		ILocation playerLocation { get; }
		ILocation lastValidPlayerLocation { get; }
		bool playerInSafeArea { get; }
		string GetPlayerLocationName();
		List<ILocation> GetNeighbors();
	}

	public interface IRoomPrefabService
	{
		List<RoomPrefab> GetNeighbors(RoomPrefab room);
	}

	public interface IStreamableLocation : ILocation
	{
		RoomPrefab room__DEPRECATED { get; }
		
		PrecombineLoader loader { get; }
	}

	/// <summary>
	/// Copying this struct shares the same List and HashSet instances between copies.
	/// </summary>
	[Serializable]
	public struct MapConnectorData
	{
		public List<ConnectedTilesData> connectors;

		public HashSet<VectorXZ> hallwayPoints;
	}

	public delegate void MapGeneratedEvent(GeneratedRadialGridMap map);

	/// <summary>
	/// Values increase in declared order from 0 to 6. For example, state &gt;= placingPlayer holds
	/// for placingPlayer, streamingContent and loaded.
	/// </summary>
	public enum MapLoadState
	{
		unloaded = 0,
		generatingData = 1,
		generatingEnvironment = 2,
		populatingEnvironment = 3,
		placingPlayer = 4,
		streamingContent = 5,
		loaded = 6
	}

	public delegate void PlayerEnteredCluster(RadialGridClusterBuilder cluster);

	public delegate void PlayerExitedCluster(RadialGridClusterBuilder cluster);

	public enum RadialGridLocationType
	{
		room = 0,
		coreRoom = 1
	}

	public enum RoomConnectorType
	{
		door = 0,
		doorframe = 1
	}

	public enum RoomType
	{
		unique = 0,
		hallway = 1
	}

	/// <summary>
	/// empty is 0, so a newly allocated TileType array starts with every cell set to empty.
	/// </summary>
	public enum TileType
	{
		empty = 0,
		room = 1,
		hallway = 2,
		buffer = 3,
		coreRoom = 4
	}
}

namespace I2.Loc
{
	public interface ILanguageSource
	{
		LanguageSourceData SourceData { get; set; }
	}

	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}

	public interface IResourceManager_Bundles
	{
		UnityEngine.Object LoadFromBundle(string path, System.Type assetType);
	}



	/// <summary>
	/// The underlying type is byte, so values are limited to 0..255. No member is 0, so
	/// default(TranslationFlag) is an unnamed value.
	/// </summary>
	public enum TranslationFlag : byte
	{
		Normal = 1,
		AutoTranslated = 2
	}

	/// <summary>
	/// Values are distinct powers of two, so they can be combined bitwise: DISABLED | NOT_LOADED is
	/// 5. Without a Flags attribute, ToString on 5 returns the number rather than the two names.
	/// </summary>
	public enum eLanguageDataFlags
	{
		DISABLED = 1,
		KEEP_LOADED = 2,
		NOT_LOADED = 4
	}

	public enum ePluralType
	{
		Zero,
		One,
		Two,
		Few,
		Many,
		Plural
	}

	public enum eSpreadsheetUpdateMode
	{
		None,
		Replace,
		Merge,
		AddNewTerms
	}
}

namespace IESLights
{
	public enum HorizontalType
	{
		Full,
		Half,
		Quadrant,
		None
	}

	public enum NormalizationMode
	{
		Linear,
		Logarithmic,
		EqualizeHistogram
	}

	/// <summary>
	/// Numbering starts at 1, so the default value 0 matches no named member.
	/// </summary>
	public enum PhotometricType
	{
		TypeC = 1,
		TypeB = 2,
		TypeA = 3
	}

	public enum VerticalType
	{
		Full,
		Bottom,
		Top
	}
}

namespace LlockhamIndustries.Decals
{
	public enum CastMethod
	{
		Point,
		Area
	}

	public enum CollisionCondition
	{
		Enter,
		Delay,
		Constant,
		Exit
	}

	public enum DecalMaskMethod
	{
		Layer,
		Material,
		Both,
		None
	}

	public enum FadeType
	{
		Alpha,
		Scale,
		Both
	}

	public enum FadeWrapMode
	{
		Once,
		Clamp,
		Loop,
		PingPong
	}

	public enum Frequency
	{
		PerFrame,
		TenPerSec,
		OncePerSec
	}

	public enum GlossType
	{
		Shine,
		Dull
	}

	public enum MaskMethod
	{
		DrawOnEverythingExcept,
		OnlyDrawOn
	}

	public enum PrintParent
	{
		Default,
		Surface
	}

	public enum PrintSelection
	{
		All,
		Random,
		Layer,
		Tag
	}

	[Serializable]
	public struct PrinterOverlap
	{
		public int poolId;
		public float intersectionStrength;
	}

	public enum ProjectionType
	{
		Decal,
		OmniDecal
	}

	public enum PropertyType
	{
		Color,
		Float,
		Combo
	}

	public enum RenderingPaths
	{
		Both,
		Forward,
		Deferred
	}

	public enum RotationSource
	{
		Velocity,
		Random
	}

	public enum ShaderReplacement
	{
		Null,
		SingleTarget,
		SinglePass,
		DoublePass,
		TriplePass,
		Classic
	}

	public enum ShaderReplacementType
	{
		Standard,
		VR,
		Mobile
	}

	public enum SystemPath
	{
		Forward,
		Deferred
	}

	public enum TransparencyType
	{
		Cutout,
		Blend
	}
}

namespace LlockhamIndustries.Misc
{
	public enum GooType
	{
		Slide,
		Bounce,
		Stick
	}

	public enum TrapState
	{
		Idle,
		Triggering,
		Rearming
	}
}

namespace LlockhamIndustries.VR
{
	public enum Hand
	{
		Left,
		Right
	}

	public enum WeaponMode
	{
		Held,
		Prereleased,
		Released
	}
}

namespace NodeCanvas.DialogueTrees
{
	public interface IDialogueActor
	{
		string name { get; }

		Texture2D portrait { get; }

		Sprite portraitSprite { get; }

		Color dialogueColor { get; }

		Vector3 dialoguePosition { get; }

		Transform transform { get; }
	}

	public interface IStatement
	{
		string text { get; }

		AudioClip audio { get; }

		string meta { get; }
	}
}

namespace NodeCanvas.Framework
{
	public interface IGraphAssignable
	{
		Graph nestedGraph { get; set; }
		Graph[] GetInstances();
	}

	public interface IGraphElement
	{
		Graph graph { get; }
	}

	public interface IReflectedWrapper
	{
		System.Reflection.MemberInfo GetMemberInfo();
	}

	public interface ISubParametersContainer
	{
		BBParameter[] GetSubParameters();
	}

	public interface ISubTasksContainer
	{
		Task[] GetSubTasks();
	}

	public interface ITaskAssignable
	{
		Task task { get; set; }
	}

	public interface IUpdatable
	{
		void Update();
	}

	/// <summary>
	/// Failure is 0 and Success is 1, the same explicit values CompactStatus uses, so those two
	/// members convert between the enums by integer.
	/// </summary>
	public enum Status
	{
		Failure,
		Success,
		Running,
		Resting,
		Error,
		Optional
	}
}

namespace ParadoxNotion
{
	public enum Alignment2x2
	{
		Default = 0,
		Left = 1,
		Right = 2,
		Top = 3,
		Bottom = 4
	}

	public enum ButtonKeys
	{
		Left = 0,
		Right = 1,
		Middle = 2
	}

	public enum CollisionTypes
	{
		CollisionEnter = 0,
		CollisionExit = 1,
		CollisionStay = 2
	}

	public enum CompactStatus
	{
		Failure = 0,
		Success = 1
	}

	/// <summary>
	/// The order differs from IntConditionalCompare. EqualTo is 0 here, while EQUALS is 2 there, so
	/// the two cannot be cast into each other.
	/// </summary>
	public enum CompareMethod
	{
		EqualTo,
		GreaterThan,
		LessThan,
		GreaterOrEqualTo,
		LessOrEqualTo
	}

	public enum MouseClickEvent
	{
		MouseDown = 0,
		MouseUp = 1
	}

	public enum MouseInteractionTypes
	{
		MouseEnter = 0,
		MouseExit = 1,
		MouseOver = 2
	}

	/// <summary>
	/// Set takes position 0, which shifts the rest by one compared with ModifierType. Add is 1 here
	/// but add is 0 there, so casting between them through int changes the operation.
	/// </summary>
	public enum OperationMethod
	{
		Set,
		Add,
		Subtract,
		Multiply,
		Divide
	}

	public enum PlanarDirection
	{
		Horizontal = 0,
		Vertical = 1,
		Auto = 2
	}

	public enum PlayDirections
	{
		Forward = 0,
		Backward = 1,
		Toggle = 2
	}

	public enum PressTypes
	{
		Down = 0,
		Up = 1,
		Pressed = 2
	}
}
