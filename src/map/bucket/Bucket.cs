/*
 * Spawns enemy waves for a map section. A Bucket holds up to seven monster type names, a cap on
 * monsters on screen and a total to release. Its Update tops the screen up from that list until
 * the total is spent and the field is clear, then sets done. Each spawn goes through the static
 * MakeMonster overloads. They pick a point at a screen edge, search the map's collision grid for a
 * usable row and fill the first free character slot from index 4 upward. Special modes read from
 * Game1.map.specialModeMgr change where and how monsters appear at each step.
 */
using CharlieWin.character;
using CharlieWin.netplay;
using CharlieWin.draw;
using CharlieWin.sfx;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.bucket
{
	public class Bucket
	{
		public const string ZOMBIE = "zombie";
		public const string NINJA = "ninja";
		public const string FATTY = "fatty";
		public const string TEPES = "tepes";
		public const string HOCKEY = "hockey";
		public const string BAAL = "baal";
		public const string BABE = "babe";
		public const string CIRCE = "circe";
		public const string MORTIMER = "mortimer";
		public const string TROLLY = "trolly";
		public const string SASQUATCH = "sasquatch";
		public const string TRUCK = "truck";
		public const string TRUCKER = "trucker";
		public const string LARVEGG = "larvegg";
		public const string LARVA = "larva";
		public const string LANDSHARK = "landshark";
		public const string SEAMONSTER = "seamonster";
		public const string EGGSUIT = "eggsuit";

		public const int THROTTLE_ADD_MONSTERS = 0;
		public const int THROTTLE_RUN_OUT_OF_MONSTERS = 1;
		public const int THROTTLE_WAIT_WHILE_EMPTY = 2;

		/// <summary>
		/// Cap on active non-doll monsters that Update compares against.
		/// </summary>
		private int maxInScreen;
		/// <summary>
		/// Spawns left to release.
		/// </summary>
		private int totalInBucket;
		private string[] type;
		private int totalTypes;
		public bool done;
		/// <summary>
		/// Seconds until the next spawn check; after each check it is reset to a random 0.1 to 0.2
		/// s.
		/// </summary>
		private float refreshFrame;
		public bool dropIn;
		/// <summary>
		/// Update sets this once any existing character is a throttle inducer; no shown code clears
		/// it.
		/// </summary>
		public bool throttle;
		/// <summary>
		/// Countdown in seconds for the THROTTLE_WAIT_WHILE_EMPTY pause.
		/// </summary>
		private float throttleFrame;
		private int throttleMode;
		public bool soft;
		public string softClearGoto;
		/// <summary>
		/// Allows at most one potato spawn for the life of this bucket.
		/// </summary>
		private bool hasPotato;

		/// <summary>
		/// Clamps the on-screen cap to two more than the hero count and scales the total by
		/// softHeroCount / 1.75, truncating. With softHeroCount 3.5 a total of 20 becomes 40; with
		/// 1 it becomes 11. A potato may be granted when the coin toss and CanPotato both pass, but
		/// any existing boss or miniboss in slots 4 and up cancels it.
		/// </summary>
		public Bucket(int max, int total, bool soft)
		{
			dropIn = false;
			throttle = false;
			if (max > 2 + Game1.player.heroCount)
			{
				max = 2 + Game1.player.heroCount;
			}
			total = (int)(total * (Game1.player.softHeroCount / 1.75f));
			this.soft = soft;
			totalTypes = 0;
			type = new string[8];
			maxInScreen = max;
			totalInBucket = total;
			softClearGoto = null;
			if (!Rand.CoinToss(0.1f) || !Game1.map.specialModeMgr.CanPotato())
			{
				return;
			}
			hasPotato = true;
			for (int i = 4; i < Game1.character.Length; i++)
			{
				if (Game1.character[i].exists && (Game1.character[i].boss || Game1.character[i].miniboss))
				{
					hasPotato = false;
				}
			}
		}

		/// <summary>
		/// Only seven of the eight slots are ever filled; names added after that are dropped
		/// without notice.
		/// </summary>
		public void Add(string type)
		{
			if (totalTypes < this.type.Length - 1)
			{
				this.type[totalTypes] = type;
				totalTypes++;
			}
		}

		public void Update()
		{
			int limitedCount = 0;
			// Spawning pauses entirely during a kidnapping or while the bucket is blocked. A
			// bucket with no types never spawns and never sets done.
			if (!(!Game1.map.specialModeMgr.IsKidnapping() && !Game1.map.specialModeMgr.GetBucketBlocked()) || totalTypes <= 0)
			{
				return;
			}
			if (refreshFrame > 0f)
			{
				refreshFrame -= Game1.frameTime;
			}
			int activeCount;
			bool hasOrdinary;
			bool canAdd;
			if (throttle)
			{
				switch (throttleMode)
				{
				// The wait countdown runs every frame here, ahead of the refresh gate, so the 10
				// to 15 s pause counts every frame and not only spawn checks.
				case THROTTLE_WAIT_WHILE_EMPTY:
					throttleFrame -= Game1.frameTime;
					if (throttleFrame < 0f)
					{
						throttleMode = THROTTLE_ADD_MONSTERS;
					}
					break;
				}
			}
			if (!(refreshFrame <= 0f))
			{
				return;
			}
			refreshFrame = Rand.GetRandomFloat(0.1f, 0.2f);
			activeCount = 0;
			int dollCount = 0;
			hasOrdinary = false;
			for (int i = 4; i < Game1.character.Length; i++)
			{
				if (!Game1.character[i].exists)
				{
					continue;
				}
				// A character counts as active only if alive (hp >= 0), not creature 13 or 14, and
				// hostile or charmed. Dolls are tallied too, so they can be subtracted from the
				// on-screen cap.
				if (Game1.character[i].hp >= 0f && Game1.character[i].creature != 13 && Game1.character[i].creature != 14 && (Game1.character[i].team != Character.Team.GoodGuys || Game1.character[i].charmed))
				{
					if (Game1.character[i].doll)
					{
						dollCount++;
					}
					activeCount++;
					if (Game1.monsterMgr.GetMonsterDef(Game1.character[i].monsterDef).flags == 4)
					{
						limitedCount++;
					}
					if (!Game1.character[i].throttleInducer)
					{
						hasOrdinary = true;
					}
				}
				// This is checked for every existing character, whether it counts as active or
				// not.
				if (Game1.character[i].throttleInducer)
				{
					throttle = true;
				}
			}
			// Once the total is spent, the bucket finishes only after no active monster remains. A
			// recent hit then gets a slow-motion burst unless the special mode blocks it.
			if (!(totalInBucket > 0))
			{
				if (activeCount > 0)
				{
					return;
				}
				done = true;
				if (!Game1.map.specialModeMgr.GetBlockBucketEndBurst() && Game1.map.recentHitFrame > 0f)
				{
					Game1.slowTime = 1f;
					Sound.PlaySnd(Sound.Category.FX, "bighit");
					FXDraw.SetBurst(new Vector2(0.5f, 0.5f), 0.1f);
				}
				return;
			}
			canAdd = true;
			if (throttle)
			{
				// Throttle cycle: fill until the cap is hit, then stop adding until only inducers
				// remain, then wait 10 to 15 s before filling again.
				switch (throttleMode)
				{
				case THROTTLE_ADD_MONSTERS:
					if (activeCount - dollCount >= maxInScreen)
					{
						throttleMode = THROTTLE_RUN_OUT_OF_MONSTERS;
						canAdd = false;
					}
					break;
				case THROTTLE_RUN_OUT_OF_MONSTERS:
					canAdd = false;
					if (!hasOrdinary)
					{
						throttleMode = THROTTLE_WAIT_WHILE_EMPTY;
						throttleFrame = Rand.GetRandomFloat(10f, 15f);
					}
					break;
				case THROTTLE_WAIT_WHILE_EMPTY:
					canAdd = false;
					break;
				}
			}
			if (activeCount - dollCount >= maxInScreen || !canAdd)
			{
				return;
			}
			// Picks one of the stored types at random.
			int typeIdx = Rand.GetRandomInt(0, totalTypes);
			// Monsters whose def has flags 4 are limited. Once more than limit of them are active
			// (1 normally, 0 in brooms mode), the pick moves to the next type, wrapping: with
			// three types a pick of 2 becomes 0. The replacement type is not checked again.
			if (Game1.monsterMgr.GetMonsterDef(type[typeIdx]).flags == 4)
			{
				int limit = ((!Game1.map.specialModeMgr.IsBrooms()) ? 1 : 0);
				if (limitedCount > limit)
				{
					typeIdx = (typeIdx + 1) % totalTypes;
				}
			}
			int idx = -1;
			// Each spawn attempt has a coin-toss chance to use the one granted potato instead of
			// the picked type.
			if (hasPotato && Rand.CoinToss(0.25f))
			{
				idx = MakeMonster("potato", dropIn);
				hasPotato = false;
			}
			else
			{
				idx = MakeMonster(type[typeIdx], dropIn);
			}
			// Soft buckets try to keep new monsters out of view.
			if (soft && idx > -1)
			{
				Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(Game1.character[idx].loc);
				if (screenLoc.X < 0f || screenLoc.X > MapEdit.ScrollManager.screenSize.X)
				{
					Vector3 loc = Game1.character[idx].loc;
					// The map is xSize * 1280 wide, which matches the 10 columns of 128 used by
					// the grid search below.
					loc.X = Rand.GetRandomFloat(0f, (float)Game1.Map().xSize * 1280f);
					screenLoc = MapEdit.ScrollManager.GetScreenLoc(loc);
					// The monster is moved only when the new point is also off screen, and only
					// onto open ground. A point that lands on screen leaves the monster where it
					// spawned.
					if (screenLoc.X < 0f || screenLoc.X > MapEdit.ScrollManager.screenSize.X)
					{
						float ground = Game1.Map().GetGround(loc);
						if (ground >= 0f && !Game1.Map().TestCol(new Vector3(loc.X, loc.Y, ground + 5f)))
						{
							Game1.character[idx].loc = new Vector3(loc.X, loc.Y, ground);
							Game1.character[idx].aggrod = false;
							if (Game1.character[idx].creature == 15)
							{
								Game1.character[idx].aggrod = true;
							}
						}
					}
					// Moved or not, a monster standing in collision or over no ground is removed.
					if (Game1.Map().TestCol(Game1.character[idx].loc))
					{
						Game1.character[idx].exists = false;
					}
					else if (Game1.Map().GetGround(Game1.character[idx].loc) < 0f)
					{
						Game1.character[idx].exists = false;
					}
				}
			}
			// Decremented for every attempt, even when MakeMonster returned -1 or the soft check
			// removed the monster.
			totalInBucket--;
		}

		public static int MakeMonster(string type)
		{
			return MakeMonster(type, false, false);
		}

		public static int MakeMonster(string type, bool dropIn)
		{
			return MakeMonster(type, false, dropIn);
		}

		/// <summary>
		/// Chooses a spawn point and hands it to the positional overload with a null flag. The
		/// point starts just past a screen edge, may be moved by special modes, and is then
		/// corrected by scanning the collision grid.
		/// </summary>
		public static int MakeMonster(string type, bool forceRight, bool dropIn)
		{
			// Screen x -50 and width + 50, converted to world space, put the spawn just outside
			// the visible area.
			Vector2 leftEdge = MapEdit.ScrollManager.GetRealLoc(new Vector2(-50f, 0f));
			Vector2 rightEdge = MapEdit.ScrollManager.GetRealLoc(new Vector2(MapEdit.ScrollManager.screenSize.X + 50f, 0f));
			Vector3 spawnLoc = default(Vector3);
			// The left edge is used only on a coin toss, when leftEdge.X > 50 and when not forced
			// right; otherwise the right edge is used.
			spawnLoc = ((Rand.CoinToss(0.5f) && leftEdge.X > 50f && !forceRight) ? Rand.GetRandomVec3(leftEdge.X, leftEdge.X, 700f, 1000f, 0f, 0f) : Rand.GetRandomVec3(rightEdge.X, rightEdge.X, 700f, 1000f, 0f, 0f));
			if (Game1.map.specialModeMgr.mode == specialModes.SpecialModeCatalog.MODE_ONE_MODE)
			{
				dropIn = true;
			}
			// Drop-ins spread across the visible span at height 2000, which the positional
			// overload treats as airborne.
			if (dropIn)
			{
				spawnLoc = Rand.GetRandomVec3(leftEdge.X, rightEdge.X, 700f, 1000f, 2000f, 2000f);
				if (Game1.map.specialModeMgr.mode == specialModes.SpecialModeCatalog.MODE_ONE_MODE)
				{
					spawnLoc.X = Rand.GetRandomFloat(leftEdge.X, leftEdge.X + 400f);
				}
			}
			if (Game1.map.specialModeMgr.IsBirdemic() && Rand.CoinToss(0.5f))
			{
				spawnLoc.X = -25f;
			}
			// A point inside collision is pulled to depth 850 before the row search.
			if (Game1.map.Map().TestCol(spawnLoc))
			{
				spawnLoc.Y = 850f;
			}
			for (int i = 1; ; i++)
			{
				int firstRow = -1;
				int lastRow = -1;
				// Grid columns are 128 units wide and are clamped to 0 to xSize * 10 - 1.
				int column = (int)(spawnLoc.X / 128f);
				if (column < 0)
				{
					column = 0;
				}
				if (column >= Game1.Map().xSize * 10)
				{
					column = Game1.Map().xSize * 10 - 1;
				}
				for (int j = 0; j < Game1.Map().ySize * 10; j++)
				{
					// Records the first and last rows whose cell code is 0 or in the listed set.
					// Other codes are skipped but don't end the range, so the span between them
					// may include such cells.
					switch (Game1.Map().col[column, j])
					{
					case 0:
						if (firstRow == -1)
						{
							firstRow = j;
						}
						lastRow = j;
						break;
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					case 13:
					case 14:
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
					case 20:
					case 24:
					case 25:
					case 26:
					case 27:
					case 28:
					case 29:
					case 30:
					case 31:
					case 32:
						if (firstRow == -1)
						{
							firstRow = j;
						}
						lastRow = j;
						break;
					default:
						break;
					}
				}
				if (firstRow > -1 && lastRow > -1)
				{
					if (firstRow == lastRow)
					{
						// A single usable row places the monster at that row's centre, row * 128 +
						// 64, and snaps its height to the ground.
						spawnLoc.Y = (float)firstRow * 128f + 64f;
						spawnLoc.Z = Game1.Map().GetGround(spawnLoc);
					}
					else
					{
						// Several rows give a random depth between the first row's centre and 64
						// short of the last row's top: rows 5 to 8 give 704 to 960.
						spawnLoc.Y = Rand.GetRandomFloat((float)firstRow * 128f + 64f, (float)lastRow * 128f - 64f);
					}
					break;
				}
				// With no usable row the search moves one column right, wrapping to X 64 past the
				// map's end.
				spawnLoc.X += 128f;
				column = (int)(spawnLoc.X / 128f);
				if (column >= Game1.Map().xSize * 10)
				{
					spawnLoc.X = 64f;
				}
				// After 101 columns it falls back to a plain edge point, which drops any drop-in
				// height.
				if (i > 100)
				{
					spawnLoc = ((Rand.CoinToss(0.5f) && leftEdge.X > 50f && !forceRight) ? Rand.GetRandomVec3(leftEdge.X, leftEdge.X, 700f, 1000f, 0f, 0f) : Rand.GetRandomVec3(rightEdge.X, rightEdge.X, 700f, 1000f, 0f, 0f));
					break;
				}
			}
			return MakeMonster(type, spawnLoc, null);
		}

		/// <summary>
		/// Places a non-spawned monster.
		/// </summary>
		public static int MakeMonster(string type, Vector3 loc, string flag)
		{
			return MakeMonster(type, loc, flag, false);
		}

		/// <summary>
		/// Fills the first free character slot from index 4 upward and returns its index, or -1.
		/// Brooms-mode ninjas, shark-shooter sharks and birdemic flyers return early with their own
		/// setup and 1 hp. Other monsters take the default setup, and later mode checks override
		/// earlier ones.
		/// </summary>
		public static int MakeMonster(string type, Vector3 loc, string flag, bool spawned)
		{
			// Clients create only monsters that carry a flag; a null or empty flag returns -1.
			if (NetSession.IsClient() && (flag == "" || flag == null))
			{
				return -1;
			}
			for (int i = 4; i < Game1.character.Length; i++)
			{
				if (Game1.character[i].exists)
				{
					continue;
				}
				if (Game1.map.specialModeMgr.IsBrooms() && type == "ninja")
				{
					Game1.character[i].Init(loc, -1, type, Character.Team.BadGuys);
					Game1.character[i].weapon = Game1.weapons.GetWeapon("katana");
					Game1.character[i].cAnim.SetAnimation("soar");
					Game1.character[i].flags = flag;
					Game1.character[i].traj.Z = Rand.GetRandomFloat(500f, 1500f);
					Game1.character[i].state = 1;
					Game1.character[i].loc.Z = 10f;
					// Broom ninjas ignore loc's X and Y: they launch near the screen centre, 600
					// to either side, at depth 1200.
					Game1.character[i].loc.X = MapEdit.ScrollManager.GetRealLoc(MapEdit.ScrollManager.screenSize / 2f).X + Rand.GetRandomFloat(-600f, 600f);
					Game1.character[i].traj.X = Rand.GetRandomFloat(-300f, 300f);
					// Reverse brooms face right and fly right from 500 further left. Otherwise
					// they face left with 600 more leftward speed from 500 further right.
					if (Game1.map.specialModeMgr.IsReverseBrooms())
					{
						Game1.character[i].face = 1;
						Game1.character[i].traj.X = Rand.GetRandomFloat(300f, 1000f);
						Game1.character[i].loc.X -= 500f;
					}
					else
					{
						Game1.character[i].face = 0;
						Game1.character[i].traj.X -= 600f;
						Game1.character[i].loc.X += 500f;
					}
					Character ninja = Game1.character[i];
					float health;
					Game1.character[i].mhp = (health = 1f);
					ninja.hp = health;
					Game1.character[i].loc.Y = 1200f;
					// Half of them start at height 2000 with no vertical speed, 800 further right.
					if (Rand.CoinToss(0.5f))
					{
						Game1.character[i].loc.Z = 2000f;
						Game1.character[i].traj.Z = 0f;
						Game1.character[i].loc.X += 800f;
					}
					return i;
				}
				if (Game1.map.specialModeMgr.IsSharkShooter())
				{
					switch (type)
					{
					case "shark":
					case "sharkbomb":
					case "nurseshark":
					{
						Game1.character[i].Init(loc, -1, type, Character.Team.BadGuys);
						Game1.character[i].cAnim.SetAnimation("spring");
						Game1.character[i].flags = flag;
						Game1.character[i].traj.Z = Rand.GetRandomFloat(900f, 1200f);
						Game1.character[i].state = 1;
						Game1.character[i].loc.Z = 10f;
						// Sharks spring up 600 to 1600 right of the screen centre, moving left.
						Game1.character[i].loc.X = MapEdit.ScrollManager.GetRealLoc(MapEdit.ScrollManager.screenSize / 2f).X + Rand.GetRandomFloat(600f, 1600f);
						Game1.character[i].traj.X = Rand.GetRandomFloat(-300f, 300f);
						Game1.character[i].face = 0;
						Game1.character[i].traj.X -= 600f;
						Character shark = Game1.character[i];
						float sharkHealth;
						Game1.character[i].mhp = (sharkHealth = 1f);
						shark.hp = sharkHealth;
						Game1.character[i].loc.Y = 1200f;
						return i;
					}
					}
				}
				if (Game1.map.specialModeMgr.IsBirdemic())
				{
					// In birdemic mode every type spawns flying with 1 hp.
					Game1.character[i].Init(loc, -1, type, Character.Team.BadGuys);
					Game1.character[i].cAnim.SetAnimation("xbowfly");
					Game1.character[i].flags = flag;
					Character flyer = Game1.character[i];
					float flyerHealth = (Game1.character[i].mhp = 1f);
					flyer.hp = flyerHealth;
					return i;
				}
				Game1.character[i].Init(loc, -1, type, Character.Team.BadGuys);
				Game1.character[i].cAnim.SetAnimation(spawned ? "spawn" : "idle");
				if (type == "babe" && !Game1.map.specialModeMgr.IsBrooms())
				{
					Game1.character[i].cAnim.SetAnimation("witchattack");
				}
				// A spawned monster with a firespawn animation uses it instead of spawn or
				// witchattack.
				if (spawned && Game1.character[i].cAnim.CheckAnim("firespawn") > -1)
				{
					Game1.character[i].cAnim.SetAnimation("firespawn");
				}
				Game1.character[i].flags = flag;
				// A height of 2000 or more makes the monster start airborne at exactly 2000.
				if (loc.Z >= 2000f)
				{
					Game1.character[i].loc.Z = 2000f;
					Game1.character[i].state = 1;
					Game1.character[i].cAnim.SetAnimation("fly", true);
				}
				if (Game1.map.specialModeMgr.IsBrooms() && type == "hockey")
				{
					Game1.character[i].loc.X += 500f;
					Game1.character[i].hp *= 5f;
				}
				// A point in collision above depth 1100 is pushed 100 deeper.
				if (Game1.Map().TestCol(loc) && loc.Y < 1100f)
				{
					Game1.character[i].loc.Y += 100f;
				}
				// In moat mode, monsters with a waterspawn animation rise at depth 640. Other
				// non-boats drop in from height 2000. Both get X 800 to 1500.
				if (Game1.map.specialModeMgr.IsMoat())
				{
					if (Game1.character[i].cAnim.CheckAnim("waterspawn") > -1)
					{
						Game1.character[i].cAnim.SetAnimation("waterspawn", true);
						Game1.character[i].loc.Y = 640f;
						Game1.character[i].loc.X = Rand.GetRandomFloat(800f, 1500f);
					}
					else if (!Game1.character[i].isBoat)
					{
						Game1.character[i].loc.X = Rand.GetRandomFloat(800f, 1500f);
						Game1.character[i].loc.Z = 2000f;
						Game1.character[i].cAnim.SetAnimation("fly", true);
						Game1.character[i].state = 1;
					}
				}
				if (Game1.map.specialModeMgr.IsSurf())
				{
					// Surf mode overrides X and the animation and removes the weapon.
					Game1.character[i].loc.X = 1900f;
					Game1.character[i].cAnim.SetAnimation("surf", true);
					Game1.character[i].weapon = -1;
				}
				return i;
			}
			// Reached when every slot from 4 up is taken.
			return -1;
		}

		internal static void MakeRunningMan()
		{
			if (Rand.CoinToss(0.5f))
			{
				// Forced to the right edge unless drop-in or birdemic handling moves the point.
				MakeMonster("runningman", true, false);
			}
			else
			{
				MakeMonster("runningbro", true, false);
			}
		}

		internal static void MakeRunningClerk()
		{
			MakeMonster("runningclerk", true, false);
		}
	}
}
