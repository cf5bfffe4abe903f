/*
 * Maps integer particle ids to shared particle objects. The class declares one named integer
 * constant per effect, plus a static array that Init fills with one instance of each effect type.
 * Each instance sits in the slot whose index equals its constant, so other code turns an id into
 * its effect object with particle[id]. The array is null until Init runs, so Init must be called
 * before any lookup. A second call builds a new array with new instances and drops the old ones.
 */
using CharlieWin.particles.particles;
using CharlieWin.particles.particles.blood;
using CharlieWin.particles.particles.evilproj;
using CharlieWin.particles.particles.glows;
using CharlieWin.particles.particles.pickups;
using CharlieWin.particles.particles.specials;


namespace CharlieWin.particles
{
    /// <summary>
    /// All members are static or const, so the catalog is used through the type itself; an instance
    /// would carry no state of its own.
    /// </summary>
    public class ParticleCatalog
    {
        //particle types
        public const int SMOKE = 0;
        /// <summary>
        /// Ids are plain ints used directly as array indexes, so each value must be unique and lie
        /// between 0 and TOTAL_PARTICLES. If two constants shared a value, the later assignment in
        /// Init would overwrite the earlier one, and one effect would be unreachable.
        /// </summary>
        public const int FIRE = 1;
        /// <summary>
        /// Because these are const, the compiler copies each value into any code that references
        /// it. Code compiled separately keeps the old number until it is rebuilt, so renumbering an
        /// existing id is riskier than adding a new one.
        /// </summary>
        public const int HIT = 2;
        public const int BLOOD = 3;
        public const int BLOOD_SPRAY = 4;
        public const int WEAPON = 5;
        public const int BLOOD_STREAM = 6;
        public const int BLOOD_TRAIL = 7;
        public const int BLOOD_SMASH = 8;
        public const int SMOKE_SMASH = 9;
        public const int SMASH_BIT = 10;
        public const int WOOSH = 11;
        public const int FIREBALL = 12;
        public const int GARBAGE = 13;
        public const int SAW = 14;
        public const int GITFLAME = 15;
        public const int VOX = 16;
        public const int BAALFIRE = 17;
        public const int PICKUP = 18;
        public const int MSG = 19;
        public const int FIRESKULL = 20;
        public const int FIRE_SMASH = 21;
        public const int SPARKLE = 22;
        public const int MUZZLEFLASH = 23;
        public const int BULLET = 24;
        public const int MINIBULLET = 25;
        public const int EVILBULLET = 26;
        public const int HOUSE = 27;
        public const int ROCKET = 28;
        public const int MONEY = 29;
        public const int MONEYMSG = 30;
        public const int ZAP = 31;
        public const int POISON = 32;
        public const int ACID = 33;
        public const int ACID_FLOOR = 34;
        public const int HIT_MSG = 35;
        public const int ACID_SWING = 36;
        public const int POISON_SWING = 37;
        public const int FIRE_SWING = 38;
        public const int RED_GLOW = 39;
        public const int GLASS = 40;
        public const int STAINED_GLASS = 41;
        public const int GIF_SPLODE = 42;
        public const int BLOODBIT = 43;
        public const int POISON_VOX = 44;
        public const int HEALTH = 45;
        public const int SHIELD = 46;
        public const int HEAL_AURA = 47;
        public const int SHIELD_AURA = 48;
        public const int LONG_ZAP = 49;
        public const int GITZAP = 50;
        public const int SPEED_AURA = 51;
        public const int STRENGTH_AURA = 52;
        public const int ACID_SAW = 53;
        public const int BLADE_GARBAGE = 54;
        public const int ANGLE_ZAP = 55;
        public const int ACID_RAIN_FARM = 56;
        public const int ACID_CLOUD = 57;
        public const int CYCLONE = 58;
        public const int ACID_SPIT = 59;
        public const int ACID_MINI_CLOUD = 60;
        public const int SPLASH = 61;
        public const int SHIPSPRAY = 62;
        public const int WINEGLASS = 63;
        public const int DEFERRED = 64;
        public const int CRIT = 65;
        public const int GIT_ACID_ZAP = 66;
        /// <summary>
        /// ANGLE_ACID_ZAP and ACID_ZAP are declared here beside GIT_ACID_ZAP but take the values
        /// 151 and 152, after DKICK's 150. Declaration order is therefore not numeric order, and
        /// the highest id is 152, not the last constant in the list.
        /// </summary>
        public const int ANGLE_ACID_ZAP = 151;
        public const int ACID_ZAP = 152;
        public const int BRAIN_BLOOD = 67;
        public const int CAR_CHUCKED = 68;
        public const int SHOTTY_BULLET = 69;
        public const int GLINT = 70;
        public const int WEB = 71;
        public const int SOUL_SKULL = 72;
        public const int SOUL_FIRE = 73;
        public const int POISON_BARF_FARM = 74;
        public const int SEWAGE = 75;
        public const int TRIPLE_SAW_FARM = 76;
        public const int STEAM = 77;
        public const int BAAL_AFLAME = 78;
        public const int METEOR = 79;
        public const int IMP_SPAWN = 80;
        public const int BIRD_SPIT = 81;
        public const int BUBBLE = 82;
        public const int BRAIN_LASER = 83;
        public const int ACID_STORM_FARM = 84;
        public const int RAINBOW = 85;
        public const int RAINBOW_BIT = 86;
        public const int ICE_SMASH = 87;
        public const int SOUL_FIRE_SWING = 88;
        public const int BLOOD_MIST = 89;
        public const int ACID_RAIN_ZAP = 90;
        public const int MAGIC_BAG = 91;
        public const int EVIL_HEAL_AURA = 92;
        public const int TREASURE_GLINT = 93;
        public const int SNAPPABLE = 94;
        public const int FLAMETHROWER = 95;
        public const int POISON_CYCLONE = 96;
        public const int SHOCK_RUNE = 97;
        public const int QUAKE = 98;
        public const int QUAKE_BIT = 99;
        public const int SAFETY_PIN_SHIELD = 100;
        public const int EYE = 101;
        public const int ICE_QUEEN = 102;
        public const int HEART = 103;
        public const int TEPES_NUKE = 104;
        public const int TEPES_NUKE_DROP = 105;
        public const int VOLCANO = 106;
        public const int VOLCANO_DROP = 107;
        public const int COMET = 108;
        public const int FLAME_RUNE = 109;
        public const int GITICE = 110;
        public const int FIRE_VOX = 111;
        public const int BREAKDOWN = 112;
        public const int MORTINUKE = 113;
        public const int MORTIKILL = 114;
        public const int MUSIC_NOTE = 115;
        public const int POISON_BLADE = 116;
        public const int CHARGE_BIT = 117;
        public const int CHARGE_ARC = 118;
        public const int DRUM_QUAKE = 119;
        public const int DRUM_QUAKE_BIT = 120;
        public const int CROSSBOW = 121;
        public const int CURSED = 122;
        public const int NAIL = 123;
        public const int ICE_SPIT = 124;
        public const int WINDOW_GLASS = 125;
        public const int POISON_POD = 126;
        public const int HIT_DELAY = 127;
        public const int GAS = 128;
        public const int FACE = 129;
        public const int ICE_SPIKE = 130;
        public const int MOD_CLOUD = 131;
        public const int DRUGS_GAS_FARM = 132;
        public const int HIT_SELF_FARM = 133;
        public const int EYE_FREEZE_FARM = 134;
        public const int SPINE_SPIKE = 135;
        public const int SPINE_SPIKE_FARM = 136;
        public const int SOUL_SKULL_FARM = 137;
        public const int FLESH_SPIKE = 138;
        public const int DUPPER = 139;
        public const int ONE_SKULL = 140;
        public const int ICE_VOX = 141;
        public const int LEECH_VOX = 142;
        public const int BLIZZARD_FARM = 143;
        public const int BLUE_HEART = 144;
        public const int BLACK_HEART = 145;
        public const int ATTACK_POD = 146;
        public const int HEART_GLOW = 147;
        public const int FLARE = 148;
        public const int FLARE_SMOKE = 149;
        /// <summary>
        /// Last constant in declaration order but not the highest value; a new id has to go above
        /// 152 and also clear the extra slot at TOTAL_PARTICLES.
        /// </summary>
        public const int DKICK = 150;

        /// <summary>
        /// This is an index as well as a bound. Named ids fill 0 through 152, and slot 153 (this
        /// value) holds one more effect that has no constant of its own. A new id needs its own
        /// constant, a higher TOTAL_PARTICLES and an assignment in Init. An id at or past the array
        /// length throws IndexOutOfRangeException, and a slot that is never assigned stays null.
        /// </summary>
        public const int TOTAL_PARTICLES = 153;

        /// <summary>
        /// Indexed by the id constants above. The table holds one object per id, so every lookup of
        /// the same id returns that same object until Init runs again, and any state on it is
        /// shared by all users. The field is public and writable, so any code can replace an entry
        /// or the whole array. Before the first Init call it is null, and indexing it throws
        /// NullReferenceException.
        /// </summary>
        public static BaseParticle[] particle;

        /// <summary>
        /// Builds the table in one pass: allocate the array, then assign each slot by its constant.
        /// The order of the assignments does not change the result, since each writes a distinct
        /// index. A slot left out here reads as null, so a lookup of that id gets no object to
        /// call.
        /// </summary>
        public static void Init()
        {
            // The array has one slot more than TOTAL_PARTICLES: 153 + 1 = 154 slots, indexes 0
            // through 153. That leaves room for the extra entry stored at index TOTAL_PARTICLES at
            // the end of Init.
            particle = new BaseParticle[TOTAL_PARTICLES + 1];

            // Each line pairs a constant with a concrete class. The array's element type means
            // every class assigned here must derive from BaseParticle, or the assignment will not
            // compile.
            particle[SMOKE] = new Smoke();
            particle[FIRE] = new Fire();
            particle[HIT] = new Hit();
            particle[BLOOD] = new Blood();
            particle[BLOOD_SPRAY] = new BloodSpray();
            particle[WEAPON] = new Weapon();
            particle[BLOOD_STREAM] = new BloodStream();
            particle[BLOOD_TRAIL] = new BloodTrail();
            particle[BLOOD_SMASH] = new BloodSmash();
            particle[SMOKE_SMASH] = new SmokeSmash();
            particle[SMASH_BIT] = new SmashBit();
            particle[WOOSH] = new Woosh();
            particle[FIREBALL] = new Fireball();
            particle[GARBAGE] = new Garbage();
            particle[SAW] = new Saw();
            particle[GITFLAME] = new GitFlame();
            particle[VOX] = new Vox();
            particle[BAALFIRE] = new BaalFire();
            particle[PICKUP] = new Pickup();
            particle[MSG] = new Message();
            particle[FIRESKULL] = new Fireskull();
            particle[FIRE_SMASH] = new FireSmash();
            // The qualified name particles.glows.Sparkle resolves inside the enclosing namespace
            // CharlieWin.particles. It therefore names
            // CharlieWin.particles.particles.glows.Sparkle, the same namespace one of the using
            // directives imports. The other qualified names below resolve the same way.
            particle[SPARKLE] = new particles.glows.Sparkle();
            particle[MUZZLEFLASH] = new Muzzleflash();
            particle[BULLET] = new Bullet();
            particle[MINIBULLET] = new Minibullet();
            particle[EVILBULLET] = new EvilBullet();
            particle[HOUSE] = new House();
            particle[ROCKET] = new Rocket();
            particle[MONEY] = new Money();
            particle[MONEYMSG] = new MoneyMsg();
            particle[ZAP] = new Zap();
            particle[POISON] = new Poison();
            particle[ACID] = new Acid();
            particle[ACID_FLOOR] = new AcidFloor();
            particle[HIT_MSG] = new HitMsg();
            particle[ACID_SWING] = new AcidSwing();
            particle[POISON_SWING] = new PoisonSwing();
            particle[FIRE_SWING] = new FireSwing();
            particle[RED_GLOW] = new RedGlow();
            particle[GLASS] = new Glass();
            particle[STAINED_GLASS] = new StainedGlass();
            particle[GIF_SPLODE] = new Gifsplode();
            particle[BLOODBIT] = new BloodBit();
            particle[POISON_VOX] = new PoisonVox();

            particle[HEALTH] = new particles.glows.Health();
            particle[SHIELD] = new particles.glows.Shield();
            particle[HEAL_AURA] = new particles.glows.HealAura();
            particle[SHIELD_AURA] = new particles.glows.ShieldAura();
            particle[LONG_ZAP] = new LongZap();
            particle[GITZAP] = new GitZap();
            particle[SPEED_AURA] = new particles.glows.SpeedAura();
            particle[STRENGTH_AURA] = new particles.glows.StrengthAura();
            particle[ACID_SAW] = new AcidSaw();
            particle[BLADE_GARBAGE] = new BladeGarbage();
            particle[ANGLE_ZAP] = new AngleZap();
            particle[ACID_RAIN_FARM] = new AcidRainFarm();
            particle[ACID_CLOUD] = new AcidCloud();
            particle[CYCLONE] = new Cyclone();
            particle[ACID_SPIT] = new AcidSpit();
            particle[ACID_MINI_CLOUD] = new AcidMiniCloud();
            particle[SPLASH] = new Splash();
            particle[SHIPSPRAY] = new ShipSpray();
            particle[WINEGLASS] = new WineGlass();
            particle[DEFERRED] = new Deferred();
            particle[CRIT] = new Crit();
            particle[GIT_ACID_ZAP] = new GitAcidZap();
            // ACID_ZAP (152) is set before ANGLE_ACID_ZAP (151), out of numeric order. This
            // changes nothing, because each line writes its own slot. Both indexes lie under the
            // array length of 154, so neither throws.
            particle[ACID_ZAP] = new AcidZap();
            particle[ANGLE_ACID_ZAP] = new AngleAcidZap();
            particle[BRAIN_BLOOD] = new BrainBlood();
            particle[CAR_CHUCKED] = new CarChucked();
            particle[SHOTTY_BULLET] = new ShottyBullet();
            particle[GLINT] = new particles.glows.Glint();
            particle[WEB] = new Web();
            particle[SOUL_SKULL] = new Soulskull();
            particle[SOUL_FIRE] = new SoulFire();
            particle[POISON_BARF_FARM] = new PoisonBarfFarm();
            particle[SEWAGE] = new Sewage();
            particle[TRIPLE_SAW_FARM] = new TripleSawFarm();
            particle[STEAM] = new Steam();
            particle[BAAL_AFLAME] = new BaalAFlame();
            particle[METEOR] = new particles.specials.Meteor();
            // Constant names and class names do not always match in this table. IMP_SPAWN holds
            // GitImpSpawn, and further down HIT_SELF_FARM holds HitSelfCloud and EYE_FREEZE_FARM
            // holds IceFreezeCloud. The link between id and class exists only in these lines, so
            // trace an effect by its constant rather than by guessing the class from its name.
            particle[IMP_SPAWN] = new GitImpSpawn();
            particle[BIRD_SPIT] = new BirdSpit();
            particle[BUBBLE] = new Bubble();
            particle[BRAIN_LASER] = new BrainLaser();
            particle[ACID_STORM_FARM] = new AcidStormFarm();
            particle[RAINBOW] = new Rainbow();
            particle[RAINBOW_BIT] = new RainbowBit();
            particle[ICE_SMASH] = new IceSmash();
            particle[SOUL_FIRE_SWING] = new SoulFireSwing();
            particle[BLOOD_MIST] = new BloodMist();
            particle[ACID_RAIN_ZAP] = new AcidRainZap();
            particle[MAGIC_BAG] = new particles.specials.MagicBag();
            particle[EVIL_HEAL_AURA] = new particles.glows.EvilHealAura();
            particle[TREASURE_GLINT] = new particles.glows.TreasureGlint();
            particle[SNAPPABLE] = new particles.glows.Snappable();
            particle[FLAMETHROWER] = new FlameThrower();
            particle[POISON_CYCLONE] = new PoisonCyclone();
            particle[SHOCK_RUNE] = new particles.specials.ShockRune();
            particle[QUAKE] = new Quake();
            particle[QUAKE_BIT] = new QuakeBit();
            particle[SAFETY_PIN_SHIELD] = new particles.specials.SafetyPinShield();
            particle[EYE] = new Eye();
            particle[ICE_QUEEN] = new IceQueen();
            particle[HEART] = new particles.pickups.Heart();
            particle[TEPES_NUKE] = new particles.evilproj.TepesNuke();
            particle[TEPES_NUKE_DROP] = new particles.evilproj.TepesNukeDrop();
            particle[VOLCANO] = new particles.evilproj.Volcano();
            particle[VOLCANO_DROP] = new particles.evilproj.VolcanoDrop();
            particle[COMET] = new particles.specials.Comet();
            particle[FLAME_RUNE] = new particles.specials.FlameRune();
            particle[GITICE] = new GitIce();
            particle[FIRE_VOX] = new FireVox();
            particle[BREAKDOWN] = new BreakDown();
            particle[MORTINUKE] = new particles.evilproj.MortiNuke();
            particle[MORTIKILL] = new particles.evilproj.MortiKill();
            particle[MUSIC_NOTE] = new MusicNote();
            particle[POISON_BLADE] = new PoisonBlade();
            particle[CHARGE_BIT] = new ChargeBit();
            particle[CHARGE_ARC] = new ChargeArc();
            particle[DRUM_QUAKE] = new DrumQuake();
            particle[DRUM_QUAKE_BIT] = new DrumQuakeBit();
            particle[CROSSBOW] = new CrossBow();
            particle[CURSED] = new Cursed();
            particle[NAIL] = new Nail();
            particle[ICE_SPIT] = new IceSpit();
            particle[WINDOW_GLASS] = new WindowGlass();
            particle[POISON_POD] = new particles.evilproj.PoisonPod();
            particle[HIT_DELAY] = new HitDelay();
            particle[GAS] = new Gas();
            particle[FACE] = new particles.blood.Face();
            particle[ICE_SPIKE] = new IceSpike();
            particle[MOD_CLOUD] = new ModCloud();
            particle[DRUGS_GAS_FARM] = new DrugsGasFarm();
            // The class assigned here carries a Cloud name while its constant ends in FARM, and
            // the next line does the same. Constant and class names here are not derived from each
            // other.
            particle[HIT_SELF_FARM] = new HitSelfCloud();
            particle[EYE_FREEZE_FARM] = new IceFreezeCloud();
            particle[SPINE_SPIKE] = new particles.evilproj.SpineSpike();
            particle[SPINE_SPIKE_FARM] = new particles.evilproj.SpineSpikeFarm();
            particle[SOUL_SKULL_FARM] = new particles.evilproj.SoulSkullFarm();
            particle[FLESH_SPIKE] = new particles.evilproj.FleshSpike();
            particle[DUPPER] = new DUpper();
            particle[ONE_SKULL] = new OneSkull();
            particle[ICE_VOX] = new IceVox();
            particle[LEECH_VOX] = new LeechVox();
            particle[BLIZZARD_FARM] = new BlizzardFarm();
            particle[BLUE_HEART] = new particles.pickups.BlueHeart();
            particle[BLACK_HEART] = new particles.pickups.BlackHeart();
            particle[ATTACK_POD] = new particles.evilproj.AttackPod();
            particle[HEART_GLOW] = new particles.pickups.HeartGlow();
            particle[FLARE] = new Flare();
            particle[FLARE_SMOKE] = new FlareSmoke();
            // DKICK fills index 150, the last constant in declaration order. The two acid zaps at
            // 151 and 152 were set earlier, so after this line ids 0 through 152 all have an
            // entry.
            particle[DKICK] = new DKick();
            // No id constant has the value 153, so this entry is reached by indexing with
            // TOTAL_PARTICLES. Raising TOTAL_PARTICLES moves this entry to the new last index.
            particle[TOTAL_PARTICLES] = new SmokeVox();
        }
    }
}
