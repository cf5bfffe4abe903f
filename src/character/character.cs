/*
 * Holds the state of one fighter, either a hero (IDs 0 to 3) or a monster (IDs 4 and up). The
 * constructor builds the helper components. Init must run next: it loads a monster definition,
 * resets every combat field and scales hit points for monsters. Each frame, Update scales the
 * frame time by buffs and hitstun, then hands it to CharUpdate. Damage applies incoming hits,
 * elemental hit types, retaliation debuffs and boss toughness phases. NetWrite and NetRead move
 * the same fields across the network in a fixed order, and the monster wrappers also carry the
 * definition index, the team and the buffs.
 */
namespace CharlieWin.character
{
	/// <summary>
	/// The literal 4 used throughout for the hero/monster split matches PLAYER_MAX; the defib, ink,
	/// teamup and combo components exist only below it.
	/// </summary>
	public class Character
	{
		/// <summary>
		/// NetMonsterWrite sends this as two bits: GoodGuys as (1,1), BadGuys as (1,0) and Renegade
		/// as (0,1).
		/// </summary>
		public enum Team : int {GoodGuys,BadGuys,Renegade};
		/// <summary>
		/// -1 means empty. Values below 2048 index Game1.weapons.catalog, and values from 2048 to
		/// 2048+127 are body parts at index weapon-2048 in bodyPartMgr.
		/// </summary>
		public int weapon=-1;
		public int weapon2=-1;

		public Microsoft.Xna.Framework.Vector3 loc;
		public Microsoft.Xna.Framework.Vector3 traj;
		public Microsoft.Xna.Framework.Vector3 drawLoc;
		public bool aggrod;
		/// <summary>
		/// Index into Game1.charDef, looked up by Init through charDefList from the monster
		/// definition's charDef name.
		/// </summary>
		public int defIdx;
		public bool activated;
		public bool neverEverCopyToRosterChar;
		public Team team;
		public float scoreVal;

		public const int FACE_RIGHT=1;
		public const int FACE_LEFT=0;
		public const int DEFEATED_BEHAVIOR_NONE=0;
		public const int DEFEATED_BEHAVIOR_ESCAPE=1;
		public const int DEFEATED_BEHAVIOR_LIE=2;

		public const string WEAPSTR="weapons";
		public const string GOOBONES="goobones";
		public const string BLACKBONES="blackbones";

		public float driveFrame;

		public int face;//FACE_LEFT or FACE_RIGHT
		public bool charmed;
		public bool minion;
		/// <summary>
		/// Index into Game1.character; MinionInit uses it to find the owning player whose level
		/// sets the minion's stats.
		/// </summary>
		public int minionOwner;

		public CharKeys charKeys;
		public CharScript charScript;
		public CharTrigs charTrigs;
		public CharAI charAI;

		public CharUpdate charUpdate;
		public CharDefib charDefib;
		public CharInk charInk;
		public CharTeamup charTeamup;
		public CharVox charVox;
		public int controlIdx;
		/// <summary>
		/// Also offsets the spell catalog: DoContinuousMagic and DoOneShotMagic use entry
		/// defIdx+band*5.
		/// </summary>
		public int band;

		public const int STATE_GROUND=0;
		public const int STATE_AIR=1;
		public const int PLAYER_MAX=4;//hero slots 0-3, the rest are monsters
		public const float HIT_SLOW=.2f;//hitstop on a landed hit
		public const int TRIGGER_PART_REF=1000;//frame part idx from here up is a trigger

		public int ID;
		public float hp;
		public float mhp;
		/// <summary>
		/// Hitstun timer. While positive, Update divides frame time by 10 (20 for bruisers) and
		/// counts it down in unscaled time; NetRead only ever sets it to 1 or 0.
		/// </summary>
		public float slow;

		public bool canBroom;
		public int creature;
		public bool isBoat;
		public bool isBus;
		public bool canPods;

		public bool noLittleGrab;
		public bool blocker;
		public const int BIG_TOUGH=1;
		public const int BIG_SOFTIE=0;
		public bool bigBlocker;
		public bool counterer;
		public const int BLOCK_NONE=0;
		public const int BLOCK_INCOMING=1;
		public const int BLOCK_BLOCK=2;
		public int blockMode;

		/// <summary>
		/// Health, ammo and blood of the slot-one weapon; SetWeaponOne fills them from the catalog
		/// when no explicit health is given.
		/// </summary>
		public int weaphealth;
		public int weapammo;
		public int weapBlood;
		public int weapBlood2;

		public float width;
		public float carWidth;
		public float height;
		public float carHeight;
		public float runSpeed;
		public bool godzilla;
		public float godzillaInFrame;
		public float godzillaDieFrame;
		public bool giant;
		public bool hasParasite;
		public float bittenCooldown;

		public bool grabbable;
		public float downFrame;
		public Microsoft.Xna.Framework.Vector3 executingLoc;
		public float executingFrame;
		public float executionThresh;

		public bool blocking;
		public float sprayRot;
		public float continuousFrame;
		public float chainFrame;

		public bool ethereal;
		public bool throttleInducer;
		public bool ghost;
		public bool doll;
		public bool spirit;
		/// <summary>
		/// Values 0 to 3 select a stats.specialSlot entry; 4 and above select one of the
		/// character's two built-in spells instead.
		/// </summary>
		public int lastMagic;//index, not id 

		public float dyingFrame;
		public float defaultReach;
		public bool biggie;


		/// <summary>
		/// Returns whether the character currently resists being knocked about. The checks run in a
		/// strict order. Heroes are never tough. Godzilla, minion, charmed, drunk or giant
		/// characters always are. Anyone under 5% of max HP is not: with max 1000 and hp 40,
		/// 40&lt;50 gives false. An active BIG_TOUGH window is tough. Otherwise only biggie, boss,
		/// miniboss or elite characters can qualify, and then only while stompable at 1 hp or less,
		/// and either airborne or in hitland.
		/// </summary>
		public bool GetBigTough()
		{
			if (ID<4)
				{return false;}
			if (godzilla)
				{return true;}
			if (minion || charmed)
				{return true;}
			if (buffs.drunkBuff)
				{return true;}
			if (buffs.giant>0f)
				{return true;}
			if (hp<GetMaxHP()/20f)
				{return false;}
			if (bigToughTime>0f && bigMode==1)
				{return true;}
			if ((!biggie) && (!boss) && (!miniboss)
				&& (!elite))
				{return false;}
			if (cAnim.canStompled && hp<=1f)
			{
			if (state==1)
				{return true;}
			if (cAnim.animName=="hitland")
				{return true;}
			}
			return false;
		}
		public void SetClothes(int idx, ClothesEdit.clothes.Clothes clothes,
			int itemID)
		{
			stats.SetClothes(idx,clothes,itemID);
		}
		/// <summary>
		/// Looks up the clothes by name. With invIt set, it sets defense 1 and price .25 on the
		/// looked-up item, adds it to the mapped player's inventory and equips it under the
		/// returned item id. If there is no player, or AddItem returns a negative id, nothing is
		/// equipped. Without invIt, it equips with item id -1.
		/// </summary>
		public void SetClothes(int idx, string name, bool invIt)
		{
			ClothesEdit.clothes.Clothes c=Game1.clothes.GetClothes(name);
			if (invIt)
			{
			c.attribs.defense=1;
			c.attribs.price=.25f;
			Player p=Game1.gamerPlayerMap.GetPlayer(this);
			if (p!=null)
				{
				int id=p.inv.AddItem(c);
				if (id>-1)
					{stats.SetClothes(idx,c,id);}
				}
			}
			else
			{
			stats.SetClothes(idx,c,-1);
			}
			return;
		}
		/// <summary>
		/// Always fills slot one; the five-argument overload picks the slot.
		/// </summary>
		public void SetWeapon(int weap, int hp, int ammo, int blood)
		{
			SetWeaponOne(weap,hp,ammo,blood);
			return;
		}
		/// <summary>
		/// Index 0 goes to slot one; any other index goes to slot two.
		/// </summary>
		public void SetWeapon(int weap, int hp, int ammo, int idx, int blood)
		{
		if (idx==0)
			{SetWeaponOne(weap,hp,ammo,blood); return;}
		else
			{SetWeaponTwo(weap,hp,ammo,blood); return;}
		}
		/// <summary>
		/// A negative weapon id is ignored and the current weapon kept. A negative hp means take
		/// health and ammo from the catalog entry. If that lookup throws, the exception is
		/// swallowed, so weapon is already changed while health, ammo and blood keep their old
		/// values.
		/// </summary>
		public void SetWeaponOne(int weap, int hp, int ammo, int blood)
		{
		    if (weap<0)
		    {return;}
		    weapon=weap;
		if (hp<0)
		{
		try
		{
			weaphealth=Game1.weapons.catalog[weapon].hp;
			weapammo=Game1.weapons.catalog[weapon].ammo;
			weapBlood=blood;
		}
		catch{}
		}
		else
		{
		weaphealth=hp;
		weapammo=ammo;
		weapBlood=blood;
		}
		return;
		}
		/// <summary>
		/// Unlike slot one, ammo is added onto the single weapammo counter instead of replacing it,
		/// so both slots share one ammo count.
		/// </summary>
		public void SetWeaponTwo(int weap, int hp, int ammo, int blood)
		{
		    if (weap<0)
		    {return;}
		    weapon2=weap;
		if (hp<0)
		{
		try
		{
			weaphealth2=Game1.weapons.catalog[weapon2].hp;
			weapammo+=Game1.weapons.catalog[weapon].ammo;
		    weapBlood2=blood;
		}
		catch{}
		}
		else
		{
		weaphealth2=hp;
		weapammo+=ammo;
	    weapBlood2=blood;
		}
		return;
		}
		public int weaphealth2=-1;

		/// <summary>
		/// Grab and execution links are indices into Game1.character with -1 for none; NetRead
		/// writes the opposite link on the partner (grabbedBy, executed) when it receives these.
		/// </summary>
		public int grabbing=-1;
		public int grabbedBy=-1;
		public int executing=-1;
		public int executed=-1;

		public int weapMode;

		public float bigToughLim=1f;

		/// <summary>
		/// ID is fixed for the character's life. Every component gets a back-reference to this
		/// instance. For monsters, charDefib, charInk, charTeamup and combo stay null, so any use
		/// of them must be guarded by an ID&lt;4 or null check, as the methods below do.
		/// </summary>
		public Character(int ID)
		{
		this.ID=ID;
		charKeys=new CharKeys();
		charScript=new CharScript();
		charTrigs=new CharTrigs();
		charAI=new CharAI(ID);
		stats=new CharStats(this, ID);
		cAnim=new CharAnim(this);
		draw=new CharDraw(this);
		buffs=new CharBuffs(this);
		charUpdate=new CharUpdate(this);
		charVox=new CharVox(this);
		if (ID<4)
		{
		charDefib=new CharDefib(this);
		charInk=new CharInk(this);
		charTeamup=new CharTeamup(this);
		combo=new CharCombo();
		}
		return;
		}
		/// <summary>
		/// Monsters answer false without touching charTeamup, which is null for them.
		/// </summary>
		public bool IsTeamup()
		{
			if (ID<4)
			{
				return charTeamup.state!=0;
			}
			return false;
		}
		public void ComboHit()
		{
		if (ID<4)
		{
		combo.AddHit(this);
		}
		}
		public void ComboGetHit()
		{
		if (ID<4)
		{
		combo.GetHit();
		}
		}

		
		public void Init(Microsoft.Xna.Framework.Vector3 loc, int controlIdx, 
		string monsterDef, Team team)
		{
		    Init(loc,controlIdx,monsterDef,team,false);
		    return;
		}
		/// <summary>
		/// Requires a prior Init, since it reads the texture from monsterDef at the current texVar
		/// before reapplying the band.
		/// </summary>
		public void SetBand(int b)
		{this.band=b;
		draw.xTex=Game1.textures[Game1.monsterMgr.GetMonsterDef(monsterDef).tex[texVar]];
		CharlieWin.player.BandManager.ApplyBand(this); return;}
		/// <summary>
		/// Spawns or respawns the character from a named monster definition. If the definition or
		/// its character def is missing, it returns early; by then only monsterDef has been
		/// overwritten, and all other state is left as it was. noClear keeps stats, hp and teamup
		/// state, and also skips the stat and weapon setup in InitFromMonsterDef.
		/// </summary>
		public void Init(Microsoft.Xna.Framework.Vector3 loc, int controlIdx, 
		string monsterDef, Team team, bool noClear)
		{
		    this.monsterDef=monsterDef;
		    MonsterEdit.monsters.MonsterDef monsterDefDef=
				Game1.monsterMgr.GetMonsterDef(monsterDef);
			if (monsterDefDef==null)
			{
			    //surprise - band might not exist
			    return;
			}
			if (!Game1.charDefList.list.ContainsKey(monsterDefDef.charDef))
			{
			    return;
			}
			neverEverCopyToRosterChar=false;
			this.loc=loc;
			this.drawLoc=loc;

			traj=default(Microsoft.Xna.Framework.Vector3);
			// Safe to index directly because the ContainsKey check above returned early otherwise.
			defIdx=Game1.charDefList.list[monsterDefDef.charDef];
			activated=true;
		    spawnFrame=0f;
			aggrod=true;
			// Locks the shared definition entry while loading, since several characters can use
			// the same defIdx.
			lock (Game1.charDef[defIdx]){Game1.charDef[defIdx].Load();}
			toffset=0f;
			// Moves the definition to its next texture variant, so consecutive spawns of one
			// monster can look different.
			texVar=monsterDefDef.GetNextTexVar();
			draw.xTex=Game1.textures[monsterDefDef.tex[texVar]];
			CharlieWin.player.BandManager.ApplyBand(this);
			buffs.Clear();
			this.controlIdx=controlIdx;
			platform=-1;
			bigToughLim=1f;
			exists=true;
			weapon=-1;
			weapon2=-1;
			this.team=team;
			grabbedBy=-1;
			charmed=false;
			minion=false;
			canPods=false;
			charTrigs.podBit=-1;
			charTrigs.podFrame=5f;
			throttleInducer=false;
			giant=false;
			// Only heroes have a teamup component; the reset is skipped when noClear is set.
			if (charTeamup!=null)
			if (!noClear)
			{charTeamup.Reset();}
			teamupEndSelfDestructMode=false;
			defeatedEscapingMode=0;
			weapMode=0;
			grabbing=-1;
			minionFrame=-1;
			runSpeed=300;
			ethereal=false;
			charAI.aiDef=0;
			charAI.job=0;
			charAI.jobFrame=0;
			dyingFrame=0;
			width=30;
			carWidth=50;
			height=600;
			carHeight=600;
			ghost=false;
			doll=false;
			lastHitBy=-1;
			carDamage=0;
			draw.Init();
			canBroom=false;
			isBoat=false;
			isBus=false;
			creature=0;
			state=STATE_GROUND;
			noLittleGrab=false;
			blocker=false;
			bigBlocker=false;
			blockMode=BLOCK_NONE;
			aiBlockFrame=0;
			executing=-1;
			executed=-1;
			if (!noClear)
			{
			stats.Reset();
			// GetMaxHP reads stats for heroes but mhp for monsters, so for monsters this just
			// restores whatever mhp already held; InitFromMonsterDef sets the real value just
			// after.
			hp=mhp=GetMaxHP();
			}
			slow=0;
			hasParasite=false;
			godzilla=false;
			// These are cleared before InitFromMonsterDef so that its flags switch sets at most
			// the one rank the definition asks for.
			boss=false;
			miniboss=false;
			elite=false;
			biggie=false;
			bossInFrame=false;
			charUpdate.thrown=false;
			charUpdate.counterFrame=0f;
			charUpdate.shockThrownBy=-1;
			charUpdate.hasLoot=true;//no knowledge yet
			charUpdate.charge=0f;
			charUpdate.overDrive=0f;
			InitFromMonsterDef(monsterDefDef,!noClear);
			// Definitions with AI kinds 19 and 20 spawn inactive.
			switch (charAI.aiDef)
			{
			case 19:
			case 20:
				activated=false;
				break;
			}
			// Runs the init animation's current key-frame script once, straight away. For
			// monsters, mhp is then doubled, and the later team scaling multiplies on top of this
			// doubling.
			if (cAnim.CheckAnim("init")>-1)
			{
			cAnim.SetAnimation("init");
			if (cAnim.animName=="init")
				{
				charScript.DoScript(
					Game1.charDef[defIdx].GetAnimation(cAnim.anim).keyFrame[cAnim.key],this);
				if (ID>=4)
					{
					mhp*=2f;
					hp=mhp;
					}
				}
			}
			// Every spawn ends in idle, whether or not an init animation ran.
			cAnim.SetAnimation("idle");
			grabbable=cAnim.CheckAnim("jhitgrabbed")>-1;

			if (doll)
			{
			//fix for dolls being too powerful
			mhp*=0.25f;
			hp=mhp;
			}

			// Must run before canBlock and canCounter are read on the next lines.
			cAnim.CheckAnimCaps();
			aiCounterFrame=0f;
			aiCounterRest=Rand.GetRandomFloat(1f,20f);
			blocker=cAnim.canBlock;
			counterer=cAnim.canCounter;
			if (boss)
			throttleInducer=true;
			// Monster HP scaling. A boss, miniboss or godzilla with mhp 1000 and heroCount 2 gets
			// 1000*2*.75=1500. Elites use softHeroCount in place of heroCount. Ordinary monsters
			// are scaled by softHeroCount only and get a 0 to 10 second initial bigToughTime.
			if (ID>=4)
			{
			if (monsterDefDef.name=="shark")
			{cAnim.canFSplode=false;}
			// Scales stat 0 by softerHeroCount and truncates it to an int.
			stats.stat[0]=(int)
				(stats.stat[0]*Game1.player.softerHeroCount);
			bigToughTime=Rand.GetRandomFloat(1f,20f);
			if (godzilla || boss || miniboss || elite)
			{
			// Outside broom mode this branch never sets isBus.
			if (boss && !godzilla && Game1.map.specialModeMgr.IsBrooms())
				{isBus=true;}
			grabbable=false;
			blocker=false;
			if (elite)
			{
			mhp*=Game1.player.softHeroCount;
			}
			else
			{
			mhp*=Game1.player.heroCount;
			}
			mhp*=0.75f;
			hp=mhp;
			if (boss)
			bigToughReservoir=10;
			if (miniboss)
			bigToughReservoir=5;
			if (charAI!=null)
			charAI.nuclearOption=Rand.GetRandomFloat(20f,30f);
			}
			else
			{
			bigToughTime=Rand.GetRandomFloat(0f,10f);
			mhp*=Game1.player.softHeroCount;
			}
			hp=mhp;
			}
			// scoreVal is taken from the final, scaled hp.
			scoreVal=hp;
			flags=null;
		    return;
		}
		/// <summary>
		/// Heroes can dual-wield only with defIdx 0 and a mapped player. Remote players in a host
		/// or client session always get true; local players need levUp.unlock[3]. Monsters get true
		/// only while airborne in one of the three hover animations.
		/// </summary>
		public bool GetCanAkimbo()
		{
			if (ID<4)
			{
				if (defIdx==0)//Charlie, only charlie has levup bats
				{
					Player p=Game1.gamerPlayerMap.GetPlayer(this);
					if (p!=null)
					{
						if (
							((CharlieWin.netplay.NetSession.IsHost())
							||(CharlieWin.netplay.NetSession.IsClient()))
							&& p.remote)
						{
							return true;
						}
					return p.levUp.unlock[3];
					}
				}
			}
			else
			{
			if (state==1)
			{
			switch(cAnim.animName)
			{
			case "hoverg":case "hovergatk":case "hoveratk":
				return true;
			}
			}
			}
			return false;
		}
		/// <summary>
		/// Same rules as GetCanAkimbo, but with unlock index 9; for monsters it is always false.
		/// </summary>
		public bool GetCanMatrix()
		{
			if (ID<4)
			{if (defIdx==0)
				{
					Player p=Game1.gamerPlayerMap.GetPlayer(this);
					if (p!=null)
					{
						if (
							((CharlieWin.netplay.NetSession.IsHost())
							||(CharlieWin.netplay.NetSession.IsClient()))
							&& p.remote)
						{
							return true;
						}
					return p.levUp.unlock[9];
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A second bat can be picked up only while slot one holds a bat and slot two is empty.
		/// </summary>
		public bool GetCanPickupAkimbo()
		{
		if (GetCanAkimbo() && weapon>-1 && weapon2<0 && 
			Game1.weapons.IsBat(weapon))
			{return true;}
			return false;
		}
		/// <summary>
		/// Same as GetCanPickupAkimbo, but for a gun held in slot one.
		/// </summary>
		public bool GetCanPickupMatrix()
		{
		if (GetCanMatrix() && weapon>-1 && weapon2<0 && 
			Game1.weapons.IsGun(weapon))
			{return true;}
			return false;
		}
		
		/// <summary>
		/// Applies a monster definition's AI, pickup permissions, size, rank and speed. Level-based
		/// stats and weapons are applied only for monsters and only when setStats is true.
		/// </summary>
		private void InitFromMonsterDef(MonsterEdit.monsters.MonsterDef monsterDef,
			bool setStats)
		{
			charAI.aiDef=monsterDef.ai;
			if (setStats)
			{
			if (ID>=4)
			{
				//Map level used to calculate stamina, based on player level
				monsterDef.level=Game1.Map().level;
				monsterDef.UpdateLevdStats();
				stats.SetFromMonsterDef(monsterDef);
				//character level used for calculating creature difficulty
				stats.level=Game1.Map().level;
				hp=mhp=stats.stat[4];
				// The four-argument SetWeapon always fills slot one. So the first entry is
				// equipped when named, and each of entries 1 to 3 that wins its 50% toss replaces
				// the previous weapon: the last winner is what the monster carries.
				if (monsterDef.weapon[0]!="")
					SetWeapon(Game1.weapons.GetWeapon(monsterDef.weapon[0]),-1,-1,-1);
				//non-essential weapons
				for (int i=1;i<4;i++)
				{
				if (monsterDef.weapon[i]!="" && Rand.CoinToss(.5f))
					{
					SetWeapon(Game1.weapons.GetWeapon(monsterDef.weapon[i]),-1,-1,-1);
					}
				}
			}
			}
			canPickupBat=monsterDef.pickupBat;
			canPickupCrate=monsterDef.pickupCrate;
			canPickupChainsaw=monsterDef.pickupChainsaw;
			canPickupGun=monsterDef.pickupGun;
			canPickupSMG=monsterDef.pickupSMG;
			canPickupShotty=monsterDef.pickupShotty;
			canPickupRPG=monsterDef.pickupRPG;
			canPickupBroadsword=monsterDef.pickupBroadsword;
			canPickupDouble=monsterDef.pickupDouble;
			canPickupFlamethrower=monsterDef.pickupShotty;
			canPickupAssault=monsterDef.pickupShotty;
			canPickupGLauncher=monsterDef.pickupShotty;
			bigToughLim=monsterDef.bigToughLim;
			// Size is stored as a percentage, so 150 becomes 1.5.
			size=monsterDef.size/100f;
			// Rank codes: 1 elite, 2 miniboss, 3 boss, 5 renegade team, 6 renegade miniboss. Code
			// 4 and any other value change nothing.
			switch(monsterDef.flags)
			{
			case 0:break;
			case 3:
				boss=true;
				break;
			case 2:
				miniboss=true;
				break;
			case 1:
				elite=true;
				break;
			case 5:
				team=Team.Renegade;
				break;
			case 6:
				team=Team.Renegade;
				miniboss=true;
				break;
			}
			creature=monsterDef.creature;
			runSpeed=monsterDef.speed;
			if (creature==15)
			{
			charUpdate.potatoTime=0f;
			}
			return;
		}

		/// <summary>
		/// In ring mode a hero's max HP is compressed toward 100: a stats value of 300 gives
		/// (500+300)/5=160. Monsters simply return mhp.
		/// </summary>
		public float GetMaxHP()
		{
			if (ID<4)
			{
				if (Game1.map.specialModeMgr.IsRingMode())
				{
				return (500+stats.GetMaxHP())/5f;
				}
				return stats.GetMaxHP();
			}
			else
			{return mhp;}
		}
		public float GetMaxMP()
		{
		if (ID<4)
		{return (stats.GetMaxMP());}
		return 5;
		}

		/// <summary>
		/// Builds a per-character frame time, then runs the simulation with it. Each factor
		/// multiplies the last: ice (.65) and drunk (.75) together give about .49 of normal speed.
		/// Bursting creatures (type 7) occasionally run triple speed for a frame.
		/// </summary>
		public void Update()
		{
		    float frameTime=Game1.frameTime;
		    if (Game1.map.specialModeMgr.GetSlowDown())
		    {
			frameTime*=.75f;
		    }
		    if (creature==7)
		    {
			if (Rand.CoinToss(.1f))
			{
			    frameTime*=3;//bursting
			}
		    }
			// Bruisers lose only .65 of real time per frame, so slow 0.2 lasts about 0.31 seconds
			// instead of 0.2, at 1/20 speed rather than 1/10.
			if (slow>0)
			if (stats.GetBruiser()>0)
			{
				slow-=Game1.frameTime*.65f;
				frameTime/=20f;
			}
			else
			{
			    slow-=Game1.frameTime;
			    frameTime/=10;
			}
		    if (buffs.iceBuff)
		    {
			frameTime*=.65f;
		    }
			// A web value above 1 halves speed; below that the penalty fades linearly, so web .5
			// gives .5+.25=.75.
			if (buffs.web>0){
				if (buffs.web>1)
					{frameTime*=.5f;}
				else
					{frameTime*=(.5f+(1f-buffs.web)/2f);}
				};
			if (buffs.drunkBuff || buffs.giant>0f){frameTime*=.75f;};
			if (buffs.speed)
			{frameTime*=1.2f;}
			if (charmed)
			{frameTime*=1.85f;}
			// Stasis only slows a falling, airborne character more than 100 units above ground, to
			// 10% speed; touching down clears it.
			if (state==1)
			{
			 if (traj.Z<0 && charUpdate.stasis>0f)
			 {
				 charUpdate.stasis-=Game1.frameTime;
				if ((loc.Z-Game1.Map().GetGround(loc))>100)
				 {
					 //"mostly" stops all fall movement
			    frameTime*=.1f;
				 }
			 }
			}
			else
			{if (charUpdate.stasis>0f){charUpdate.stasis=0f;}}
			//update combos
			if (ID<4)
				{
			    combo.UpdateCombos();
				// Debug and recording modes keep heroes at full HP every frame.
				if ((CharlieWin.debug.DebugMgr.godMode 
					|| CharlieWin.debug.DebugMgr.vidRecordMode
					|| CharlieWin.debug.DebugMgr.netFighter)
					|| CharlieWin.debug.DebugCam.hideHud)
				{
				 hp=GetMaxHP();
				 if ((CharlieWin.debug.DebugMgr.godMode 
					|| CharlieWin.debug.DebugMgr.vidRecordMode)
					|| CharlieWin.debug.DebugCam.hideHud)
			    {
					charTeamup.canTeam=true;
			    }
				}
				}
		    // buffs and draw update with no frame time, so the scaling above affects only the
		    // character simulation.
		    Update(frameTime);
		    buffs.Update();
		    draw.Update();
			switch (defeatedEscapingMode)
			{
			// An escaping character becomes ethereal and is removed once its screen X passes the
			// screen width; idle or running poses switch to the escape animation.
			case DEFEATED_BEHAVIOR_ESCAPE:
				ethereal=true;
				if (MapEdit.ScrollManager.GetScreenLoc(loc,0).X>
					MapEdit.ScrollManager.screenSize.X)
				{exists=false;}
				switch (cAnim.animName)
				{
				case "idle":
				case "run":
				cAnim.SetAnimation("escape");
				break;
				}
				break;
			case DEFEATED_BEHAVIOR_LIE:
				ethereal=true;
				break;
			}
			// A self-destructing teamup character is removed the first frame it is on the ground.
			if (teamupEndSelfDestructMode)
			{
				if (state==0)
			    {
					exists=false;
			    }
			}
			return;
		}

		public void Damage(float val, Character owner, float z)
		{
			Damage(val, owner, 0, z);
			return;
		}
		public void Damage(float val, int type, float z)
		{
			Damage(val, null, type, z);
			return;
		}
		/// <summary>
		/// Applies a hit of val. A negative val (or one made negative below) heals and shows a type
		/// 6 message. Characters with hp already below 0 ignore hits entirely. The hit is scaled by
		/// a random .9 to 1.1, and bosses and minibosses in BIG_TOUGH mode take 5% less.
		/// </summary>
		public void Damage(float val, Character owner, int type, float z)
		{
		    if (hp<0)
			{return;}
		    float preHP=hp;
			val*=Rand.GetRandomFloat(.9f,1.1f);
            if ((boss || miniboss) && !godzilla)
            {
				 if (bigMode==1)
				 {val*=.95f;}
            }
			if (owner!=null)
			if (owner.ID<4)
			{
			// In Othello modes a hero's hit on the matching phantom kind heals it instead: val
			// becomes -2 times itself, so a 10 damage hit adds 20 hp, and a health particle is
			// spawned.
			if (Game1.map.specialModeMgr.GetOthello()>0)
			{
			switch (monsterDef)
			{
			case "phantom":
			if (Game1.map.specialModeMgr.GetOthello()==2)
			{
			val*=-2;
			type=6;
			Game1.pMan.AddParticle(
			CharlieWin.particles.ParticleCatalog.HEALTH,
			loc+new Microsoft.Xna.Framework.Vector3(0,0,z)
			+Rand.GetRandomVec3(-30,30,0,30,0,30),
			default(Microsoft.Xna.Framework.Vector3),
			1,0,0,ID);
			}
			break;
			case "darkphantom":
			if (Game1.map.specialModeMgr.GetOthello()==1)
			{
			val*=-2;
			type=6;
			Game1.pMan.AddParticle(
			CharlieWin.particles.ParticleCatalog.HEALTH,
			loc+new Microsoft.Xna.Framework.Vector3(0,0,z)
			+Rand.GetRandomVec3(-30,30,0,30,0,30),
			default(Microsoft.Xna.Framework.Vector3),
			1,0,0,ID);
			}
			break;
			}
			}
			}
			hp-=val;
		    // Creatures 13 and 14 take no damage themselves: hp is refilled and the same val is
		    // passed to every existing creature 10, with its hit message raised 100 units.
		    if (creature==13 || creature==14)
		    {
		    hp=GetMaxHP();
		    for (int j=0; j<Game1.character.Length; j++)
		    if (Game1.character[j].exists &&
		    Game1.character[j].creature==10)
		    {
		    Game1.character[j].Damage(val,owner,100+z);
		    }
		    }
		    // The cap matters for heals, which could otherwise push hp above max.
		    if (hp>GetMaxHP()){hp=GetMaxHP();}
		    if (cAnim.canStompled)
		    {
			if (hp<1f)
			{hp=1f;}
		    }
		    // On a client, a remote character that this hit would take from at least 1 hp to below
		    // 1 is held at 1 hp.
		    if (CharlieWin.netplay.NetSession.IsClient()
			&& (preHP>=1f && hp<1f) && charUpdate.IsRemoteCharacter())
		    {
			hp=1f;
		    }
			if (ID<4)
			{draw.SetDrawRed();}
			else
			{draw.SetDrawWhite();}
			// Retaliation: when a monster hits a hero, each of the hero's clothes specials of type
			// 5, 7, 6 or 8 debuffs the attacker with type 1, 3, 2 or 4 at that special's power.
			// dFac turns awesome attack into a multiplier: awesome 51 gives 1+50*.01=1.5.
			if (owner!=null)
			{//martyrdom
			if (ID<4)
			{
			if (stats.relics.GetMartyrdom())
			{
			float awesomeRuckus=stats.GetAwesomeAttack();
			awesomeRuckus=1+(awesomeRuckus-1)*.01f;//percentage over 1
			for (int i=0; i<stats.clothes.Length; i++)
				{
				ClothesEdit.clothes.Clothes clothes=stats.clothes[i];
				if (clothes==null)
					{continue;}
				ClothesEdit.clothes.ClothesAttribs a=clothes.attribs;
				for (int s=0; s<4; s++)
				{
				switch(a.attribSpecial[s].type)
					{
					case 5:
						if (owner.ID>=4)
						{owner.Debuff(1,a.attribSpecial[s].power,ID,awesomeRuckus);}
						break;
					case 7:
						if (owner.ID>=4)
						{owner.Debuff(3,a.attribSpecial[s].power,ID,awesomeRuckus);}
						break;
					case 6:
						if (owner.ID>=4)
						{owner.Debuff(2,a.attribSpecial[s].power,ID,awesomeRuckus);}
						break;
					case 8:
						if (owner.ID>=4)
						{owner.Debuff(4,a.attribSpecial[s].power,ID,awesomeRuckus);}
						break;
					}
				}
				}
			}
			}
			if (owner.ID>=4)
			{
			// A bursting attacker (creature 7) marks the hit as type 11 and applies darkfire
			// (debuff 16) to the victim, with power taken from the attacker's awesome attack.
			if (owner.creature==7)
			{
			type=11;
			float awesomeRuckus=stats.GetAwesomeAttack();
			awesomeRuckus=1+(awesomeRuckus-1)*.01f;//percentage over 1
			Debuff(16,(int)owner.stats.GetAwesomeAttack(),ID,awesomeRuckus);
			}
			}
			// Adds the damage to the post-screen total of the player mapped to owner, if there is
			// one.
			if (ID>-1 && ID<4)
			{
			Player pv=Game1.gamerPlayerMap.GetPlayer(owner);
			if (pv!=null)
			pv.postScreen.damage+=(long)val;
			}
			//type of weapon messages
			if (owner.weapon2>-1 && owner.weapon2<2048
				&& owner.GetCanAkimbo() && owner.weapMode==0)
			{
			type=Game1.weapons.catalog[owner.weapon2].GetAttackMsg();
			}
			else if (owner.weapon>-1)
			{
			if (owner.weapon<2048)
			{
				type=Game1.weapons.catalog[owner.weapon].GetAttackMsg();
			}
			}
			else
			{
			if (owner.weapon<2048)
			{
			if (owner.ID>-1 && owner.ID<4)
			{
				Player pv=Game1.gamerPlayerMap.GetPlayer(owner);
				if (pv!=null)
				pv.score_damage+=(long)val;
				for (int clothiI=0; clothiI<4; clothiI++)
				for (int clothiImodI=0; clothiImodI<4; clothiImodI++)
				{
				if (owner.stats.clothes[clothiI]==null)
					{continue;}
				switch (owner.stats.clothes[clothiI].attribs.attribSpecial[clothiImodI].type)
				{
				case 1:
					if (type!=0)
					{
					if (Rand.CoinToss(.5f))
					{type=1;}
					}
					else
					{type=1;}
					break;
				case 15:
					if (type!=0)
					{
					if (Rand.CoinToss(.5f))
					{type=10;}
					}
					else
					{type=10;}
					break;
				case 2:
					if (type!=0)
					{
					if (Rand.CoinToss(.5f))
					{type=2;}
					}
					else
					{type=2;}
					break;
				case 4:
					if (type!=0)
					{
					if (Rand.CoinToss(.5f))
					{type=4;}
					}
					else
					{type=4;}
					break;
				case 3:
					if (type!=0)
					{
					if (Rand.CoinToss(.5f))
					{type=3;}
					}
					else
					{type=3;}
					break;
				case 12:
					if (type!=0)
					{
					if (Rand.CoinToss(.5f))
					{type=5;}
					}
					else
					{type=5;}
					break;
				}
				}
			}
			else
			{
			if (owner.stats.monsterAcid>0)
			{type=4;}
			if (owner.stats.monsterFire>0)
			{type=1;}
			if (owner.stats.monsterLightning>0)
			{type=2;}
			if (owner.stats.monsterPoison>0)
			{type=3;}
			if (owner.stats.monsterFrost>0)
			{type=10;}
			if (owner.stats.monsterDarkfire>0)
			{type=11;}
			}
			}
			}
			}

			// Offsets godzilla's damage numbers sideways: 80 to 180 units left in shark-shooter
			// mode, otherwise 200 to 300 right.
			float w=0;
			if (godzilla)
			{
			if (Game1.map.specialModeMgr.IsSharkShooter())
			{w-=(180f-Rand.GetRandomFloat(0f,100f));}
			else
			{w+=(200f+Rand.GetRandomFloat(0f,100f));}
			}
			if (canPods)
			{charTrigs.podHP-=val;}
			
			if (creature==11 && type==5)
			{
			    type=0;
			}
			
			// Miniboss thresholds at 75, 50 and 25% each give one 20% heart roll. A single hit
			// crossing several thresholds still gives only one roll.
			if (miniboss)
			{
				float oldR=GetMaxHP();
				if ((preHP>oldR*.75f && hp<=oldR*.75f)
				|| (preHP>oldR*.50f && hp<=oldR*.50f)
				|| (preHP>oldR*.25f && hp<=oldR*.25f))
				{
				    charUpdate.TryDropHeart(.2f);//drop a chance to drop heart
				}
			    // A change of fifth spends one toughness charge: 0.81 of max is fifth 4 and 0.79
			    // is fifth 3, so that hit starts 15 seconds of BIG_TOUGH, while charges from the 5
			    // set in Init remain.
			    float hel=preHP/oldR;
			    float nhel=hp/oldR;
				if ((int)(hel*5)!=(int)(nhel*5)
				&& bigToughReservoir>0)
					{
					bigToughReservoir--;
					bigMode=BIG_TOUGH;
					bigToughTime=15f;  
					}
			}
			else if (boss)
			{
				float oldR=GetMaxHP();
				if ((preHP>oldR*.875f && hp<=oldR*.875f)
				|| (preHP>oldR*.75f && hp<=oldR*.75f)
				|| (preHP>oldR*.625f && hp<=oldR*.625f)
				|| (preHP>oldR*.5f && hp<=oldR*.5f)
				|| (preHP>oldR*.375f && hp<=oldR*.375f)
				|| (preHP>oldR*.25f && hp<=oldR*.25f)
				|| (preHP>oldR*.125f && hp<=oldR*.125f))
				{
				    charUpdate.TryDropHeart(.2f);//drop a chance to drop heart
				}
			    float hel=preHP/oldR;
			    float nhel=hp/oldR;
				if ((int)(hel*10)!=(int)(nhel*10)
				&& bigToughReservoir>0)
				{
				bigToughReservoir--;
				bigMode=BIG_TOUGH;
				bigToughTime=15f;
				}
			}
			// The number shown is always positive; heals are distinguished only by type 6.
			if (val<0)
			{type=6; val*=-1;}
			if (!Game1.map.specialModeMgr.GetNoDamageNumbers())
			Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.HIT_MSG,
			new Microsoft.Xna.Framework.Vector3(loc.X
			+Rand.GetRandomFloat(-30f,30f)+w,loc.Y+50,
			z+50),
			Rand.GetRandomVec3(-10,10,0,0,90,100),
			val,0,type,ID);
			if (creature!=13 && creature!=14)
			{draw.SetHPDraw();}
		}
		
		/// <summary>
		/// Runs CharUpdate once per frame, a second time in chargexf, and three times in chargex.
		/// The name is re-read after the second run because that update may already have changed
		/// the animation.
		/// </summary>
		public void Update(float frameTime)
		{
		    charVox.Update();
		    charUpdate.Update(frameTime);

			switch(cAnim.animName)
			{
			case "chargex": case "chargexf":
				charUpdate.Update(frameTime);
				if (cAnim.animName=="chargex"){charUpdate.Update(frameTime);}
				break;
			}
		}
		public void Draw(float brite)
		{
		    Draw(brite,false);
		    return;
		}
		
		/// <summary>
		/// During play in a net session, characters driven from elsewhere (monsters on clients,
		/// remote players) ease their drawn position halfway toward loc on each draw: 0 toward 100
		/// shows 50, then 75, then 87.5. Everything else snaps to loc.
		/// </summary>
		public void Draw(float brite, bool grabberInduced)
		{
		bool lasty=false;
		if (GameStateManager.gameState==2)
			{
			if ((CharlieWin.netplay.NetSession.IsHost())
				||(CharlieWin.netplay.NetSession.IsClient()))
				{
					if (ID>=4)
					{lasty=!CharlieWin.netplay.NetSession.IsHost();}
					else
					{
					Player plaing=Game1.gamerPlayerMap.GetPlayer(this);
					if (plaing!=null)
					{lasty=plaing.remote;}
					}
				}
			}
		if (lasty)
			{drawLoc=(drawLoc+loc)/2f;}
		else
			{drawLoc=loc;}
		draw.Draw(brite,grabberInduced,
		drawLoc,cAnim.anim,cAnim.key,cAnim.frame,face,1f);
		}
		
		/// <summary>
		/// Starts a jump from the held keys. Horizontal speed is raised to at least run speed
		/// (1.85x when sprinting) in the held direction, never lowered if already faster, then
		/// multiplied by 1.25: run 300 sprinting right gives 555*1.25=693.75.
		/// </summary>
		internal void JoyJump()
		{
		    if (charKeys.keySprintLeft)
		    {
			if (traj.X>-charUpdate.RunSpeed()*1.85f)
			{
			    traj.X=-charUpdate.RunSpeed()*1.85f;
			}
		    }
		    else if (charKeys.keyLeft)
		    {
			if (traj.X>-charUpdate.RunSpeed())
			{
			    traj.X=-charUpdate.RunSpeed();
			}
		    }
		    else if (charKeys.keySprintRight)
		    {
			if (traj.X<charUpdate.RunSpeed()*1.85f)
			{
			    traj.X=charUpdate.RunSpeed()*1.85f;
			}
		    }
		    else if (charKeys.keyRight)
				{
				if (traj.X<charUpdate.RunSpeed())
				{
					traj.X=charUpdate.RunSpeed();
				}
				}
			traj.X*=1.25f;
		    // With gravity on, sprinting toward lower ground 64 or 128 units ahead, with ground
		    // 384 units ahead level with the current spot, launches a gap jump at 2.4x run speed
		    // instead.
		    if (Game1.map.gravity>=1)
		    {
			if (charKeys.keySprintLeft)
			{
			    float tG=Game1.Map().GetGround(loc);
			    if ((Game1.Map().GetGround(loc+
			new Microsoft.Xna.Framework.Vector3(-64f,0,0))<tG
			    || Game1.Map().GetGround(loc+
			new Microsoft.Xna.Framework.Vector3(-128f,0,0))<tG) &&
				Game1.Map().GetGround(loc+
			new Microsoft.Xna.Framework.Vector3(-384f,0,0))==tG)
			    {
				traj.X=-charUpdate.RunSpeed()*2.4f;
			    }
			}
			if (charKeys.keySprintRight)
			{
			    float tG=Game1.Map().GetGround(loc);
			    if ((Game1.Map().GetGround(loc+
			new Microsoft.Xna.Framework.Vector3(64f,0,0))<tG
			    || Game1.Map().GetGround(loc+
			new Microsoft.Xna.Framework.Vector3(128f,0,0))<tG) &&
				Game1.Map().GetGround(loc+
			new Microsoft.Xna.Framework.Vector3(384f,0,0))==tG)
			    {traj.X=charUpdate.RunSpeed()*2.4f;}
			}
		    }
		    if (charKeys.keyUp)
		    {traj.Y=-charUpdate.RunSpeed()*.65f;}
		    if (charKeys.keyDown)
		    {traj.Y=charUpdate.RunSpeed()*.65f;}
			// Heroes scale jump height by their relic. Monsters jump at least 300 units sideways
			// when moving at all. They also look 100 units ahead: ground at least 256 higher gives
			// Z 2000, and at least 192 higher raises it to 1800.
			traj.Z=1500f;
			if (ID<4)
			{
			//relic jump baloon
			traj.Z*=stats.relics.GetJumpHeight();
			}
			else
			{
			if (traj.X<0 && traj.X>-300)
			{traj.X=-300f;}
			if (traj.X>0 && traj.X<300)
			{traj.X=300f;}
			float jp=Game1.Map().GetGround(loc+
				new Microsoft.Xna.Framework.Vector3
					(100*(this.face==FACE_RIGHT?1:-1),
					(charKeys.keyUp? -10:0)
					+(charKeys.keyDown? 10:0)
					,0));
			if (jp>=loc.Z+256)
			traj.Z=2000f;
			else if (jp>=loc.Z+192)
			if (traj.Z<1800)
			traj.Z=1800f;
			}
			charUpdate.thrown=false;
			state=Character.STATE_AIR;
			return;
		}

		/// <summary>
		/// add only decides whether the slot-0 top goes through the player's inventory; hair is
		/// always equipped without an inventory entry, and defIdx 4 never adds.
		/// </summary>
		internal void SetDefaultClothes(bool add)
		{
			switch(defIdx)
			{
			case 0:
				SetClothes(1,"Charlie's Hair",false);
				SetClothes(0,"Charlie's Jacket",add);
				break;
			case 1:
				SetClothes(1,"Lester's Hair",false);
				SetClothes(0,"Lester's T-Shirt",add);
				break;
			case 4:
				SetClothes(1,"Kelly's Hair",false);
				SetClothes(0,"Kelly's T-Shirt",false);
				break;
			case 2:
				SetClothes(0,"Tommy's Hoodie",add);
				break;
			default:
				SetClothes(1,"",false);
				break;
			}
			return;
		}

		/// <summary>
		/// Applies an elemental debuff of the given type through buffs. Heroes first subtract
		/// matching clothes resistances: specials 5, 7, 6 and 8 resist types 1, 3, 2 and 4, so
		/// power 10 against two matching pieces of power 4 leaves 2. Monsters subtract
		/// Rand.GetRandomInt(0, their element stat). A debuff reduced to 0 or below is dropped.
		/// </summary>
		internal void Debuff(int type, int power, int owner, float dFac)
		{
			if (ID<4)
			{
			//resist only for players
			for (int i=0; i<stats.clothes.Length; i++)
			{
				ClothesEdit.clothes.Clothes clothes=stats.clothes[i];
				if (clothes==null)
					{continue;}
				ClothesEdit.clothes.ClothesAttribs a=clothes.attribs;
				for (int s=0; s<4; s++)
				{
				switch(a.attribSpecial[s].type)
					{
					case 5:
						if (type==1)
						{power-=a.attribSpecial[s].power;}
						break;
					case 7:
						if (type==3)
						{power-=a.attribSpecial[s].power;}
						break;
					case 6:
						if (type==2)
						{power-=a.attribSpecial[s].power;}
						break;
					case 8:
						if (type==4)
						{power-=a.attribSpecial[s].power;}
						break;
					}
				}
			}
			}
			if (power<=0)
			{return;}
			if (ID>=4)
			{
			switch (type)
			{
			case 1:
				if (stats.monsterFire>0)
				{
				power-=Rand.GetRandomInt(0,stats.monsterFire);
				if (power<=0){return;}
				}
				break;
			case 15:
				if (stats.monsterFrost>0)
				{
				power-=Rand.GetRandomInt(0,stats.monsterFrost);
				if (power<=0){return;}
				}
				break;
			case 2:
				if (stats.monsterLightning>0)
				{
				power-=Rand.GetRandomInt(0,stats.monsterLightning);
				if (power<=0){return;}
				}
				break;
			case 4:
				if (stats.monsterAcid>0)
				{
				power-=Rand.GetRandomInt(0,stats.monsterAcid);
				if (power<=0){return;}
				}
				break;
			case 3:
				if (stats.monsterPoison>0)
				{
				power-=Rand.GetRandomInt(0,stats.monsterPoison);
				if (power<=0){return;}
				}
				break;
			case 16:
				if (stats.monsterDarkfire>0)
				{
				power-=Rand.GetRandomInt(0,stats.monsterDarkfire);
				if (power<=0){return;}
				}
				break;
			}
			}
			// Maps debuff types to buff slots, scaled by dFac. Type 14 and any unlisted type have
			// no effect.
			switch (type)
			{
			case 14:
				return;//nothing don't crash
			case 1:
				buffs.SetBuff(0,power*dFac);
				break;
			case 16:
				buffs.SetBuff(10,power*dFac);
				break;
			case 15:
				buffs.SetBuff(9,power*dFac);
				break;
			case 2:
				buffs.SetBuff(1,power*dFac);
				break;
			case 3:
				buffs.SetBuff(2,power*dFac);
				break;
			case 4:
				buffs.SetBuff(3,power*dFac);
				break;
			case 12:
				buffs.SetBuff(4,power*dFac);
				break;
			case 13:
				buffs.SetBuff(5,power*dFac);
				break;
			}
		}
		
		/// <summary>
		/// Indices from lastMagic 4 up cast built-in spell 0, or spell 1 when charTrigs.strongthrow
		/// is set; lower indices cast the spell mapped in stats.specialSlot, if any. The catalog
		/// entry is defIdx+band*5, so def 2 with band 1 uses entry 7. Only defIdx 0 to 5 cast
		/// anything.
		/// </summary>
		internal void DoContinuousMagic(Microsoft.Xna.Framework.Vector3 location, int face)
		{
			if (lastMagic>=4)
			{
				if (defIdx>=0 && defIdx<6)
				{
					int spellIdx=0;
					if (charTrigs.strongthrow)
					{
						spellIdx=1;
					}
					CharlieWin.magic.Magic.charSpellCatalog[defIdx+(band*5)].spell[spellIdx].
					ContinuousMagic(location,face,ID);
				}
			}
			else if (
				stats.specialSlot[lastMagic]>-1
				&& defIdx>=0 && defIdx<6)
			{
				CharlieWin.magic.Magic.charSpellCatalog[defIdx+(band*5)].
					spell[stats.specialSlot[lastMagic]].ContinuousMagic(location,face,ID);
			}
			return;
		}
		/// <summary>
		/// Same spell selection as DoContinuousMagic, but fires the one-shot effect.
		/// </summary>
		internal void DoOneShotMagic(Microsoft.Xna.Framework.Vector3 location, int face)
		{
			if (lastMagic>=4)
			{
				if (defIdx>=0 && defIdx<6)
				{
					int spellIdx=0;
					if (charTrigs.strongthrow)
					{
						spellIdx=1;
					}
					CharlieWin.magic.Magic.charSpellCatalog[defIdx+(band*5)].spell[spellIdx].
					OneShotMagic(location,face,ID);
				}
			}
			else if (
				stats.specialSlot[lastMagic]>-1
				&& defIdx>=0 && defIdx<6)
			{
				CharlieWin.magic.Magic.charSpellCatalog[defIdx+(band*5)].
					spell[stats.specialSlot[lastMagic]].OneShotMagic(location,face,ID);
			}
			return;
		}

		internal void MinionInit(int owner)
		{
		    MinionInit(owner,false);
		}
		/// <summary>
		/// Turns a spawned monster into a minion with doubled HP and no loot. With setStats, a new
		/// MonsterDef is built from the registered one and set to the owning player's squiddlus
		/// level, so the level change goes to that new object rather than the registered
		/// definition.
		/// </summary>
		internal void MinionInit(int owner, bool setStats)
		{
			minionFrame=30;
			minion=true;
			minionOwner=owner;
			mhp*=2f;
			hp=mhp;
			charUpdate.hasLoot=false;
			if (setStats)
			{
				MonsterEdit.monsters.MonsterDef useDef
				=new MonsterEdit.monsters.MonsterDef(
					Game1.monsterMgr.GetMonsterDef(monsterDef));
				useDef.level=
				Game1.gamerPlayerMap.GetPlayer(Game1.character[owner]).squiddlus.level;
				useDef.UpdateLevdStats();
				stats.SetFromMonsterDef(useDef);
				hp=mhp=stats.stat[4];
			}
			return;
		}

		/// <summary>
		/// Lists the states that ignore barriers: boats, escaping or self-destructing characters,
		/// heroes being inked or defibbed (or shown in the inked animation during net play), and
		/// monsters held by a grab in special mode 11.
		/// </summary>
		internal bool GetNoBarriers()
		{
			if (isBoat)
				{return true;}
			if ((teamupEndSelfDestructMode)
				|| (defeatedEscapingMode!=DEFEATED_BEHAVIOR_NONE))
				{return true;}
			if (ID<4)
			{
			if (charInk.active){return true;}
			if (charDefib.active){return true;}
			if ((CharlieWin.netplay.NetSession.IsHost()
				||CharlieWin.netplay.NetSession.IsClient())
				&& cAnim.animName=="inked")
				{return true;}
			}
			else
			{
			if (Game1.map.specialModeMgr.mode==11)
			if (grabbedBy>-1)
			return true;
			}
			return false;
		}

		/// <summary>
		/// Reads one character update. The read order must match NetWrite field for field:
		/// position, trajectory, hp, three flag bytes, then optional parts in the order their flags
		/// were written.
		/// </summary>
		internal void NetRead(Microsoft.Xna.Framework.Net.PacketReader reader)
		{
			bool plfPlus=Game1.map.specialModeMgr.IsPlusFourCharFocus();
			bool doKeys=false;
			// On a client in plus-four focus mode, monsters 4 to 7 whose paired hero ID-4 is local
			// keep their directional keys cleared instead of taking the packet's values.
			if (plfPlus)
			{
				if (ID>=4 && ID<8)
				{
					if (CharlieWin.netplay.NetSession.IsClient())
					{
						if (!Game1.character[ID-4].
							charUpdate.IsRemoteCharacter())
						{
						doKeys=true;
						}
					}
				}
			}
			charKeys.Clear();
		    Microsoft.Xna.Framework.Vector3 oldLoc=loc;
			loc=CharlieWin.netplay.NetPacker.ReadVec3(reader);
			traj=CharlieWin.netplay.NetPacker.ReadVec3(reader);
		    // In special mode 2 the received position is still read, which keeps the stream
		    // aligned, but it is thrown away.
		    if (Game1.map.specialModeMgr.mode==2)
		    {
				drawLoc=oldLoc;
		    loc=oldLoc;
		    }
			// hp arrives as a float and is truncated to a whole number; mhp grows to fit when the
			// sender's hp is higher.
			hp=(int)reader.ReadSingle();
		    if (hp>mhp)
		    {
				mhp=hp;
		    }
		    // One shared NetBool is re-read for each flag byte, so values from an earlier byte
		    // must be copied out before the next Read.
		    CharlieWin.netplay.NetBool b=CharlieWin.netplay.NetSession.netGame.charBool;
			b.Read(reader);
			face=b.val[0]?FACE_RIGHT:FACE_LEFT;
			int oldState=state;
			state=b.val[1]?STATE_AIR:STATE_GROUND;
		    if (!doKeys)
		    {
		    charKeys.keyLeft=b.val[2];
		    charKeys.keyRight=b.val[3];
		    charKeys.keyUp=b.val[4];
		    charKeys.keyDown=b.val[5];
		    charKeys.keySprintLeft=b.val[6];
		    charKeys.keySprintRight=b.val[7];
		    }
			b.Read(reader);
		    bool doGrabbing=b.val[0];
		    bool doGrabbedBy=b.val[1];
		    bool doMonsterStuff=b.val[2];
		    bool doExec=b.val[3];
		    bool doLastMagic=b.val[4];
		    charKeys.keyBlock=b.val[5];
		    bool doCharge=b.val[6];
		    charKeys.keyHoldY=b.val[7];
		    
			b.Read(reader);
			ethereal=b.val[0];
			if (b.val[1])
			{
			    slow=1;
			}
			else
			{slow=0;}
		    bool doWeaps=b.val[2];
		    bool doWeaps2=b.val[3];
		    bool doThrowOff=b.val[4];
		    bool doDyingFrame=b.val[5];
		    bool doResurrect=b.val[6];
		    if (b.val[7])
		    {
			downFrame=CharlieWin.netplay.NetPacker.ReadSmallFloat(reader);
		    }
		    else
		    {downFrame=0f;}
		    // Flag 6 carries the sender's exists flag. A hero the sender has but this side does
		    // not is rebuilt here from its last definition, during play only.
		    if (doResurrect && !exists 
				&& ID<4 && ((GameStateManager.gameState==2)))
		    {
				if (monsterDef!=null)
				{
			    //you want to resurrect a missing character
				Init(loc,-1,monsterDef,Team.GoodGuys);
				}
		    }
		    // Received grab targets outside the character array become -1. The host links the
		    // victim and makes it drop its weapon. Other sides do so only for local heroes, and
		    // they cancel the grab when that hero is already in its fatk animation.
		    if (doGrabbing)
		    {
			grabbing=CharlieWin.netplay.NetPacker.ReadSByte(reader);
			if (grabbing<-1 || grabbing>=Game1.character.Length)
			{grabbing=-1;}
		    if (CharlieWin.netplay.NetSession.IsHost() && grabbing>-1)
		    {
		    Game1.character[grabbing].grabbedBy=ID;
		    CharlieWin.particles.HitManager.TryDropTargWeapon(
		    Game1.character[grabbing]);
		    }
		    else if (grabbing<4 && grabbing>-1
				&& !Game1.character[grabbing].charUpdate.IsRemoteCharacter())
		    {Game1.character[grabbing].grabbedBy=ID;
		    CharlieWin.particles.HitManager.TryDropTargWeapon(
		    Game1.character[grabbing]);}
			if (grabbing>-1 && grabbing<4
				&& !Game1.character[grabbing].charUpdate.IsRemoteCharacter())
			{
			if (Game1.character[grabbing].cAnim.animName=="fatk")
			{
			Game1.character[grabbing].grabbedBy=-1;
			grabbing=-1;
			}
			}
		    }
		    if (doGrabbedBy)
		    {
			grabbedBy=CharlieWin.netplay.NetPacker.ReadSByte(reader);
			if (grabbedBy<-1 || grabbedBy>=Game1.character.Length)
			{grabbedBy=-1;}
		    }
		    // A missing weapon flag means the slot is empty, so an absent weapon in the packet
		    // clears it.
		    int oldWeap=weapon;
		    int oldWeap2=weapon2;
		    int preWeapHP=weaphealth;
		    int preWeapHP2=weaphealth2;
		    if (doWeaps)
		    {
			weapon=CharlieWin.netplay.NetPacker.ReadSmallInt(reader);
			weapBlood=CharlieWin.netplay.NetPacker.ReadSByte(reader);
			weaphealth=CharlieWin.netplay.NetPacker.ReadSByte(reader);
			weapammo=CharlieWin.netplay.NetPacker.ReadSByte(reader);
		    }
		    else
		    {weapon=-1;}
		    if (doWeaps2)
		    {
			weapon2=CharlieWin.netplay.NetPacker.ReadSmallInt(reader);
			weapBlood2=CharlieWin.netplay.NetPacker.ReadSByte(reader);
			weaphealth2=CharlieWin.netplay.NetPacker.ReadSByte(reader);
		    }
		    else
		    {weapon2=-1;}
		    // Body parts held by the sender are marked carried here; the host also flags a
		    // body-part resend.
		    if (weapon>-1)
			if (weapon>=2048 && weapon<2048+128)
			    if (!Game1.pMan.bodyPartMgr.bodyPart[weapon-2048].carried)
				{
			    if (CharlieWin.netplay.NetSession.IsHost())
				{Game1.pMan.needsNetSendBodyparts=true;}
			    Game1.pMan.bodyPartMgr.bodyPart[weapon-2048].carried=true;
				}
		    if (weapon2>-1)
			if (weapon2>=2048 && weapon2<2048+128)
			    if (!Game1.pMan.bodyPartMgr.bodyPart[weapon2-2048].carried)
				{
			    if (CharlieWin.netplay.NetSession.IsHost())
				{Game1.pMan.needsNetSendBodyparts=true;}
			Game1.pMan.bodyPartMgr.bodyPart[weapon2-2048].carried=true;
				}
		    // Host-only weapon bookkeeping outside plus-four focus. A newly received catalog
		    // weapon is removed from the world. A weapon that vanished is dropped by briefly
		    // restoring it and calling TryDropTargWeapon. Weapons with 1 hp left, or any drop in
		    // birdemic mode, are not dropped. Ids from 2048+128 up are dropped whatever their
		    // health.
		    if (CharlieWin.netplay.NetSession.IsHost()
				&& !Game1.map.specialModeMgr.IsPlusFourCharFocus())
		    {
				if (oldWeap<0 && weapon>=0 && weapon<2048)
				{
					Game1.pMan.RemoveWeapon(this,weapon);
					//call for the network msg counter
					Game1.pMan.needsNetSendWeapons=true;
				}
				if (weapon>=2048 && weapon<2048+128)
			Game1.pMan.bodyPartMgr.bodyPart[weapon-2048].carried=true;
			if (oldWeap>=0 && oldWeap<2048+128 && weapon<0 && !Game1.map.specialModeMgr.IsBirdemic()
			&& preWeapHP>1)//hp1 indicate tons of hits, no dropping of weapon
			    {weapon=oldWeap;CharlieWin.particles.HitManager.TryDropTargWeapon(this);weapon=-1;}
			if (oldWeap>=2048+128 && weapon<0)
			    {
				weapon=oldWeap;
				CharlieWin.particles.HitManager.TryDropTargWeapon(this);
				weapon=-1;
			    }
		    if (weapon2>=2048 && weapon2<2048+128)
			Game1.pMan.bodyPartMgr.bodyPart[weapon2-2048].carried=true;
				if (oldWeap2<0 && weapon2>=0 && weapon2<2048 && preWeapHP2>1)
				{
					Game1.pMan.RemoveWeapon(this,weapon2);
					//call for the network msg counter
					Game1.pMan.needsNetSendWeapons=true;
				}
			}
		    // A change between ground and air, or a gap over 400 units, snaps drawLoc instead of
		    // letting Draw ease toward loc.
		    if (oldState!=state)
		    {
			drawLoc=loc;
		    }
		    if ((drawLoc-loc).LengthSquared()>400f*400f)
		    {
			drawLoc=loc;
		    }
		    if (doThrowOff)
		    {
			charUpdate.throwOffButton=CharlieWin.netplay.NetPacker.ReadByte(reader);
			charUpdate.throwOffCount=CharlieWin.netplay.NetPacker.ReadByte(reader);
		    }
		    if (doDyingFrame)
		    {
			dyingFrame=CharlieWin.netplay.NetPacker.ReadSmallFloat(reader);
		    }
		    else
		    {dyingFrame=0;}
		    if (doMonsterStuff)
		    {
			NetReadAIStuff(reader);
		    }

		    int oldAnim=cAnim.anim;
		    cAnim.NetRead(reader);

		    // Heroes only, matching the non-monster block of NetWrite. Each cooldown flag becomes
		    // a full 30 or 0 on the mapped spell slot.
		    if (!doMonsterStuff)
		    {
			b.Read(reader);
			Player p=Game1.gamerPlayerMap.GetPlayer(this);
			if (p!=null)
			for (int i=0; i<4; i++)
			{
				bool gCool=b.val[i];
				//ignore retrieved cooldown value if no specialslot mapping for
				//index yet
				if (stats.specialSlot[i]>-1)
				{
				p.magic.coolDown[stats.specialSlot[i]]=gCool?30f:0f;
				}
			}
		    if (doExec)
		    {
				executing=CharlieWin.netplay.NetPacker.ReadByte(reader);
				executingLoc=CharlieWin.netplay.NetPacker.ReadVec3(reader);
				executingFrame=CharlieWin.netplay.NetPacker.ReadSmallFloat(reader);
				// An out-of-range execution target becomes -1; otherwise the target is linked back
				// to this character.
				if (executing<0 || executing>=Game1.character.Length)
				{
					executing=-1;
				}
				else if (Game1.character[executing].executed!=ID)
				{
					Game1.character[executing].executed=ID;
				}
		    }
		    if (doLastMagic)
		    {
				int magicIdx=reader.ReadSByte();
				sbyte magicSlot=reader.ReadSByte();
				if (magicIdx>-1 && magicIdx<stats.specialSlot.Length)
				{
					lastMagic=magicIdx;
					stats.specialSlot[magicIdx]=magicSlot;
				}
		    }
		    if (doCharge)
		    {
				charUpdate.overDrive=CharlieWin.netplay.NetPacker.ReadSmallFloat(reader);
		    }
					else
					{charUpdate.overDrive=0f;}

				// Defib and ink states are cleared on every packet and rebuilt only from the
				// animation received below.
				if (charDefib!=null)
					charDefib.active=false;
				if (charInk!=null)
					charInk.active=false;
				switch (cAnim.animName)
				{
				case "fatk":
				for (int i=0; i<Game1.character.Length; i++)
					if (Game1.character[i].exists
						&& Game1.character[i].grabbing==ID
						&& !Game1.character[i].charUpdate.IsRemoteCharacter())
						{
						Game1.character[i].cAnim.SetAnimation("hit");
						Game1.character[i].grabbing=-1;
						}
				break;
				// Entering inked links this hero to the nearest existing actor whose definition
				// name starts with inker, by squared distance. Ink starts only if that actor is in
				// animation 0.
				case "inked":
				if (oldAnim!=cAnim.anim && !charInk.active)
				{
					//scan for the nearest inker
					charInk.active=true;
					charInk.state=1;
					float distSq=0;
					int grandIdx=-1;
					for (int i=0; i<Game1.actorMgr.actor.Length; i++)
					{
						if (!Game1.actorMgr.actor[i].exists){continue;}
						if (!Game1.actorMgr.actor[i].mDef.name.StartsWith("inker"))
						{continue;}
						float tDistSq=(Game1.actorMgr.actor[i].loc-loc).LengthSquared();
						if (grandIdx==-1)
						{
							distSq=tDistSq;
							grandIdx=i;
						}
						else if (tDistSq<distSq)
						{
						distSq=tDistSq;
						grandIdx=i;
						}
					}
				if (grandIdx>-1)
				{
					if (Game1.actorMgr.actor[grandIdx].anim==0)
					{
						charInk.Activate(grandIdx,Game1.actorMgr.actor[grandIdx].ink);
						Game1.actorMgr.actor[grandIdx].SetAnim("ink",Game1.clothes);
						CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,"ink");
					}
				}
				}
				break;
				case "food":case "foodonly":case "buy":case "drink":
				foodFullImg=CharlieWin.netplay.NetPacker.ReadByte(reader);
				foodEmptyImg=CharlieWin.netplay.NetPacker.ReadByte(reader);
				break;
				// If a local character with a lower ID is defibbing the same target, its defib is
				// cancelled, it is put back at its pLoc and returned to idle.
				case "defib":
				charDefib.NetRead(reader);
				for (int i=0; i<ID; i++)
				{
				if (!Game1.character[i].exists){continue;}
				if (Game1.character[i].charUpdate.IsRemoteCharacter()){continue;}
				if (Game1.character[i].charDefib.active 
					&& Game1.character[i].charDefib.targ==charDefib.targ)
					{
					Game1.character[i].charDefib.active=false;
					Game1.character[i].loc=Game1.character[i].charDefib.pLoc;
					Game1.character[i].cAnim.SetAnimation("idle");
					}
				}
				break;
				// On entering hostinit, the teamup tutorial hint is hidden for the player who
				// triggered it and shown to every other hero's player.
				case "hostinit":
				if (cAnim.anim!=oldAnim)
				{
					CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,"snap");
					for (int i=0; i<4; i++)
					{
					Character chari=Game1.character[i];
					if (!chari.exists){continue;}
					Player pl=Game1.gamerPlayerMap.GetPlayer(chari); if (pl==null){continue;}
					if (i==ID)
					pl.tut.KillTeamupHelp();
					else
					pl.tut.SetTeamupHelp();
					}
				}
				break;
				}
			}
		    else
		    {
				// Monsters in a counter animation keep aiCounterFrame at 1 or more; any other
				// animation resets it.
				switch (cAnim.animName)
				{
				case "counteridle":
				case "counterrun":
				if (aiCounterFrame<=1f){aiCounterFrame=1f;}
				break;
				default:
				aiCounterFrame=0f;
				break;
				}
		    }
		    return;
		}
		/// <summary>
		/// A texture variant that does not fit the current definition's texture list keeps the
		/// previous variant.
		/// </summary>
		private void NetReadAIStuff(Microsoft.Xna.Framework.Net.PacketReader reader)
		{
		    int oldTexVar=texVar;
			texVar=CharlieWin.netplay.NetPacker.ReadByte(reader);
		    if (oldTexVar!=texVar)
		    {
			MonsterEdit.monsters.MonsterDef texDef=(monsterDef!=null)?
				Game1.monsterMgr.GetMonsterDef(monsterDef):null;
			if (texDef!=null && texVar>-1
				&& texVar<System.Linq.Enumerable.Count(texDef.tex))
			{
				draw.xTex=Game1.textures[texDef.tex[texVar]];
			}
			else
			{texVar=oldTexVar;}
		    }
			charAI.job=CharlieWin.netplay.NetPacker.ReadSByte(reader);
			charAI.targ=CharlieWin.netplay.NetPacker.ReadSByte(reader);
			charAI.vtarg=CharlieWin.netplay.NetPacker.ReadVec2(reader);
			// The ghost to-and-fro job carries an extra target and its job timer; NetWriteAIStuff
			// writes them under the same test.
			if (charAI.job==CharlieWin.ai.AI.JOB_GHOST_TO_AND_FRO)
			{//swapper
				charAI.auxTarg=CharlieWin.netplay.NetPacker.ReadVec2(reader);
				charAI.jobFrame=reader.ReadSingle();
		    }
		}
		/// <summary>
		/// Hero packets start with identifier byte 3; monster packets skip it because
		/// NetMonsterWrite has already written the definition index.
		/// </summary>
		internal void NetWrite(Microsoft.Xna.Framework.Net.PacketWriter writer, bool monster)
		{
			if (!monster)
			{
			//identifier
			writer.Write((byte)3);
			}

			Microsoft.Xna.Framework.Vector3 writeLoc=loc;
			// A Y whose integer part is a multiple of 64 and that has a positive fraction is
			// rounded up to the next whole number: 128.4 goes out as 129. X does the same on
			// multiples of 128. Negative coordinates never pass the fraction test.
			if ((int)writeLoc.Y%64==0 && writeLoc.Y-(int)writeLoc.Y>0)
			{writeLoc.Y=(((int)writeLoc.Y)+1);}
			if ((int)writeLoc.X%128==0 && writeLoc.X-(int)writeLoc.X>0)
			{writeLoc.X=(((int)writeLoc.X)+1);}
			CharlieWin.netplay.NetPacker.WriteVec3(writer,writeLoc);
			CharlieWin.netplay.NetPacker.WriteVec3(writer,traj);
			writer.Write(hp);
			CharlieWin.netplay.NetBool b=CharlieWin.netplay.NetSession.netGame.charBool;
			b.val[0]=(face==FACE_RIGHT);
			b.val[1]=(state==STATE_AIR);
			b.val[2]=charKeys.keyLeft;
			b.val[3]=charKeys.keyRight;
			b.val[4]=charKeys.keyUp;
			b.val[5]=charKeys.keyDown;
			b.val[6]=charKeys.keySprintLeft;
			b.val[7]=charKeys.keySprintRight;
			b.Write(writer);
			b.val[0]=grabbing>-1;
			b.val[1]=grabbedBy>-1;
			// Flag 2 tells NetRead whether to expect the AI block and to skip the hero-only block.
			bool ren=ID>=4;
			b.val[2]=ren;//entire rest is monster-centric
			b.val[3]=executing>-1;
			// The spell index is sent only while the special animation plays.
			bool lastMagy=cAnim.animName=="special" && lastMagic>-1;
			b.val[4]=lastMagy;
			b.val[5]=charKeys.keyBlock;
			bool doCharge=charUpdate.overDrive>0f;
			b.val[6]=doCharge;
			b.val[7]=charKeys.keyHoldY;
			b.Write(writer);
			b.val[0]=ethereal;
			b.val[1]=slow>0f;
			bool doWeap=weapon>-1;
			b.val[2]=doWeap;
			bool doWeap2=weapon2>-1;
			b.val[3]=doWeap2;
			bool throwOff=false;
			switch (cAnim.animName)
			{
			case "bittenrun":
			case "grabbedstomped":
			throwOff=true;
			break;
			}
			b.val[4]=throwOff;
			b.val[5]=dyingFrame>0f;
			// The exists flag travels here and is read back as doResurrect.
			b.val[6]=exists;
			b.val[7]=downFrame>0f;
			b.Write(writer);
			if (downFrame>0f)
				CharlieWin.netplay.NetPacker.WriteSmallFloat(writer,downFrame);
			if (grabbing>-1)
				CharlieWin.netplay.NetPacker.WriteSByte(writer,grabbing);
			if (grabbedBy>-1)
				CharlieWin.netplay.NetPacker.WriteSByte(writer,grabbedBy);

		    if (doWeap)
			{
				CharlieWin.netplay.NetPacker.WriteSmallInt(writer,weapon);
				CharlieWin.netplay.NetPacker.WriteSByte(writer,weapBlood);
				CharlieWin.netplay.NetPacker.WriteSByte(writer,weaphealth);
				CharlieWin.netplay.NetPacker.WriteSByte(writer,weapammo);
			}
		    if (doWeap2)
			{
				CharlieWin.netplay.NetPacker.WriteSmallInt(writer,weapon2);
				CharlieWin.netplay.NetPacker.WriteSByte(writer,weapBlood2);
				CharlieWin.netplay.NetPacker.WriteSByte(writer,weaphealth2);
			}

		    if (throwOff)
		    {
			CharlieWin.netplay.NetPacker.WriteByte(writer,charUpdate.throwOffButton);
			CharlieWin.netplay.NetPacker.WriteByte(writer,charUpdate.throwOffCount);
		    }
		    if (dyingFrame>0f)
		    {
			CharlieWin.netplay.NetPacker.WriteSmallFloat(writer,dyingFrame);
		    }
		    if (ren)
		    {
				NetWriteAIStuff(writer);
		    }

			cAnim.NetWrite(writer);
			// The remaining fields are written for heroes only, in the same order as NetRead's
			// non-monster branch.
			if (ren){}
			else
			{
			Player p=Game1.gamerPlayerMap.GetPlayer(this);
			if (p!=null)
			for (int i=0; i<4; i++)
			{
				b.val[i]=false;
				//ignore retrieved cooldown value if no specialslot mapping for
				//index yet
				if (stats.specialSlot[i]>-1)
				{b.val[i]=p.magic.coolDown[stats.specialSlot[i]]>=1f;}
			}
			b.Write(writer);
			if (executing>-1)
			{
				CharlieWin.netplay.NetPacker.WriteByte(writer,executing);
				CharlieWin.netplay.NetPacker.WriteVec3(writer,executingLoc);
				CharlieWin.netplay.NetPacker.WriteSmallFloat(writer,executingFrame);
			}
			if (lastMagy)
			{
				CharlieWin.netplay.NetPacker.WriteSByte(writer,lastMagic);
				CharlieWin.netplay.NetPacker.WriteSByte(writer,stats.specialSlot[lastMagic]);
			}
			if (doCharge)
			{
				CharlieWin.netplay.NetPacker.WriteSmallFloat(writer,charUpdate.overDrive);
			}
			switch (cAnim.animName)
			{
			case "defib":
			CharlieWin.netplay.NetPacker.WriteSByte(writer,charDefib.targ);
			break;
			case "food":case "foodonly":case "buy":case "drink":
				CharlieWin.netplay.NetPacker.WriteByte(writer,foodFullImg);
				CharlieWin.netplay.NetPacker.WriteByte(writer,foodEmptyImg);
				break;
			}
		    }
		}
		/// <summary>
		/// Must stay in step with NetReadAIStuff: texture variant, job, target, target vector, then
		/// the ghost-job extras.
		/// </summary>
		private void NetWriteAIStuff(Microsoft.Xna.Framework.Net.PacketWriter writer)
		{
			CharlieWin.netplay.NetPacker.WriteByte(writer,texVar);
			CharlieWin.netplay.NetPacker.WriteSByte(writer,charAI.job);
			CharlieWin.netplay.NetPacker.WriteSByte(writer,charAI.targ);
			CharlieWin.netplay.NetPacker.WriteVec2(writer,charAI.vtarg);
			if (charAI.job==CharlieWin.ai.AI.JOB_GHOST_TO_AND_FRO)//swapper
			{
				CharlieWin.netplay.NetPacker.WriteVec2(writer,charAI.auxTarg);
				writer.Write(charAI.jobFrame);
			}
		}
		/// <summary>
		/// Sends the definition's position in the texture cell list, or 0 if no name matches. Then
		/// one flag byte for aggro, activation and team, the buff data, and the common character
		/// block.
		/// </summary>
		internal void NetMonsterWrite(Microsoft.Xna.Framework.Net.PacketWriter writer)
		{
		    int idx=0;
		    for (int i=0; i<Game1.monsterMgr.charsTexture.cell.Length; i++)
		    {
		    if (Game1.monsterMgr.charsTexture.cell[i].name==monsterDef)
		    {
		    idx=i;break;
		    }
		    }
			CharlieWin.netplay.NetPacker.WriteSmallInt(writer,idx);
		    CharlieWin.netplay.NetSession.netGame.charBool.val[0]=aggrod;
		    CharlieWin.netplay.NetSession.netGame.charBool.val[1]=activated;
			switch (team)
			{
			case Team.GoodGuys:
			CharlieWin.netplay.NetSession.netGame.charBool.val[2]=true;
			CharlieWin.netplay.NetSession.netGame.charBool.val[3]=true;
			break;
			case Team.BadGuys:
			CharlieWin.netplay.NetSession.netGame.charBool.val[2]=true;
			CharlieWin.netplay.NetSession.netGame.charBool.val[3]=false;
			break;
			case Team.Renegade:
			CharlieWin.netplay.NetSession.netGame.charBool.val[2]=false;
			CharlieWin.netplay.NetSession.netGame.charBool.val[3]=true;
			break;
			}
		    buffs.SetupNetWriteBool(CharlieWin.netplay.NetSession.netGame.charBool);
		    CharlieWin.netplay.NetSession.netGame.charBool.Write(writer);
		    buffs.WriteNetWriteBool(writer);
		    NetWrite(writer,true);
		}

		/// <summary>
		/// Re-runs Init as a bad guy at the origin when the local copy is missing, has another
		/// definition, or has a stats level different from the map level. The team bits and NetRead
		/// then overwrite its team and position. An out-of-range index skips the re-init, but the
		/// rest is still read. Team bits (0,0) leave team unchanged.
		/// </summary>
		internal void NetMonsterRead(Microsoft.Xna.Framework.Net.PacketReader reader)
		{
		    int idx=CharlieWin.netplay.NetPacker.ReadSmallInt(reader);
		    bool idxInRange=idx>-1 && idx<Game1.monsterMgr.charsTexture.cell.Length;
		    if (idxInRange &&
				(!(exists && Game1.monsterMgr.charsTexture.cell[idx].name==monsterDef) || 
				!(stats.level==Game1.Map().level)))
			{
			Init(default(Microsoft.Xna.Framework.Vector3),-1,
				Game1.monsterMgr.charsTexture.cell[idx].name,Team.BadGuys);
			}
		    CharlieWin.netplay.NetSession.netGame.charBool.Read(reader);
		    aggrod=CharlieWin.netplay.NetSession.netGame.charBool.val[0];
		    activated=CharlieWin.netplay.NetSession.netGame.charBool.val[1];
			if (CharlieWin.netplay.NetSession.netGame.charBool.val[2])
			{
				if (CharlieWin.netplay.NetSession.netGame.charBool.val[3])
				team=Character.Team.GoodGuys;
				else
				team=Character.Team.BadGuys;
			}
			else 
			{
				if (CharlieWin.netplay.NetSession.netGame.charBool.val[3])
				team=Character.Team.Renegade;
			}
		    buffs.ReadNetWriteBool(CharlieWin.netplay.NetSession.netGame.charBool,reader);
		    NetRead(reader);
		    return;
		}

		/// <summary>
		/// Remaining BIG_TOUGH time. Damage sets it to 15 when a phase threshold spends a charge
		/// from bigToughReservoir.
		/// </summary>
		public float bigToughTime;
		public int bigMode;//BIG_TOUGH or BIG_SOFTIE
		public int bigToughReservoir;
		/// <summary>
		/// -1 means no platform; Init resets it.
		/// </summary>
		public int platform;
		public float aiBlockFrame;
		public float aiCounterFrame;
		public float aiCounterRest;
		public bool boss;
		public bool elite;
		public bool miniboss;
		public bool bossInFrame;
		public float touchingSmashable;
		public float touchingBlock;
		public float touchingVaultable;
		public string flags;
		public int texVar;
		/// <summary>
		/// Init resets this to -1.
		/// </summary>
		public int lastHitBy;//ID

		public int foodFullImg;
		public int foodEmptyImg;
		public float shottyFrame;
		public float minionFrame;
		public int carDamage;

		public bool teamupEndSelfDestructMode;
		public int defeatedEscapingMode;
		public int state;
		public float mp;

		public bool exists;
		public float spawnFrame;


		public float toffset;

		public CharStats stats;
		public CharAnim cAnim;
		public CharDraw draw;
		public CharBuffs buffs;
		public CharCombo combo;
		public bool canPickupBat;
		public bool canPickupCrate;
		public bool canPickupChainsaw;
		public bool canPickupGun;
		public bool canPickupSMG;
		public bool canPickupShotty;
		public bool canPickupRPG;
		public bool canPickupDouble;
		public bool canPickupBroadsword;
		public bool canPickupFlamethrower;
		public bool canPickupAssault;
		public bool canPickupGLauncher;
		public float size;
		public string monsterDef;
	}
}
