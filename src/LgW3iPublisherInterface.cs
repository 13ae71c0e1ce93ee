/*
 * Connects the game to an offer-wall publisher service and defines typed readers for the game's
 * JSON configuration data. LgW3iPublisherManager is built once and stores itself in a static
 * field. It then creates a platform FSM and starts it, and callers reach the FSM's current state,
 * which acts as the API object, through the static GetApi. ProcessBalances turns raw balance
 * records into a parameter array, the kind FireCurrentBalance hands to each listener. The state
 * base class gives every API call a fallback that asserts, so a concrete state overrides only the
 * calls it can serve. The other classes wrap HashNode and turn fixed key strings into typed
 * getters.
 */
using System;
using System.Collections;

using EvbeNia;
using SmartLib;
using EvbeNia.FsmManagement;

//====================================================================//
//Initialization parameters for the W3i Manager
public class LgW3iPublisherManagerParams
{
	public LgW3iPublisherManagerParams()
	{
	
	}

	public int 		AppId;
	/// <summary>
	/// String settings start as empty strings rather than null, so a params object that is created
	/// without filling them still yields non-null values.
	/// </summary>
	public string	AppName 		= string.Empty;
	public string	PublisherId 	= string.Empty;
	public string	AppPackageName 	= string.Empty;
	public bool		EnableLogging;
}

//====================================================================//
//LgW3iApiHandlerFsm -> Base class of the platform specific FSM
//ILgW3IPublisherApi -> Published API for system to query / or invoke convenience methods on
//LgW3iPublisherApiHandlerState base class for the FSM State
//====================================================================//
public abstract class LgW3iApiHandlerFsm : LgPersistentFsm 
{	//FSM Class
	/// <summary>
	/// Passes one fixed name to the persistent FSM base, so every platform subclass gets the same
	/// name because it is not a parameter here.
	/// </summary>
	public LgW3iApiHandlerFsm():base("LgW3iApiHandlerFsm")
    {
    }

    /// <summary>
    /// This fallback raises a debug assertion and then returns null. A concrete FSM must override
    /// it for LgW3iPublisherManager.GetApi to return a usable API.
    /// </summary>
    public virtual ILgW3iPublisherApi GetApi()
    {
        LgBaseClass.DebugAssert(false, "This must be implemented by the base class");
        return null;
    }

    /// <summary>
    /// Builds a parameter array keyed by each record's displayName, with its amount stored as an
    /// int. An empty list gives an empty array. Only displayName and amount are stored; id and
    /// externalCurrencyId are only logged.
    /// </summary>
    public static LgParamsArray ProcessBalances(ArrayList balances)
    {
        LgParamsArray currentBalances = new LgParamsArray();
        LgBaseClass.DebugLog("ProcessBalances");
        // The foreach casts each element to Hashtable, so any other element type throws
        // InvalidCastException and stops the whole conversion.
        foreach (Hashtable balance in balances)
        {
            LgBaseClass.DebugLog(string.Empty + balance["id"] + " "
                                 + balance["externalCurrencyId"] + " " + balance["amount"] + " " + balance["displayName"]);

            // The amount goes through ToString and then Convert.ToInt32, so it must print as a
            // whole number. With displayName "Gems", an amount of 25 or "25" stores Gems = 25,
            // while "25.5" throws FormatException and a value past the int range throws
            // OverflowException. A missing key yields null from the Hashtable, and ToString then
            // throws NullReferenceException.
            currentBalances.SetParamInt(balance["displayName"].ToString(), Convert.ToInt32(balance["amount"].ToString()));
        }
        return currentBalances;
    }
}



/// <summary>
/// Base for FSM states that also serve as the published API. The FSM returns its current state as
/// the API object, so which calls work depends on the state it is in, and each method here is the
/// fallback for states that do not handle that call.
/// </summary>
public abstract class LgW3iPublisherApiHandlerState : LgFsmState, ILgW3iPublisherApi
{
    public LgW3iPublisherApiHandlerState(LgFsm parent) : base(parent)
    {
    }

    /// <summary>
    /// The fallback asserts and then reports not busy.
    /// </summary>
    public virtual bool IsBusy()
    {
        LgBaseClass.DebugAssert(false, "Subclass must implement this.");
        return false;
    }

    /// <summary>
    /// The fallback asserts and then reports available, so a state that does not override this
    /// still claims availability once past the assertion.
    /// </summary>
    public virtual bool IsAvailable()
    {
        LgBaseClass.DebugAssert(false, "Subclass must implement this.");
        return true;
    }

    /// <summary>
    /// A state that has not overridden Init treats any call to it as a repeated initialization.
    /// </summary>
    public virtual void Init(LgW3iPublisherManagerParams initParams)
    {
        LgBaseClass.DebugAssert(false, "Already initialized!");
    }

    /// <summary>
    /// Unlike the other calls, a balance query made in a state that does not handle it is silently
    /// ignored rather than asserted.
    /// </summary>
    public virtual void BalanceQuery()
    {
    }

    /// <summary>
    /// ShowFeaturedOffer and SolicitAppUpdate use the same fallback, so states that cannot serve
    /// these calls simply leave them unoverridden.
    /// </summary>
    public virtual void ShowOfferWall()
    {
        LgBaseClass.DebugAssert(false, "The API was not in the required state to handle this call.");
    }

    public virtual void ShowFeaturedOffer()
    {
        LgBaseClass.DebugAssert(false, "The API was not in the required state to handle this call.");
    }

    public virtual void SolicitAppUpdate()
    {
        LgBaseClass.DebugAssert(false, "The API was not in the required state to handle this call.");
    }
}

/// <summary>
/// Singleton that owns the platform FSM and sends balance events to the listeners held by the
/// LgManager base.
/// </summary>
public class LgW3iPublisherManager : LgManager 
{
	/// <summary>
	/// Reads the singleton through onlyInstance, so this asserts if the manager has not been
	/// constructed. It returns whatever API object the FSM's current state provides.
	/// </summary>
	public static ILgW3iPublisherApi	GetApi()										
    { 
        return onlyInstance.systemSpecificFsm.GetApi(); 
    }

    /// <summary>
    /// Set only in the constructor, to the Android FSM; this class assigns it nowhere else.
    /// </summary>
    private LgW3iApiHandlerFsm 			systemSpecificFsm;
	private static LgW3iPublisherManager _onlyInstance;
	/// <summary>
	/// Construction order is: register the singleton, build the FSM, then start it, so the FSM is
	/// already running when the constructor returns. Constructing a second manager trips the
	/// assertion.
	/// </summary>
	public LgW3iPublisherManager():base("LgW3iPublisher")	//Manager class that interface's with specific Android/ios FSM
	{
		LgBaseClass.DebugAssert(_onlyInstance == null, "Dont multiply create this class");
		// Stored before the FSM is created, so code run by the FSM during Start can already reach
		// the manager through onlyInstance.
		_onlyInstance = this;						//Setup Static Class Reference for future referencing

		 // No platform check is made here; the Android FSM is the one created.
		 systemSpecificFsm = new LgW3iPublisherAndroidFsm();

		LgBaseClass.DebugAssert(systemSpecificFsm != null, "Couldn't implement an api handling FSM for this platform!");
	 	
		systemSpecificFsm.Start();
	}

	/// <summary>
	/// The getter asserts on a null instance and never creates one, so the manager must be
	/// constructed before any static access.
	/// </summary>
	public static LgW3iPublisherManager onlyInstance
	{
		private set
		{
			_onlyInstance = value;
		}
		get
		{		
			LgBaseClass.DebugAssert(_onlyInstance != null, "Referenced LgW3iPublisher before initializing it!");
			return _onlyInstance;
		}
	}

	/// <summary>
	/// Delivers one balance parameter array to each listener by calling its CurrentBalance; with no
	/// listeners, nothing happens.
	/// </summary>
	public void FireCurrentBalance(LgParamsArray balancesParams)
 	{
   LgBaseClass.DebugLog("FireCurrentBalance");

		object[] listeners = eventListeners.GetElementArray();
		// The foreach casts each element to ILgW3iPublisherListener. A registered listener of
		// another type throws InvalidCastException, and the listeners after it are not called.
		foreach (ILgW3iPublisherListener eventListener in listeners)
		{
			eventListener.CurrentBalance(balancesParams) ;
		}
	}
}
namespace SwDifficultySettingsHash
{
    /// <summary>
    /// Typed view of the difficulty settings. Each property reads the child node with the same key
    /// name as a set of per-difficulty values.
    /// </summary>
    public class DifficultyHash : EvbeNia.LGJSONNODES.HashNode
    {
        public DifficultySetHash speedVarianceIncreaseFactor
        {
            get { return GetChild<DifficultySetHash>("speedVarianceIncreaseFactor"); }
        }

        public DifficultySetHash speedIncreaseFactor
        {
            get { return GetChild<DifficultySetHash>("speedIncreaseFactor"); }
        }

        public DifficultySetHash levelDifficultyMultiplyer
        {
            get { return GetChild<DifficultySetHash>("levelDifficultyMultiplyer"); }
        }

        public DifficultySetHash healthIncreaseFactor
        {
            get { return GetChild<DifficultySetHash>("healthIncreaseFactor"); }
        }

        public DifficultySetHash damageIncreaseFactor
        {
            get { return GetChild<DifficultySetHash>("damageIncreaseFactor"); }
        }

        public DifficultySetHash numberOfUnitsIncreaseFactor
        {
            get { return GetChild<DifficultySetHash>("numberOfUnitsIncreaseFactor"); }
        }
    }

    /// <summary>
    /// Holds one float per difficulty level, keyed by the difficulty's name.
    /// </summary>
    public class DifficultySetHash : EvbeNia.LGJSONNODES.HashNode
    {
        /// <summary>
        /// Shared by every instance and built once by the static constructor; it maps each
        /// difficulty to the JSON key that holds its value.
        /// </summary>
        public static System.Collections.Generic.Dictionary<SwGlobals.LevelDifficulty,string> diffDict;
        static DifficultySetHash()
        {
            diffDict = new System.Collections.Generic.Dictionary<SwGlobals.LevelDifficulty,string> ();
            diffDict.Add (SwGlobals.LevelDifficulty.Easy, "Easy");
            diffDict.Add (SwGlobals.LevelDifficulty.Medium, "Medium");
            diffDict.Add (SwGlobals.LevelDifficulty.Hard, "Hard");
            diffDict.Add (SwGlobals.LevelDifficulty.Nightmare, "Nightmare");
        }

        /// <summary>
        /// Looks up the key name for the difficulty and reads that float. For example,
        /// speedIncreaseFactor.GetValueForDifficulty(Hard) reads the value under "Hard" inside
        /// speedIncreaseFactor. A difficulty outside the four mapped ones throws
        /// KeyNotFoundException from the dictionary.
        /// </summary>
        public float GetValueForDifficulty(SwGlobals.LevelDifficulty difficulty)
        {
            return GetValue<float>(diffDict[difficulty]);
        }
    }
}
namespace SwNewLevelHash
{
    /// <summary>
    /// Root view of one level's JSON: enemy definitions, formations, waves and spawn timing, each
    /// reached as a child node.
    /// </summary>
    public class LevelHash : EvbeNia.LGJSONNODES.HashNode
    {
        /// <summary>
        /// Reads the JSON key "enemyUnits", not "enemyUnitsArray", as an array of enemy unit nodes.
        /// </summary>
        public EvbeNia.LGJSONNODES.NodeArrayNode<EnemyUnitsHash> enemyUnitsArray
        {
            get { return GetChild<EvbeNia.LGJSONNODES.NodeArrayNode<EnemyUnitsHash>>("enemyUnits"); }
        }

        public FormationsHash formations
        {
            get { return GetChild<FormationsHash>("formations"); }
        }

        public WavesHash waves
        {
            get { return GetChild<WavesHash>("waves"); }
        }

        public SpawningTimersHash spawningTimers
        {
            get { return GetChild<SpawningTimersHash>("spawningTimers"); }
        }
    }

    /// <summary>
    /// One enemy entry in a level. Each value is read with the type given in its getter, so
    /// glowPercentageForUnit and glowTypeVar come back as strings while glowType and numberToSpawn
    /// come back as ints.
    /// </summary>
    public class EnemyUnitsHash : EvbeNia.LGJSONNODES.HashNode
    {
        public string unitName
        {
            get { return GetValue<string>("unitName"); }
        }

        public string glowPercentageForUnit
        {
            get { return GetValue<string>("glowPercentageForUnit"); }
        }

        public int numberToSpawnVar
        {
            get { return GetValue<int>("numberToSpawnVar"); }
        }

        public UnitsForDifficultyHash unitsForDifficulty
        {
            get { return GetChild<UnitsForDifficultyHash>("unitsForDifficulty"); }
        }

        public string otherUnitNameToSpawn
        {
            get { return GetValue<string>("otherUnitNameToSpawn"); }
        }

        /// <summary>
        /// Child node holding this unit's casting settings.
        /// </summary>
        public CasterDefinesKeyHash casterDefinesKey
        {
            get { return GetChild<CasterDefinesKeyHash>("casterDefinesKey"); }
        }

        public int numberToSpawn
        {
            get { return GetValue<int>("numberToSpawn"); }
        }

        public int glowType
        {
            get { return GetValue<int>("glowType"); }
        }

        public int unitValue
        {
            get { return GetValue<int>("unitValue"); }
        }

        public string glowTypeVar
        {
            get { return GetValue<string>("glowTypeVar"); }
        }
    }

    public class CasterDefinesKeyHash : EvbeNia.LGJSONNODES.HashNode
    {
        public string castSpawnUnitName
        {
            get { return GetValue<string>("castSpawnUnitName"); }
        }

        public int castingSpell
        {
            get { return GetValue<int>("castingSpell"); }
        }

        public int castSpawnUnitNumberVar
        {
            get { return GetValue<int>("castSpawnUnitNumberVar"); }
        }

        public float castTimeInterval
        {
            get { return GetValue<float>("castTimeInterval"); }
        }

        public int castSpawnUnitNumber
        {
            get { return GetValue<int>("castSpawnUnitNumber"); }
        }
    }

    public class UnitsForDifficultyHash : EvbeNia.LGJSONNODES.HashNode
    {
        public int unitsForHardcoreVar
        {
            get { return GetValue<int>("unitsForHardcoreVar"); }
        }

        public int unitsForStrongVar
        {
            get { return GetValue<int>("unitsForStrongVar"); }
        }

        public int unitsForWimpyVar
        {
            get { return GetValue<int>("unitsForWimpyVar"); }
        }

        public int unitsForHardcore
        {
            get { return GetValue<int>("unitsForHardcore"); }
        }

        public int unitsForWimpy
        {
            get { return GetValue<int>("unitsForWimpy"); }
        }

        public int unitsForStrong
        {
            get { return GetValue<int>("unitsForStrong"); }
        }
    }

    /// <summary>
    /// Waves are stored as separately keyed children rather than as an array, with their count kept
    /// in numberOfWaves.
    /// </summary>
    public class WavesHash : EvbeNia.LGJSONNODES.HashNode
    {
        public int numberOfWaves
        {
            get
            {
                return GetValue<int>("numberOfWaves");
            }
        }
        /// <summary>
        /// Builds the key by appending the number with no padding, so GetWave(3) reads the child
        /// "wave3".
        /// </summary>
        public WaveHash GetWave(int wave)
        {
            return GetChild<WaveHash>("wave" + wave);
        }
    }

    /// <summary>
    /// One wave: its timing, its sizes, and a numbered list of unit types and quantities stored as
    /// flat keys.
    /// </summary>
    public class WaveHash : EvbeNia.LGJSONNODES.HashNode
    {
        public float timeBetweenSubWave
        {
            get { return GetValue<float>("timeBetweenSubWave"); }
        }

        public int numberTypesOfUnits
        {
            get { return GetValue<int>("numberTypesOfUnits"); }
        }

        public int totalNumberUnitsInWave
        {
            get { return GetValue<int>("totalNumberUnitsInWave"); }
        }

        public float wavePadding
        {
            get { return GetValue<float>("wavePadding"); }
        }

        public int unitPerSubwave
        {
            get { return GetValue<int>("unitPerSubwave"); }
        }

        /// <summary>
        /// Reads "quantityUnit" plus the index, so index 2 reads "quantityUnit2". GetUnitType with
        /// the same index reads the matching "typeUnit2", and together the two calls describe one
        /// unit type in the wave.
        /// </summary>
        public int GetUnitQuantity(int index)
        {
            return GetValue<int>("quantityUnit" + index);
        }
        public string GetUnitType(int index)
        {
            return GetValue<string>("typeUnit" + index);
        }
    }

    public class FormationsHash : EvbeNia.LGJSONNODES.HashNode
    {
        public UnitGroupingHash unitGrouping
        {
            get { return GetChild<UnitGroupingHash>("unitGrouping"); }
        }

        public string formationSetupVar
        {
            get { return GetValue<string>("formationSetupVar"); }
        }

        public int numberOfFormations
        {
            get { return GetValue<int>("numberOfFormations"); }
        }

        public string formationSetup
        {
            get { return GetValue<string>("formationSetup"); }
        }
    }

    /// <summary>
    /// Holds two lists of unit names, each read as a string array.
    /// </summary>
    public class UnitGroupingHash : EvbeNia.LGJSONNODES.HashNode
    {
        public EvbeNia.LGJSONNODES.SimpleArrayNode<string> shieldUnits
        {
            get { return GetChild<EvbeNia.LGJSONNODES.SimpleArrayNode<string>>("shieldUnits"); }
        }

        public EvbeNia.LGJSONNODES.SimpleArrayNode<string> protectedUnits
        {
            get { return GetChild<EvbeNia.LGJSONNODES.SimpleArrayNode<string>>("protectedUnits"); }
        }
    }

    /// <summary>
    /// Spawn timing and unit limits for a level, each read from the key matching its property name.
    /// </summary>
    public class SpawningTimersHash : EvbeNia.LGJSONNODES.HashNode
    {
        public int formationSpawningRate
        {
            get { return GetValue<int>("formationSpawningRate"); }
        }

        public int unitsPerWaveVar
        {
            get { return GetValue<int>("unitsPerWaveVar"); }
        }

        public int unitsPerWave
        {
            get { return GetValue<int>("unitsPerWave"); }
        }

        public int maxWaitTimeBeforeSpawning
        {
            get { return GetValue<int>("maxWaitTimeBeforeSpawning"); }
        }

        public float spawningTimePerUnit
        {
            get { return GetValue<float>("spawningTimePerUnit"); }
        }

        public int maxUnitsOnScreen
        {
            get { return GetValue<int>("maxUnitsOnScreen"); }
        }

        public int unitsToKill
        {
            get { return GetValue<int>("unitsToKill"); }
        }

        /// <summary>
        /// The key is spelled "timeBetwenWaves", as in the data. The property name matches it, so
        /// changing the spelling in one place only breaks the read.
        /// </summary>
        public int timeBetwenWaves
        {
            get { return GetValue<int>("timeBetwenWaves"); }
        }

        public string unitsToKillVar
        {
            get { return GetValue<string>("unitsToKillVar"); }
        }
    }
}
namespace SwLoadingMessageHash
{
    /// <summary>
    /// Loading screen content for levels.
    /// </summary>
    public class LoadingMessageHash : EvbeNia.LGJSONNODES.HashNode
    {
        public MessageHash CustomMessageForALevel
        {
            // These property names drop the "Maelnik" suffix that the JSON keys carry, so
            // searching the data by property name will not find them.
            get { return GetChild<MessageHash>("CustomMessageForALevelMaelnik"); }
        }

        public MessageHash CustomBackgroundImageForALevel
        {
            get { return GetChild<MessageHash>("CustomBackgroundImageForALevelMaelnik"); }
        }

        public EvbeNia.LGJSONNODES.SimpleArrayNode<string> RandomMessagesMaelnik
        {
            get { return GetChild<EvbeNia.LGJSONNODES.SimpleArrayNode<string>>("RandomMessagesMaelnik"); }
        }
    }

    public class MessageHash : EvbeNia.LGJSONNODES.HashNode
    {
        /// <summary>
        /// The caller's key is passed through unchanged as an object, so the caller decides which
        /// entry is read.
        /// </summary>
        public string GetMessage(object keyVal)
        {
            return GetValue<string>(keyVal);
        }
    }
}
namespace SwTutorialSystemHash
{
    public class TutorialSystemHash : EvbeNia.LGJSONNODES.HashNode
    {
        /// <summary>
        /// Returns the string array stored under the caller's key, one set of tutorial messages per
        /// key.
        /// </summary>
        public EvbeNia.LGJSONNODES.SimpleArrayNode<string> GetMessage(object keyVal)
        {
            return GetChild<EvbeNia.LGJSONNODES.SimpleArrayNode<string>>(keyVal);
        }
    }
}
namespace SwUnitsAttributesHash
{
    public class UnitsAttributesHash : EvbeNia.LGJSONNODES.HashNode
    {
        /// <summary>
        /// Each unit's attributes sit under a key the caller supplies, and each is read as a
        /// UnitHash.
        /// </summary>
        public UnitHash GetUnitHash(object keyVal)
        {
            return GetChild<UnitHash>(keyVal);
        }
    }

    /// <summary>
    /// Attribute set for a single unit. Each getter reads the key with exactly its property's
    /// spelling, so renaming a property changes the key it reads.
    /// </summary>
    public class UnitHash : EvbeNia.LGJSONNODES.HashNode
    {
        public int unitSpeedY
        {
            get { return (GetValue<int>("unitSpeedY")); }
        }

        public int unitSpeedX
        {
            get { return (GetValue<int>("unitSpeedX")); }
        }

        public int attackType
        {
            get { return (GetValue<int>("attackType")); }
        }

        public bool objectIsActive
        {
            get { return (GetValue<bool>("objectIsActive")); }
        }

        public int objectDensity
        {
            get { return (GetValue<int>("objectDensity")); }
        }

        public int unitType
        {
            get { return (GetValue<int>("unitType")); }
        }

        public bool isThrowable
        {
            get { return (GetValue<bool>("isThrowable")); }
        }

        public bool canBeKnockedBack
        {
            get { return (GetValue<bool>("canBeKnockedBack")); }
        }

        public int wallDamage
        {
            get { return (GetValue<int>("wallDamage")); }
        }

        public int objectType
        {
            get { return (GetValue<int>("objectType")); }
        }

        public bool canBeKilledByArcher
        {
            get { return (GetValue<bool>("canBeKilledByArcher")); }
        }

        public int slamsWimpy
        {
            get { return (GetValue<int>("slamsWimpy")); }
        }

        public int unitState
        {
            get { return (GetValue<int>("unitState")); }
        }

        public UnitResistancesHash resistances
        {
            get { return GetChild<UnitResistancesHash>("resistances"); }
        }

        public int unitDamageReduction
        {
            get { return (GetValue<int>("unitDamageReduction")); }
        }

        public float animationSpeed
        {
            get { return (GetValue<float>("animationSpeed")); }
        }

        public bool canAttackFromDistance
        {
            get { return (GetValue<bool>("canAttackFromDistance")); }
        }

        public bool canBeProtected
        {
            get { return (GetValue<bool>("canBeProtected")); }
        }

        public bool shouldTransformOnTouch
        {
            get { return (GetValue<bool>("shouldTransformOnTouch")); }
        }

        public int objectRestitution
        {
            get { return (GetValue<int>("objectRestitution")); }
        }

        public bool canColideWithControlledWinits
        {
            get { return (GetValue<bool>("canColideWithControlledWinits")); }
        }

        public int timeToTransformInPrisoner
        {
            get { return (GetValue<int>("timeToTransformInPrisoner")); }
        }

        public int objectFriction
        {
            get { return (GetValue<int>("objectFriction")); }
        }

        public int unitHealth
        {
            get { return (GetValue<int>("unitHealth")); }
        }

        public int numberOfThrows
        {
            get { return (GetValue<int>("numberOfThrows")); }
        }

        public bool objectIsBullet
        {
            get { return (GetValue<bool>("objectIsBullet")); }
        }

        public float distanceFromWhichToAttack
        {
            get { return (GetValue<float>("distanceFromWhichToAttack")); }
        }

        public int swingAttackDelay
        {
            get { return (GetValue<int>("swingAttackDelay")); }
        }

        public int slamsStrong
        {
            get { return (GetValue<int>("slamsStrong")); }
        }

        public bool canBeAttacked
        {
            get { return (GetValue<bool>("canBeAttacked")); }
        }

        public bool hasResistance
        {
            get { return (GetValue<bool>("hasResistance")); }
        }

        public bool canProtectOtherUnits
        {
            get { return (GetValue<bool>("canProtectOtherUnits")); }
        }

        public int slamsHardcore
        {
            get { return (GetValue<int>("slamsHardcore")); }
        }
    }

    /// <summary>
    /// A unit's resistance values, one per damage kind, each read as an int.
    /// </summary>
    public class UnitResistancesHash : EvbeNia.LGJSONNODES.HashNode
    {
        public int fire
        {
            get { return GetValue<int>("fire"); }
        }

        public int frosto
        {
            get { return GetValue<int>("frosto"); }
        }

        public int physical
        {
            get { return GetValue<int>("physical"); }
        }

        public int nature
        {
            get { return GetValue<int>("nature"); }
        }
    }
}
namespace SwUpgradesConfigHash
{
    /// <summary>
    /// Upgrade settings grouped per building, each read as a child node under the capitalized key
    /// shown.
    /// </summary>
    public class UpgradesConfigHash : EvbeNia.LGJSONNODES.HashNode
    {
        public GiantsCliffHash Giantscliff
        {
            get { return GetChild<GiantsCliffHash>("Giantscliff"); }
        }

        public WallHash Wall
        {
            get { return GetChild<WallHash>("Wall"); }
        }

        public SoulPitHash Soulpit
        {
            get { return GetChild<SoulPitHash>("Soulpit"); }
        }

        public NecroTowerHash Necrotower
        {
            get { return GetChild<NecroTowerHash>("Necrotower"); }
        }

        public LabHash Lab
        {
            get { return GetChild<LabHash>("Lab"); }
        }

        public BoneYardHash Boneyard
        {
            get { return GetChild<BoneYardHash>("Boneyard"); }
        }
    }
}
