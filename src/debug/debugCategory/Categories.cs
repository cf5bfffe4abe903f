/*
 * Defines the debug menu categories that PlayerDebug draws and acts on. The base class holds a
 * title and a map from option key to display label. Each subclass constructor creates that map and
 * fills it with keys 0, 1, 2 and so on, in order. Global and player categories name their keys
 * with constants that PlayerDebug.Click also switches on. For the map, enemy and weapon
 * categories, Click uses either the key alone or the label text as a lookup name, so those strings
 * are data, not just captions.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

using CharlieWin;
using CharlieWin.map;
using CharlieWin.draw;
using CharlieWin.text;

namespace CharlieWin.debug.debugCategory
{
    /// <summary>
    /// Base for a menu category. debugOptions stays null until a subclass constructor assigns it,
    /// so AddOption has to come after that.
    /// </summary>
    public class DebugCategory
    {
        public string title;
        /// <summary>
        /// Option key to label. StringBuilder values are passed straight to the text drawer, and
        /// enemy and weapon labels are turned back into lookup names with ToString.
        /// </summary>
        public Dictionary<int, StringBuilder> debugOptions;

        public virtual void AddOption(int i, string s)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so each key can be added
            // only once per category.
            debugOptions.Add(i, new StringBuilder(s));
        }


    }

    /// <summary>
    /// Options for the global toggles. Click handles this category as index 5.
    /// </summary>
    public class GlobalStuff : DebugCategory
    {

        /// <summary>
        /// Each constant is both this option's key and a case label in Click, so renumbering
        /// changes both the menu position and the action.
        /// </summary>
        public const int MOTION_BLUR = 0;
        public const int BLOOM = 1;
        public const int VIDRECORD = 2;
        public const int GLOWS = 3;
        public const int LEAVES = 4;
        public const int GODMODE = 5;
        public const int VIDRECORDTYPE = 6;
        public const int STEPMODE = 7;
        public const int HIDEHUD = 8;
        public const int EXCITECAM = 9;

        public GlobalStuff()
        {
            title = "Global stuff";
            debugOptions = new Dictionary<int, StringBuilder>();

            AddOption(MOTION_BLUR, "Motion Blur");
            AddOption(BLOOM, "Bloom");
            AddOption(VIDRECORD, "Vid Record");
            AddOption(GLOWS, "Glows");
            AddOption(LEAVES, "Leaves");
            AddOption(GODMODE, "Godmode");
            AddOption(VIDRECORDTYPE, "Vid Record Type");
            AddOption(STEPMODE, "Step Mode");
            AddOption(HIDEHUD, "Hide HUD");
            AddOption(EXCITECAM, "ExciteCam!");
        }
    }

    /// <summary>
    /// Keys are what Click passes to DebugMapJump, and the labels are only displayed.
    /// </summary>
    public class MapJump : DebugCategory
    {
        public MapJump()
        {
            title = "Map Jump";
            debugOptions = new Dictionary<int, StringBuilder>();

            AddOption(0, "internet");
            AddOption(1, "pdemo1");
            AddOption(2, "cult");
            AddOption(3, "livedevil0");
            AddOption(4, "cem");
            AddOption(5, "bar");
            AddOption(6, "hell1");
            AddOption(7, "castletop");
            AddOption(8, "fortress");
            AddOption(9, "castleboat3");
            AddOption(10, "dojo");
            AddOption(11, "barnring");
            AddOption(12, "beach");
            AddOption(13, "castle2");
            AddOption(14, "tatshop");
            AddOption(15, "castletat");
            AddOption(16, "malltat");
            AddOption(17, "cavetat");
            AddOption(18, "shiptat");
            AddOption(19, "beachcliffs");
            AddOption(20, "birdemic");
            AddOption(21, "surf");
            AddOption(22, "asylum4");
            AddOption(23, "park");
            AddOption(24, "pets");
            AddOption(25, "church");
            AddOption(26, "castle");
            AddOption(27, "sawed");
            AddOption(28, "alley");
            AddOption(29, "fastfood");
            AddOption(30, "ring");
            AddOption(31, "construction");
            AddOption(32, "woodruins");
            AddOption(33, "woodshame4");
            AddOption(34, "woodshame0");
            AddOption(35, "cdshop");
            AddOption(36, "groceryfront");
            AddOption(37, "livedevil1");
            AddOption(38, "opera");
            AddOption(39, "dyeshop");
            AddOption(40, "grocerywarein");
            AddOption(41, "evilstreet");
            AddOption(42, "cave");
            AddOption(43, "sewer");
            AddOption(44, "forest");
            AddOption(45, "castleboat1");
            AddOption(46, "moat");
            AddOption(47, "mall");
            AddOption(48, "ship0");
            AddOption(49, "oceanin");
            AddOption(50, "flesh0");
            AddOption(51, "hotel");
            AddOption(52, "coffee");
            AddOption(53, "burned");
            AddOption(54, "brooms");
            AddOption(55, "battle");
            AddOption(56, "homehall");
            AddOption(57, "mashup");
            AddOption(58, "barfront");
            AddOption(59, "asylumyard");
            AddOption(60, "club");
        }
    }

    /// <summary>
    /// Player-side actions, handled by Click as category 0. Keys run from 0 to 24 without gaps, so
    /// the cursor reaches each one.
    /// </summary>
    public class PlayerStuff : DebugCategory
    {
        /// <summary>
        /// Each constant is both the menu key and a Click case label.
        /// </summary>
        public const int MAX_HP = 0;
        public const int RANDOM_ITEMS = 1;
        public const int SPAWN_CRATE = 2;
        public const int SPAWN_SNAPPABLE = 3;
        public const int MONEY = 4;
        public const int BODYPARTS = 5;
        public const int MAGIC = 6;
        public const int RANDOM_RELIC = 7;
        public const int SQUIDDLUS_TEST = 8;
        public const int ADD_FOLLOWER = 9;
        public const int LEVEL_UP = 10;
        public const int TEST_COMBO = 11;
        public const int START_CREDITS = 12;
        public const int SHOW_FLAGS = 13;
        public const int KILL_ME = 14;
        public const int SPAWN_BARREL = 15;
        public const int SPAWN_ACID_BARREL = 16;
        public const int SPAWN_HEART = 17;
        public const int RANDOM_ITEM = 18;
        public const int PLAYTHROUGH = 19;
        public const int ACHIEVEMENT = 20;
        public const int UBERCHEAT = 21;
        public const int ALL_RELICS = 22;
        public const int GAMER_PIC_CHIEVEMENT = 23;
        public const int AVATAR_AWARD_CHIEVEMENT = 24;

        public PlayerStuff()
        {
            title = "Player stuff";
            debugOptions = new Dictionary<int, StringBuilder>();

            AddOption(MAX_HP, "Max HP");
            AddOption(RANDOM_ITEMS, "Random Inventory");
            AddOption(SPAWN_CRATE, "Spawn Crate");
            AddOption(SPAWN_SNAPPABLE, "Spawn Snappable");
            AddOption(MONEY, "Money");
            AddOption(BODYPARTS, "Bodyparts");
            AddOption(MAGIC, "Magic!");
            AddOption(RANDOM_RELIC, "Random Relic");
            AddOption(SQUIDDLUS_TEST, "squ.iddl.us Test");
            AddOption(ADD_FOLLOWER, "Add Follower");
            AddOption(LEVEL_UP, "Level Up");
            AddOption(TEST_COMBO, "Combo test");
            AddOption(START_CREDITS, "Start Credits");
            AddOption(SHOW_FLAGS, "Show Flags");
            AddOption(KILL_ME, "Kill Me");
            AddOption(SPAWN_BARREL, "Spawn Barrel");
            AddOption(SPAWN_ACID_BARREL, "Spawn Acid Barrel");
            AddOption(SPAWN_HEART, "Spawn Heart");
            AddOption(RANDOM_ITEM, "Random Item");
            AddOption(PLAYTHROUGH, "Playthrough");
            AddOption(ACHIEVEMENT, "Achievement");
            AddOption(UBERCHEAT, "Ubercheat");
            AddOption(ALL_RELICS, "All Relics");
            AddOption(GAMER_PIC_CHIEVEMENT, "Gamer picchievement");
            AddOption(AVATAR_AWARD_CHIEVEMENT, "Avatar awardchievement");
        }
    }

    /// <summary>
    /// Each label is passed as written to Bucket.MakeMonster when chosen. Click also matches the
    /// label "boatman" to reposition that monster after spawning.
    /// </summary>
    public class Spawnemy : DebugCategory
    {
        public Spawnemy()
        {
            title = "Spawnemy";
            debugOptions = new Dictionary<int, StringBuilder>();

            AddOption(0, "potato");
            AddOption(1, "eggsuit");
            AddOption(2, "bus");
            AddOption(3, "jellymech");
            AddOption(4, "scarecrow");
            AddOption(5, "one");
            AddOption(6, "two");
            AddOption(7, "bodypile");
            AddOption(8, "bandages");
            AddOption(9, "boatman");
            AddOption(10, "doll");
            AddOption(11, "landshark");
            AddOption(12, "pirate");
            AddOption(13, "swat");
            AddOption(14, "linus");
            AddOption(15, "ogre");
            AddOption(16, "spider");
            AddOption(17, "mother");
            AddOption(18, "fpirate");
            AddOption(19, "beastie");
            AddOption(20, "elitezom");
            AddOption(21, "elitehockey");
            AddOption(22, "eliteswampie");
            AddOption(23, "guts");
            AddOption(24, "burger");
            AddOption(25, "zomcop");
            AddOption(26, "witchdoctor");
            AddOption(27, "brainder");
            AddOption(28, "mummer");
            AddOption(29, "darkpriest");
            AddOption(30, "tepes");
            AddOption(31, "circe");
            AddOption(32, "baal");
            AddOption(33, "mortighost");
            AddOption(34, "hazmat");
            AddOption(35, "impstool");
            AddOption(36, "idol");
            AddOption(37, "slender");
            AddOption(38, "babe");
            AddOption(39, "cultie");
            AddOption(40, "wretch");
            AddOption(41, "icky");
            AddOption(42, "phantom");
            AddOption(43, "darkphantom");
            AddOption(44, "dollspider");
            AddOption(45, "shocked");
            AddOption(46, "wight");
            AddOption(47, "bull");
            AddOption(48, "zombienurse");
            AddOption(49, "butcher");
            AddOption(50, "vlad");
            AddOption(51, "vampbabe");
            AddOption(52, "rat");
            AddOption(53, "fleshbeast");
            AddOption(54, "smockula");
            AddOption(55, "mermer");
            AddOption(56, "bossvan");
            
        }
    }

    /// <summary>
    /// Each label is passed to Game1.weapons.GetWeapon. A name it does not know returns -1, and
    /// nothing is spawned.
    /// </summary>
    public class SpawnWeapon : DebugCategory
    {
        public SpawnWeapon()
        {
            title = "Spawn Weapon";
            debugOptions = new Dictionary<int, StringBuilder>();
            AddOption(0, "flaregun");
            AddOption(1, "nailgun");
            AddOption(2, "shotty");
            AddOption(3, "rpg");
            AddOption(4, "circlesaw");
            AddOption(5, "katana");
            AddOption(6, "propane");
            AddOption(7, "ak47");
            AddOption(8, "grenade");
            AddOption(9, "hammer");
            AddOption(10, "fireaxe");
            AddOption(11, "bomb");
            AddOption(12, "maul");
            AddOption(13, "pistol");
            AddOption(14, "smg");
            AddOption(15, "rifle");
            AddOption(16, "xbow");
            AddOption(17, "assault");
            AddOption(18, "flamethrower");
            AddOption(19, "speargun");
        }
    }
}
