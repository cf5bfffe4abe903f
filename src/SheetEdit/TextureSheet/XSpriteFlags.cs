/*
 * Numbers the sprite codes of a texture sheet and names the map codes for display. XSpriteFlags
 * holds two sets that both start at 0, character codes FLAGS_ 0 to 5 and map codes MAP_FLAGS_ 0 to
 * 85, so a value only has meaning within its own set. XSprite is a field bag for one sprite, and
 * most of its FLAG_ constants reuse map code values. Populate must run before strList is read, and
 * it lays the names out so that each map code is its own index.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;

namespace SheetEdit.TextureSheet
{
    /// <summary>
    /// All fields are public, there is no behaviour, and each field starts at its type default: an
    /// empty rectangle, zero vectors, a null name, and flags 0, the value of both FLAGS_NONE and
    /// MAP_FLAGS_NONE.
    /// </summary>
    public class XSprite
    {
        public Rectangle srcRect;
        public Vector2 origin;
        public string name;
        /// <summary>
        /// The codes are consecutive numbers, not bits, so OR-ing two of them gives another code
        /// instead of both: 14 | 15 is 15, which is FLAG_BACK_BASE.
        /// </summary>
        public int flags;
        public int char_ref;
        public Vector3 cVec;

        /// <summary>
        /// World map flags. The base flags push later segs back as the layer bumps do (14, 15,
        /// 16), the animations share the Worldmap codes of XSpriteFlags (34 to 45), and the
        /// collision and hazard markers follow on after MAP_FLAGS_CANDLE so they meet no level
        /// flag.
        /// </summary>
        public const int FLAG_BACK_BASE_BUSH = XSpriteFlags.MAP_FLAGS_LAYERBUMP;
        /// <summary>
        /// Being const, each alias is the XSpriteFlags value itself, so renumbering a map code
        /// renumbers its alias too.
        /// </summary>
        public const int FLAG_BACK_BASE = XSpriteFlags.MAP_FLAGS_4XLAYERBUMP;
        public const int FLAG_BACK_BASE_FULL = XSpriteFlags.MAP_FLAGS_8XLAYERBUMP;
        /// <summary>
        /// Alias names differ from the map names they copy, and strList shows an alias by its map
        /// name: FLAG_SPIN, 38, reads as "Worldmap Scene Light".
        /// </summary>
        public const int FLAG_WAVE_BACK = XSpriteFlags.MAP_FLAGS_WORLDMAP_GROUND;
        public const int FLAG_BOUNCE_UP_DOWN = XSpriteFlags.MAP_FLAGS_WORLDMAP_SCENE;
        public const int FLAG_BOUNCE = XSpriteFlags.MAP_FLAGS_WORLDMAP_SCENE_BOUNCY;
        public const int FLAG_SHAKE = XSpriteFlags.MAP_FLAGS_WORLDMAP_SCENE_SWAY;
        public const int FLAG_SPIN = XSpriteFlags.MAP_FLAGS_WORLDMAP_SCENE_LIGHT;
        public const int FLAG_SPIN_SLIGHT = XSpriteFlags.MAP_FLAGS_WORLDMAP_SCENE_PLIGHT;
        public const int FLAG_SPRINKLES = XSpriteFlags.MAP_FLAGS_WORLDMAP_SCENE_FIRE;
        public const int FLAG_FADE = XSpriteFlags.MAP_FLAGS_WORLDMAP_DARKNESS;
        /// <summary>
        /// MAP_FLAGS_WORLDMAP_NODE, 42, has no alias, so the run from FLAG_WAVE_BACK to
        /// FLAG_TWINKLE_SLOW skips one value.
        /// </summary>
        public const int FLAG_TWINKLE = XSpriteFlags.MAP_FLAGS_WORLDMAP_WATER;
        public const int FLAG_SLIDE = XSpriteFlags.MAP_FLAGS_WORLDMAP_WATER2;
        public const int FLAG_TWINKLE_SLOW = XSpriteFlags.MAP_FLAGS_WORLDMAP_SHIP;
        /// <summary>
        /// From here the values are literals running from 86 up to 104 in steps of one. strList has
        /// only 86 entries, indices 0 to 85, so strList[86] and above throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public const int FLAG_PASS_THROUGH = 86;
        public const int FLAG_PASS_THROUGH_DOWN = 87;
        public const int FLAG_PASS_THROUGH_LEFT = 88;
        public const int FLAG_PASS_THROUGH_RIGHT = 89;
        public const int FLAG_PASS_THROUGH_UP_DOWN = 90;
        public const int FLAG_DANGEROUS = 91;
        public const int FLAG_DANGEROUS_GAP = 92;
        public const int FLAG_SPIKES_LARGE = 93;
        public const int FLAG_SPIKES_MEDIUM = 94;
        public const int FLAG_SPIKES_SMALL = 95;
        public const int FLAG_SPIKES_CROSS = 96;
        public const int FLAG_BLOCKING_ONEWAY = 97;
        public const int FLAG_BLOCKING_ONEWAY_CRATE = 98;
        public const int FLAG_SLOPE_45DEG = 99;
        public const int FLAG_SLOPE_10_SHORT = 100;
        public const int FLAG_SLOPE_10_LONG = 101;
        public const int FLAG_SLOPE_30DEG = 102;
        /// <summary>
        /// 104 is the highest code in either class; a further code would start at 105.
        /// </summary>
        public const int FLAG_BACK_ZELDA = 103;
        public const int FLAG_BACK_ZELDA_SMALL = 104;
    }

    public class XSpriteFlags
    {
        /// <summary>
        /// Character codes 1 to 5 share values with MAP_FLAGS_GL_WHITE to MAP_FLAGS_GL_BLUE, so
        /// strList[2] is "GL_Yellow", not a character name.
        /// </summary>
        public const int FLAGS_NONE = 0;
        public const int FLAGS_CHARLIE = 1;
        public const int FLAGS_LESTER = 2;
        public const int FLAGS_TOMMY = 3;
        public const int FLAGS_REX = 4;
        public const int FLAGS_KELLY = 5;
        /// <summary>
        /// Map codes run from 0 to 85 without gaps, and each value is the index of its name in
        /// strList. A new map code must take the next value and have its name added last in
        /// Populate, or every later name shifts by one; XSprite already uses 86 to 104.
        /// </summary>
        public const int MAP_FLAGS_NONE = 0;
        /// <summary>
        /// Three colour groups keep one order, White, Yellow, Red, Green, Blue, Purple: GL at 1 to
        /// 6, FL at 7 to 12 and SL at 49 to 54, with SL_STROBE after them at 55.
        /// </summary>
        public const int MAP_FLAGS_GL_WHITE = 1;
        public const int MAP_FLAGS_GL_YELLOW = 2;
        public const int MAP_FLAGS_GL_RED = 3;
        public const int MAP_FLAGS_GL_GREEN = 4;
        public const int MAP_FLAGS_GL_BLUE = 5;
        public const int MAP_FLAGS_GL_PURPLE = 6;
        public const int MAP_FLAGS_FL_WHITE = 7;
        public const int MAP_FLAGS_FL_YELLOW = 8;
        public const int MAP_FLAGS_FL_RED = 9;
        public const int MAP_FLAGS_FL_GREEN = 10;
        public const int MAP_FLAGS_FL_BLUE = 11;
        public const int MAP_FLAGS_FL_PURPLE = 12;
        public const int MAP_FLAGS_COLLIDABLE = 13;
        public const int MAP_FLAGS_LAYERBUMP = 14;
        public const int MAP_FLAGS_4XLAYERBUMP = 15;
        public const int MAP_FLAGS_8XLAYERBUMP = 16;
        public const int MAP_FLAGS_FIREGLOB = 17;
        public const int MAP_FLAGS_FIRELAKE = 18;
        public const int MAP_FLAGS_FIRELIGHT = 19;
        public const int MAP_FLAGS_FIRESPARKS = 20;
        public const int MAP_FLAGS_FOG = 21;
        public const int MAP_FLAGS_REDGLOW = 22;
        public const int MAP_FLAGS_STREETLIGHT = 23;
        public const int MAP_FLAGS_RAMP = 24;
        public const int MAP_FLAGS_SCROLLING = 25;
        public const int MAP_FLAGS_NOSCROLLING = 26;
        public const int MAP_FLAGS_CARTWIN = 27;
        public const int MAP_FLAGS_TATTOO_LEAVES = 28;
        public const int MAP_FLAGS_TATTOO_FLOWER = 29;
        public const int MAP_FLAGS_TATTOO_SPIN = 30;
        public const int MAP_FLAGS_TATTOO_WINGS = 31;
        public const int MAP_FLAGS_TATTOO_SWALLOW = 32;
        public const int MAP_FLAGS_TATTOO_FLAGLE = 33;
        public const int MAP_FLAGS_WORLDMAP_GROUND = 34;
        public const int MAP_FLAGS_WORLDMAP_SCENE = 35;
        public const int MAP_FLAGS_WORLDMAP_SCENE_BOUNCY = 36;
        public const int MAP_FLAGS_WORLDMAP_SCENE_SWAY = 37;
        public const int MAP_FLAGS_WORLDMAP_SCENE_LIGHT = 38;
        public const int MAP_FLAGS_WORLDMAP_SCENE_PLIGHT = 39;
        public const int MAP_FLAGS_WORLDMAP_SCENE_FIRE = 40;
        public const int MAP_FLAGS_WORLDMAP_DARKNESS = 41;
        public const int MAP_FLAGS_WORLDMAP_NODE = 42;
        public const int MAP_FLAGS_WORLDMAP_WATER = 43;
        public const int MAP_FLAGS_WORLDMAP_WATER2 = 44;
        public const int MAP_FLAGS_WORLDMAP_SHIP = 45;
        public const int MAP_FLAGS_FLAG_SCROLL = 46;
        public const int MAP_FLAGS_SCROLL_LIM = 47;
        public const int MAP_FLAGS_CROWD = 48;
        public const int MAP_FLAGS_SL_WHITE = 49;
        public const int MAP_FLAGS_SL_YELLOW = 50;
        public const int MAP_FLAGS_SL_RED = 51;
        public const int MAP_FLAGS_SL_GREEN = 52;
        public const int MAP_FLAGS_SL_BLUE = 53;
        public const int MAP_FLAGS_SL_PURPLE = 54;
        public const int MAP_FLAGS_SL_STROBE = 55;
        public const int MAP_FLAGS_SIGN_SWAY = 56;
        public const int MAP_FLAGS_DARKLIGHT = 57;
        public const int MAP_FLAGS_FAST_SCROLL = 58;
        /// <summary>
        /// WATER, 59, and WATER_2, 62, are separate values from WORLDMAP_WATER, 43, and
        /// WORLDMAP_WATER2, 44, though their strList names are close: "water" and "water2" against
        /// "Worldmap Water" and "Worldmap Water2".
        /// </summary>
        public const int MAP_FLAGS_WATER = 59;
        public const int MAP_FLAGS_CURRENT = 60;
        public const int MAP_FLAGS_MOAT = 61;
        public const int MAP_FLAGS_WATER_2 = 62;
        public const int MAP_FLAGS_WATERFALLS = 63;
        public const int MAP_FLAGS_WATERFALL_DOWN = 64;
        public const int MAP_FLAGS_SPIKES_LEFT = 65;
        public const int MAP_FLAGS_SPIKES_RIGHT = 66;
        public const int MAP_FLAGS_SHOCK_SOURCE = 67;
        public const int MAP_FLAGS_FLAME_SOURCE = 68;
        public const int MAP_FLAGS_ZAP_LEFT = 69;
        public const int MAP_FLAGS_ZAP_RIGHT = 70;
        public const int MAP_FLAGS_H_SPIKES_LEFT = 71;
        public const int MAP_FLAGS_H_SPIKES_RIGHT = 72;
        public const int MAP_FLAGS_SEWAGE_BLAST = 73;
        public const int MAP_FLAGS_STEAM = 74;
        public const int MAP_FLAGS_BACK_LAYER = 75;
        public const int MAP_FLAGS_MID_BACK_LAYER = 76;
        public const int MAP_FLAGS_RUNE = 77;
        /// <summary>
        /// MAP_TRIP_TREE lacks the MAP_FLAGS_ prefix but still sits in the sequence at 78, named
        /// "Triptree".
        /// </summary>
        public const int MAP_TRIP_TREE = 78;
        public const int MAP_FLAGS_PLAT = 79;
        public const int MAP_FLAGS_BLOOD = 80;
        public const int MAP_FLAGS_GLOW_FLOOR = 81;
        public const int MAP_FLAGS_INTERNET_PLAT = 82;
        public const int MAP_FLAGS_INTERNET_STREAM = 83;
        public const int MAP_FLAGS_FILM_FLICKER = 84;
        /// <summary>
        /// 85 is the last map code and the last strList index.
        /// </summary>
        public const int MAP_FLAGS_CANDLE = 85;

        /// <summary>
        /// Null until Populate runs; after that, strList[n] names map code n, so strList[23] is
        /// "Streetlight".
        /// </summary>
        public static List<string> strList;

        /// <summary>
        /// Each call builds a new list and assigns it, so calling twice leaves 86 entries, not 172;
        /// a caller that kept the old list keeps the old list.
        /// </summary>
        internal static void Populate()
        {
            strList = new List<string>();
            // The order of these calls is the code order: the nth Add names map code n, starting
            // with "None" at 0.
            strList.Add("None");
            strList.Add("GL_White");
            strList.Add("GL_Yellow");
            strList.Add("GL_Red");
            strList.Add("GL_Green");
            strList.Add("GL_Blue");
            strList.Add("GL_Purple");
            strList.Add("FL_White");
            strList.Add("FL_Yellow");
            strList.Add("FL_Red");
            strList.Add("FL_Green");
            strList.Add("FL_Blue");
            strList.Add("FL_Purple");
            strList.Add("Collidable");
            strList.Add("Layerbump");
            strList.Add("4X Layerbump");
            strList.Add("8X Layerbump");
            strList.Add("Fire Glob");
            strList.Add("Fire Lake");
            strList.Add("Firelight");
            strList.Add("Firesparks");
            strList.Add("Fog");
            strList.Add("Redglow");
            strList.Add("Streetlight");
            strList.Add("Ramp");
            strList.Add("Scrolling");
            strList.Add("NoScrolling");
            strList.Add("CartWin");
            strList.Add("Tattoo Leaves");
            strList.Add("Tattoo Flower");
            strList.Add("Tattoo Spin");
            strList.Add("Tattoo Wing");
            strList.Add("Tattoo Swallow");
            strList.Add("Tattoo Flagle");
            // Indices 34 to 45 also name XSprite's animation aliases, which reuse these values.
            strList.Add("Worldmap Ground");
            strList.Add("Worldmap Scene");
            strList.Add("Worldmap Scene Bouncy");
            strList.Add("Worldmap Scene Sway");
            strList.Add("Worldmap Scene Light");
            strList.Add("Worldmap Scene PLight");
            strList.Add("Worldmap Scene Fire");
            strList.Add("Worldmap Darkness");
            strList.Add("Worldmap Node");
            strList.Add("Worldmap Water");
            strList.Add("Worldmap Water2");
            strList.Add("Worldmap Ship");
            strList.Add("FlagScroll");
            strList.Add("ScrollLim");
            strList.Add("Crowd");
            strList.Add("SL_White");
            strList.Add("SL_Yellow");
            strList.Add("SL_Red");
            strList.Add("SL_Green");
            strList.Add("SL_Blue");
            strList.Add("SL_Purple");
            strList.Add("SL_Strobe");
            strList.Add("Sign Sway");
            strList.Add("Dark Light");
            strList.Add("Fast Scroll");
            // Names 59 to 62 are lower case, unlike most entries; only their index ties them to a
            // code.
            strList.Add("water");
            strList.Add("current");
            strList.Add("moat");
            strList.Add("water2"); 
            strList.Add("WATERFALLS");
            strList.Add("Waterfalldown");
            strList.Add("Spikes Left");
            strList.Add("Spikes Right");
            strList.Add("Shock Source");
            strList.Add("Flame Source");
            strList.Add("Zap Left");
            strList.Add("Zap Right");
            strList.Add("H Spikes Left");
            strList.Add("H Spikes Right");
            strList.Add("Sewage Blast");
            strList.Add("Steam");
            strList.Add("BackLayer");
            strList.Add("MidBackLayer");
            strList.Add("Rune");
            strList.Add("Triptree");
            strList.Add("Platform");
            strList.Add("Blood");
            strList.Add("Glowfloor");
            strList.Add("Internetplat");
            strList.Add("Internetstream");
            strList.Add("Film flicker");
            // Index 85 is the last entry, and no names are added for XSprite's codes 86 to 104.
            strList.Add("Candle");
        }
    }
}
