/*
 * Gives each special map mode an integer id and builds one instance of every mode in an array
 * indexed by that id. Each constant from MODE_HIGHWAY (0) to MODE_CHARLIE_CREEP (90) is the
 * position of its mode object in the array. A mode is found by reading mode[id]. The pairing rests
 * only on order, so the constants and the array entries must stay in the same sequence.
 */
using CharlieWin.map.specialModes;
using CharlieWin.map.specialModes.mode;

namespace CharlieWin.map.specialModes {
/// <summary>
/// Each catalog instance builds its own set of 91 mode objects, so two catalogs never share mode
/// state.
/// </summary>
public class SpecialModeCatalog {
	/// <summary>
	/// MODE_NONE has no slot in the array, so callers must test for it before indexing; mode[-1]
	/// throws IndexOutOfRangeException.
	/// </summary>
	public const int MODE_NONE = -1;
	/// <summary>
	/// The ids run from 0 without gaps, so each constant equals the array index of its entry.
	/// Inserting a mode means shifting every later constant by one. Since these are const, code
	/// that uses them takes the values in at compile time and must be rebuilt after renumbering.
	/// </summary>
	public const int MODE_HIGHWAY = 0;
	public const int MODE_KIDNAP = 1;
	public const int MODE_HELLIN = 2;
	public const int MODE_ASCEND = 3;
	public const int MODE_DEFIBBED = 4;
	public const int MODE_OVERLORD = 5;
	public const int MODE_BROOMS = 6;
	public const int MODE_SHOPPINGCART = 7;
	public const int MODE_SKATE = 8;
	public const int MODE_TRUCKCRASH = 9;
	public const int MODE_BOSSTOAST = 10;
	public const int MODE_FUNLEASHED = 11;
	/// <summary>
	/// Id 12 selects the CastleCrash entry, whose class name differs from this constant's name;
	/// only the position links them.
	/// </summary>
	public const int MODE_CRASH = 12;
	public const int MODE_BIRDEMIC = 13;
	/// <summary>
	/// Id 14 selects the ActorActivator entry.
	/// </summary>
	public const int MODE_ACTIVATOR = 14;
	public const int MODE_MOAT = 15;
	public const int MODE_SURF = 16;
	public const int MODE_SHIP = 17;
	public const int MODE_SHIP_GO = 18;
	public const int MODE_MORTIMODE = 19;
	public const int MODE_CABINMODE = 20;
	public const int MODE_MASHUPMODE = 21;
	public const int MODE_DEMO_END = 22;
	public const int MODE_TRAPDOOR = 23;
	public const int MODE_CARNADO = 24;
	public const int MODE_SHARKSHOOTER = 25;
	public const int MODE_TRACK_HUM = 26;
	public const int MODE_SAWED = 27;
	public const int MODE_SINGER_SLAM = 28;
	public const int MODE_BRIDGE_FALL = 29;
	public const int MODE_TRACK_GUEST = 30;
	public const int MODE_GROCERY_FRONT_MODE = 31;
	public const int MODE_MOTHER_CHOMP = 32;
	public const int MODE_BOAT_START = 33;
	public const int MODE_BOAT_RIDE = 34;
	public const int MODE_BOAT_IN = 35;
	public const int MODE_GROCERY_LIGHTS = 36;
	public const int MODE_CART_KILLERS = 37;
	public const int MODE_CAR_KILLERS = 38;
	public const int MODE_RUNNING_MEN = 39;
	public const int MODE_CHURCH_KILLER = 40;
	public const int MODE_WITCH_CIRCLE = 41;
	public const int MODE_GHOST_KILL = 42;
	public const int MODE_BURGER_MAKE = 43;
	public const int MODE_BURGER_DIE = 44;
	public const int MODE_RING_MODE = 45;
	public const int MODE_CIRCE = 46;
	public const int MODE_CLUB = 47;
	public const int MODE_RUNNING_RIOT = 48;
	public const int MODE_WOODSTOCK = 49;
	public const int MODE_TRIPSTART = 50;
	public const int MODE_SHAMEREVEAL = 51;
	public const int MODE_LIVEDEVILENTRANCE = 52;
	public const int MODE_TRIAL_END = 53;
	public const int MODE_HOCKEY_THUG = 54;
	public const int MODE_HELLO_DOLLS = 55;
	public const int MODE_MID_DOLLS = 56;
	public const int MODE_GROCERY_GHOST = 57;
	public const int MODE_GROCERY_SACRIFICE = 58;
	public const int MODE_TEPES_CIRCE_HURT_SADS = 59;
	public const int MODE_MALLENTRANCE = 60;
	public const int MODE_OTHELLO = 61;
	public const int MODE_EVIL_MODE = 62;
	public const int MODE_HOTEL_SMASH = 63;
	public const int MODE_SIGNATURES = 64;
	public const int MODE_AGUA = 65;
	public const int MODE_WRETCH = 66;
	public const int MODE_MOAT_CRASH = 67;
	public const int MODE_SWAT_DROP = 68;
	public const int MODE_TRACK_FIRE = 69;
	public const int MODE_ONE_MODE = 70;
	public const int MODE_FLESH_DANGER = 71;
	public const int MODE_BATTLE_SHOWDOWN = 72;
	public const int MODE_SMOCKULA_DIE = 73;
	public const int MODE_INTERNET_IN = 74;
	public const int MODE_EPIC_HELL_IN = 75;
	public const int MODE_BAD_CREDITS_START = 76;
	public const int MODE_INTERNET = 77;
	public const int MODE_GOOD_CREDITS_START = 78;
	public const int MODE_CHAIN_SONG = 79;
	public const int MODE_SCENIVERSE = 80;
	public const int MODE_PLANE_CRASH = 81;
	public const int MODE_BATTLE_WALK = 82;
	public const int MODE_HOME_HALL = 83;
	public const int MODE_HOME = 84;
	/// <summary>
	/// Id 85 selects the AquaPoisonSpores entry, whose spelling differs from this constant's.
	/// </summary>
	public const int MODE_AGUA_POISON_SPORES = 85;
	public const int MODE_SHOCKER = 86;
	public const int MODE_BOAT_BEAT = 87;
	public const int MODE_GORE_SADS = 88;
	public const int MODE_ALTAR_CULT = 89;
	/// <summary>
	/// The highest id, 90, is mode.Length - 1, so the array holds 91 entries. A new mode takes id
	/// 91 and goes at the end of the array.
	/// </summary>
	public const int MODE_CHARLIE_CREEP = 90;

	/// <summary>
	/// Every mode is created eagerly when the catalog is constructed. Entry k must be the mode
	/// whose constant equals k. For example, the eighth entry, ShoppingCarts, sits at index 7 to
	/// match MODE_SHOPPINGCART. If one entry is dropped or reordered, every later id resolves to
	/// the wrong mode. If an entry is dropped, the last id also goes past the end of the array.
	/// </summary>
	public SpecialMode[] mode = new SpecialMode[] {
		new Highway(),
		new Kidnap(),
		new HellIn(),
		new Ascend(),
		new Defibbed(),
		new Overlord(),
		new Brooms(),
		new ShoppingCarts(),
		new Skate(),
		new TruckCrash(),
		new BossToast(),
		new Funleashed(),
		new CastleCrash(),
		new Birdemic(),
		new ActorActivator(),
		new Moat(),
		new Surf(),
		new Ship(),
		new ShipGo(),
		new Mortimode(),
		new CabinMode(),
		new MashupMode(),
		new DemoEnd(),
		new TrapDoor(),
		new Carnado(),
		new SharkShooter(),
		new TrackHum(),
		new Sawed(),
		new SingerSlam(),
		new BridgeFall(),
		new TrackGuest(),
		new GroceryFrontMode(),
		new MotherChomp(),
		new BoatStart(),
		new BoatRide(),
		new BoatIn(),
		new GroceryLights(),
		new CartKillers(),
		new CarKillers(),
		new RunningMen(),
		new ChurchKiller(),
		new WitchCircle(),
		new GhostKill(),
		new BurgerMake(),
		new BurgerDie(),
		new RingMode(),
		new CirceMode(),
		new Club(),
		new RunningRiot(),
		new WoodStock(),
		new TripStart(),
		new ShameReveal(),
		new LiveDevilEntrance(),
		new TrialEnd(),
		new HockeyThug(),
		new HelloDolls(),
		new MidDolls(),
		new GroceryGhostMode(),
		new GrocerySacrifice(),
		new TepesCirceHurtSads(),
		new MallEntrance(),
		new Othello(),
		new EvilMode(),
		new HotelSmash(),
		new Signatures(),
		new Agua(),
		new WretchMode(),
		new MoatCrash(),
		new SWATDrop(),
		new TrackFire(),
		new OneMode(),
		new FleshDanger(),
		new BattleShowdown(),
		new SmockulaDie(),
		new InternetIn(),
		new EpicHellIn(),
		new BadCreditsStart(),
		new Internet(),
		new GoodCreditsStart(),
		new ChainSong(),
		new Sceniverse(),
		new PlaneCrash(),
		new BattleWalk(),
		new HomeHall(),
		new Home(),
		new AquaPoisonSpores(),
		new Shocker(),
		new BoatBeat(),
		new GoreSads(),
		new AltarCult(),
		new CharlieCreep()				
	};
}
}
