/*
 * Turns one line of level-script text into a numeric command code plus an array of typed
 * arguments, so later code can act on the line without parsing the text again. The constructor
 * does all the parsing. A line that starts with '#' becomes a TAG holding the rest of the line.
 * Any other line is split on single spaces, and its first word is matched case-sensitively against
 * a fixed set of keywords. Tokens at fixed positions after that word are wrapped as sParam or
 * iParam objects, in the order the chosen command expects.
 */
using System;


namespace CharlieWin.map.script
{
    /// <summary>
    /// Pairs one command code with its arguments. For each command, the constructor's switch fixes
    /// how many entries param gets and which kind each entry is, so code that reads param[n] for a
    /// given command has to match that case. For example, as the constructor builds it,
    /// COMMAND_MONSTER has four entries, with text at positions 0 and 3 and iParam values at 1 and
    /// 2.
    /// </summary>
    public class ScriptLine
    {
        /// <summary>
        /// The codes are the distinct integers 0 through 212 with no gaps. The keyword that selects
        /// each code is written in the constructor's switch, and it does not always read like the
        /// constant's name, so search the switch by constant rather than by keyword when changing
        /// one.
        /// </summary>
        public const int COMMAND_MAKE_BUCKET = 0;
        public const int COMMAND_ADD_BUCKET = 1;
        public const int COMMAND_X_LIM = 2;
        public const int COMMAND_BUCKET_WAIT = 3;
        /// <summary>
        /// Built from 'endlevel' with one text argument. 'wendlevel' gives the separate code
        /// COMMAND_W_END_LEVEL (94) with the same argument shape, so code that handles one of them
        /// does not handle the other for free.
        /// </summary>
        public const int COMMAND_END_LEVEL = 4;
        public const int COMMAND_XHOLD = 5;
        /// <summary>
        /// Its script line carries four arguments after the keyword: text, two iParam values, then
        /// text again. The 'monster' case in the constructor has a traced example.
        /// </summary>
        public const int COMMAND_MONSTER = 6;
        public const int COMMAND_WAIT = 7;
        public const int COMMAND_FLAG_WAIT = 8;
        public const int COMMAND_KILL_BUCKET = 9;
        public const int COMMAND_SLOW = 10;
        public const int COMMAND_HIGHWAY = 11;
        public const int COMMAND_GET_IN_CARS = 12;
        public const int COMMAND_GET_OUT_CARS = 13;
        public const int COMMAND_SUPER_HIGHWAY = 14;
        public const int COMMAND_XIT = 15;
        public const int COMMAND_RAIN = 16;
        public const int COMMAND_ASCEND = 17;
        public const int COMMAND_GET_IN_BROOMS = 18;
        /// <summary>
        /// Set by 'setflag' with one text argument. This is a different code from
        /// COMMAND_SET_GLOBAL_FLAG (132), which two other keywords produce.
        /// </summary>
        public const int COMMAND_SASQUATCH = 19;
        public const int COMMAND_GET_IN_CARTS = 20;
        public const int COMMAND_TRUCK_CHASE = 21;
        public const int COMMAND_START_SKATE_DEF = 22;
        public const int COMMAND_SKATE = 23;
        public const int COMMAND_END_SKATE_DEF = 24;
        public const int COMMAND_PREV_LEVEL = 25;
        public const int COMMAND_BACKGROUND = 26;
        public const int COMMAND_FUNLEASHED = 27;
        public const int COMMAND_SET_FLAG = 28;
        public const int COMMAND_CASTLE_CRASH = 29;
        public const int COMMAND_BIRDEMIC = 30;
        public const int COMMAND_BOSS = 31;
        public const int COMMAND_TRANS_WAIT = 32;
        public const int COMMAND_ACTIVATOR = 33;
        public const int COMMAND_SHOPS_OFF = 34;
        public const int COMMAND_SHOPS_ON = 35;
        public const int COMMAND_MOAT = 36;
        public const int COMMAND_SURF = 37;
        public const int COMMAND_SHIP = 38;
        public const int COMMAND_SHIPGO = 39;
        public const int COMMAND_BROOMDOWN = 40;
        public const int COMMAND_BROOMUP = 41;
        public const int COMMAND_MORTIMODE = 42;
        public const int COMMAND_CABINMODE = 43;
        public const int COMMAND_MUSIC = 44;
        public const int COMMAND_POPIN = 45;
        public const int COMMAND_SETMUSIC = 46;
        public const int COMMAND_MUSICOFF = 47;
        public const int COMMAND_RAINOFF = 48;
        public const int COMMAND_MASHUPMODE = 49;
        public const int COMMAND_NOMUSIC = 50;
        public const int COMMAND_TRAPDOOR = 51;
        public const int COMMAND_ALTLEVEL = 52;
        public const int COMMAND_HIDECARS = 53;
        public const int COMMAND_CARNADO = 54;
        public const int COMMAND_QUIETXHOLD = 55;
        public const int COMMAND_GLOWS = 56;
        public const int COMMAND_LEAVES = 57;
        public const int COMMAND_GLOWSOFF = 58;
        public const int COMMAND_LEAVESOFF = 59;
        public const int COMMAND_SHARKSHOOTER = 60;
        public const int COMMAND_LEFT_EXIT = 61;
        public const int COMMAND_LEFT_MID_EXIT = 62;
        public const int COMMAND_LEFT_CHECK = 63;
        /// <summary>
        /// The keyword that selects this code is 'birdemicfastforward', spelled in full. Renaming
        /// the constant does not change which script word reaches it.
        /// </summary>
        public const int COMMAND_LEFT_END = 64;
        public const int COMMAND_MID_CHECK = 65;
        public const int COMMAND_MID_END = 66;
        public const int COMMAND_KILL_ACTORS = 67;
        public const int COMMAND_SET_CLEAR = 68;
        public const int COMMAND_CLEAR_CHECK = 69;
        public const int COMMAND_CLEAR_END = 70;
        /// <summary>
        /// Selected by the bare word 'end' with no arguments. COMMAND_END_LEVEL (4) and
        /// COMMAND_W_END_LEVEL (94) are separate codes, and each of those needs a text argument.
        /// </summary>
        public const int COMMAND_END = 71;
        public const int COMMAND_KILL_SMASHABLES = 72;
        public const int COMMAND_BIRDEMIC_FASTFOWARD = 73;
        public const int COMMAND_FASTFORWARD = 74;
        public const int COMMAND_SEAMONSTER = 75;
        public const int COMMAND_CAMSPOT = 76;
        public const int COMMAND_CAM_CLOTHES = 77;
        public const int COMMAND_CAM_HAT = 78;
        public const int COMMAND_CAM_GLOVES = 79;
        /// <summary>
        /// The three 'E' codes (80 to 82) are reached by the keywords 'camclothes2', 'camhat2' and
        /// 'camgloves2', not by any word containing an E. Each carries two iParam arguments, like
        /// the plain cam codes 77 to 79.
        /// </summary>
        public const int COMMAND_CAM_ECLOTHES = 80;
        public const int COMMAND_CAM_EHAT = 81;
        public const int COMMAND_CAM_EGLOVES = 82;
        public const int COMMAND_CAM_CASH = 83;
        public const int COMMAND_CAM_FOLLOWERS = 84;
        public const int COMMAND_CEILING = 85;
        public const int COMMAND_DRIPS = 86;
        public const int COMMAND_LEFTYCHANGE = 87;
        public const int COMMAND_RIGHTYCHANGE = 88;
        public const int COMMAND_ACTIVATEXY = 89;
        public const int COMMAND_RMONSTER = 90;
        public const int COMMAND_IFGLOBALTRUEGOTO = 91;
        /// <summary>
        /// Falls in the middle of the numbering, but no keyword in the switch selects it. Only a
        /// line whose first character is '#' gets this code, with the text after the '#' as its
        /// single argument.
        /// </summary>
        public const int TAG = 92;
        public const int COMMAND_IFGLOBALFALSEGOTO = 93;
        public const int COMMAND_W_END_LEVEL = 94;
        public const int COMMAND_DEFEATED_ESCAPE = 95;
        public const int COMMAND_DEFEATED_LIE = 96;
        public const int COMMAND_THUNDER = 97;
        public const int COMMAND_THUNDER_OFF = 98;
        public const int COMMAND_SINGER_SLAM = 99;
        public const int COMMAND_BRIDGE_FALL = 100;
        public const int COMMAND_GROCERY_FRONT_MODE = 101;
        public const int COMMAND_HOP_IN = 102;
        /// <summary>
        /// Distinct from COMMAND_KILL_SMASHABLES (72). 'killallsmashables' and 'killsmashables' are
        /// separate switch labels, and neither takes arguments.
        /// </summary>
        public const int COMMAND_KILL_ALL_SMASHABLES = 103;
        public const int COMMAND_MOTHER_CHOMP = 104;
        public const int COMMAND_FUNLEASHEDFASTFORWARD = 105;
        public const int COMMAND_NPC = 106;
        public const int COMMAND_BOAT_START = 107;
        public const int COMMAND_BOAT_RIDE = 108;
        public const int COMMAND_BOAT_IN = 109;
        public const int COMMAND_GROCERY_LIGHTS = 110;
        public const int COMMAND_GROCERY_LIGHTS_ON = 111;
        /// <summary>
        /// Selected by the keyword 'cartkillers', which lacks the 'grocery' prefix that
        /// 'grocerylights', 'groceryghost' and the other grocery keywords have.
        /// </summary>
        public const int COMMAND_GROCERY_CART_KILLERS = 112;
        public const int COMMAND_CAR_CRASH_1 = 113;
        public const int COMMAND_RUNNING_MEN = 114;
        public const int COMMAND_EMAIL = 115;
        public const int COMMAND_EMAIL_CHARLIE = 116;
        public const int COMMAND_EMAIL_LESTER = 117;
        public const int COMMAND_EMAIL_TOMMY = 118;
        public const int COMMAND_EMAIL_REX = 119;
        public const int COMMAND_EMAIL_KELLY = 120;
        public const int COMMAND_CHURCH_KILLER = 121;
        public const int COMMAND_RANDMONSTER = 122;
        public const int COMMAND_RANDBUCKET = 123;
        public const int COMMAND_WITCH_CIRCLE = 124;
        public const int COMMAND_DROPSPAWN = 125;
        public const int COMMAND_SMASH_KILL_WAIT = 126;
        public const int COMMAND_GHOST = 127;
        public const int COMMAND_GHOST_KILL = 128;
        public const int COMMAND_ALTLEVEL_SEG = 129;
        public const int COMMAND_CRATE = 130;
        public const int COMMAND_SNAPPABLE = 131;
        /// <summary>
        /// The only code reached by two keywords. 'setglobalflag' and 'setglobaltrue' build
        /// identical ScriptLine values, with one text argument each, so code reading the result
        /// cannot tell which word the script used.
        /// </summary>
        public const int COMMAND_SET_GLOBAL_FLAG = 132;
        public const int COMMAND_SET_BUCKET_DROP = 133;
        public const int COMMAND_BURGER_MAKE = 134;
        public const int COMMAND_BURGER_DIE = 135;
        public const int COMMAND_KILL_LEFT_EXIT = 136;
        public const int COMMAND_POST_SCREEN = 137;
        public const int COMMAND_POST_WAIT = 138;
        public const int COMMAND_CUE_LEFT = 139;
        public const int COMMAND_CUE_RIGHT = 140;
        public const int COMMAND_RING_MODE = 141;
        public const int COMMAND_CIRCE_MODE = 142;
        public const int COMMAND_KILL_BARRICADES = 143;
        public const int COMMAND_CLUB = 144;
        public const int COMMAND_CLUB_OUT = 145;
        public const int COMMAND_DECLUB = 146;
        public const int COMMAND_RUNNING_RIOT = 147;
        public const int COMMAND_KILL_RIOT = 148;
        public const int COMMAND_WOODSTOCK = 149;
        public const int COMMAND_OUTIT = 150;
        public const int COMMAND_TRIPSTART = 151;
        public const int COMMAND_SHAMEREVEAL = 152;
        public const int COMMAND_WATERPITS = 153;
        public const int COMMAND_LIVEDEVILENTRANCE = 154;
        public const int COMMAND_TATWAIT = 155;
        public const int COMMAND_HOCKEYTHUG = 156;
        public const int COMMAND_HELLO_DOLLS = 157;
        public const int COMMAND_MID_DOLLS = 158;
        public const int COMMAND_DEVOURERS = 159;
        public const int COMMAND_GROCERY_GHOST = 160;
        public const int COMMAND_GROCERY_SACRIFICE = 161;
        public const int COMMAND_TEPES_CIRCE_HURT_SADS = 162;
        public const int COMMAND_SET_RING_HALL = 163;
        public const int COMMAND_INIT_PLATFORM = 164;
        public const int COMMAND_SET_PLATFORM_NODE = 165;
        public const int COMMAND_GO_HIGHWAY_2 = 166;
        public const int COMMAND_PLATFORM_SWITCH_LINK = 167;
        public const int COMMAND_SOFT_BUCKET = 168;
        public const int COMMAND_IFANYGLOBALTRUEGOTO = 169;
        public const int COMMAND_SETSOFTBUCKETCLEARGOTO = 170;
        public const int COMMAND_MALL_ENTRANCE = 171;
        public const int COMMAND_SIGNATURES = 172;
        public const int COMMAND_AGUA = 173;
        public const int COMMAND_SIGNATURES2 = 174;
        public const int COMMAND_WRETCH_MODE = 175;
        public const int COMMAND_SIGNATURES3 = 176;
        public const int COMMAND_MOATCRASH = 177;
        public const int COMMAND_BRIDGE_FALL_2 = 178;
        public const int COMMAND_SWAT_DROP = 179;
        public const int COMMAND_HOTEL_SMASH = 180;
        public const int COMMAND_EVIL_STREET = 181;
        public const int COMMAND_ZAP_LINK = 182;
        public const int COMMAND_QUIET_SWAT_DROP = 183;
        public const int COMMAND_SWITCH_TIME_OFF = 184;
        public const int COMMAND_BLOOD_CLUB = 185;
        public const int COMMAND_BLOOD_RAIN = 186;
        public const int COMMAND_BOSS_CLUB = 187;
        public const int COMMAND_ONE_MODE = 188;
        public const int COMMAND_FLESH_DANGER = 189;
        public const int COMMAND_BOSS_AGUA = 190;
        public const int COMMAND_BATTLE_SHOWDOWN = 191;
        public const int COMMAND_OPEN_HELL_LINK = 192;
        public const int COMMAND_EPIC_HELL_IN = 193;
        public const int COMMAND_BAD_CREDITS = 194;
        public const int COMMAND_PLAYTHROUGH = 195;
        public const int COMMAND_GOOD_CREDITS = 196;
        public const int COMMAND_CHAIN_SONG = 197;
        public const int COMMAND_PHANTOM_BOSS = 198;
        /// <summary>
        /// Selected by the plain keyword 'scene', not by a word that contains 'phantom'.
        /// </summary>
        public const int COMMAND_PHANTOM_SCENE = 199;
        public const int COMMAND_PLANE_CRASH = 200;
        public const int COMMAND_BLOOD_GRAD = 201;
        public const int COMMAND_BATTLE_WALK = 202;
        /// <summary>
        /// The highest code. Every value from 0 through 212 is taken, so 213 is the lowest free
        /// value for a new command.
        /// </summary>
        public const int COMMAND_HOME_HALL = 203;
        public const int COMMAND_HOME = 204;
        public const int COMMAND_AQUA_POISON_SPHERES = 205;
        public const int COMMAND_SHOCKER = 206;
        public const int COMMAND_BOAT_BEAT = 207;
        public const int COMMAND_GORE_SADS = 208;
        public const int COMMAND_IF_BAND_UNLOCKED_GOTO = 209;
        public const int COMMAND_ALTAR_CULT = 210;
        public const int COMMAND_CHARLIE_CREEP = 211;
        public const int COMMAND_BARREL_FIX = 212;
        /// <summary>
        /// Only the constructor assigns this. A first word that matches no case sets it to -1,
        /// which no command uses.
        /// </summary>
        public int command;
        /// <summary>
        /// Arguments in the order the script line lists them after the keyword, each wrapped as
        /// sParam or iParam according to its position. It stays null for keywords whose case
        /// assigns no array and for unknown words, so check command before indexing param. Tokens
        /// beyond the ones a case reads are dropped and never stored.
        /// </summary>
        public Param[] param;
        /// <summary>
        /// Takes a single script line and fills both fields. The caller must pass a string of at
        /// least one character. Null throws NullReferenceException at the first Substring, and an
        /// empty string throws ArgumentOutOfRangeException there. Exceptions are not caught here,
        /// so any exception, including one from a short argument list, ends construction with no
        /// object produced.
        /// </summary>
        public ScriptLine(string ins)
        {
            // This check runs before any splitting, so a tag keeps its internal spaces. Only the
            // first character counts: '#' anywhere else in the line has no special meaning, and a
            // line whose first character is a space is not a tag even if a '#' follows.
            if (ins.Substring(0, 1) == "#")
            {
                command = TAG;
                // Everything after the '#' is kept, spaces included. For example, '#boss room'
                // gives one sParam of 'boss room', and '# x' gives ' x' with its leading space. No
                // keyword is matched for a tag line.
                param = new Param[] { new sParam(ins.Substring(1)) };
            }
            else
            {
                // Split(' ') cuts at every single space and keeps the empty pieces. With two
                // spaces, 'wait  30' yields 'wait', '', '30', so tokens[1] is the empty string and
                // the 30 is never read. Tabs and a trailing carriage return are not separators and
                // stay inside the tokens. A leading space makes tokens[0] empty, which sends the
                // line to default.
                string[] tokens = ins.Split(' ');
                // The string switch compares with ordinal, case-sensitive equality, so 'Wait' or
                // 'WAIT' reaches default. Each label is a distinct string, so the order of the
                // cases does not change which one runs.
                switch (tokens[0])
                {
                    case "barrelfix":
                        {
                            // Takes no arguments. Any tokens after 'barrelfix' are ignored, and
                            // param stays null. Most of the other argument-free cases below follow
                            // the same rule.
                            command = COMMAND_BARREL_FIX;
                            break;
                        }

                    case "charliecreep":
                        {
                            command = COMMAND_CHARLIE_CREEP;
                            break;
                        }

                    case "altarcult":
                        {
                            command = COMMAND_ALTAR_CULT;
                            break;
                        }

                    case "goresads":
                        {
                            command = COMMAND_GORE_SADS;
                            break;
                        }

                    case "boatbeat":
                        {
                            command = COMMAND_BOAT_BEAT;
                            break;
                        }

                    case "shocker":
                        {
                            command = COMMAND_SHOCKER;
                            break;
                        }

                    case "battlewalk":
                        {
                            command = COMMAND_BATTLE_WALK;
                            break;
                        }

                    case "aquapoisonspheres":
                        {
                            command = COMMAND_AQUA_POISON_SPHERES;
                            break;
                        }

                    case "bloodgrad":
                        {
                            command = COMMAND_BLOOD_GRAD;
                            break;
                        }

                    case "planecrash":
                        {
                            command = COMMAND_PLANE_CRASH;
                            break;
                        }

                    case "scene":
                        {
                            // The script word is just 'scene'. A line such as 'scene 2' still
                            // matches, and the '2' is dropped because this case reads no
                            // arguments.
                            command = COMMAND_PHANTOM_SCENE;
                            break;
                        }

                    case "phantomboss":
                        {
                            command = COMMAND_PHANTOM_BOSS;
                            break;
                        }

                    case "chainsong":
                        {
                            command = COMMAND_CHAIN_SONG;
                            break;
                        }

                    case "goodcredits":
                        {
                            command = COMMAND_GOOD_CREDITS;
                            break;
                        }

                    case "playthrough":
                        {
                            command = COMMAND_PLAYTHROUGH;
                            // Needs at least two tokens. A line of just 'playthrough' gives a
                            // one-element tokens array, so reading tokens[1] throws
                            // IndexOutOfRangeException and the constructor fails.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "home":
                        {
                            command = COMMAND_HOME;
                            // Same shape as 'playthrough': one token wrapped in iParam. 'homehall'
                            // is a separate keyword that takes no arguments, and the switch keeps
                            // the two apart because it matches whole words.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "homehall":
                        {
                            command = COMMAND_HOME_HALL;
                            break;
                        }

                    case "openhelllink":
                        {
                            command = COMMAND_OPEN_HELL_LINK;
                            break;
                        }

                    case "badcredits":
                        {
                            command = COMMAND_BAD_CREDITS;
                            break;
                        }

                    case "epichellin":
                        {
                            command = COMMAND_EPIC_HELL_IN;
                            break;
                        }

                    case "battleshowdown":
                        {
                            command = COMMAND_BATTLE_SHOWDOWN;
                            break;
                        }

                    case "bossagua":
                        {
                            command = COMMAND_BOSS_AGUA;
                            break;
                        }

                    case "onemode":
                        {
                            command = COMMAND_ONE_MODE;
                            break;
                        }

                    case "fleshdanger":
                        {
                            command = COMMAND_FLESH_DANGER;
                            break;
                        }

                    case "bossclub":
                        {
                            command = COMMAND_BOSS_CLUB;
                            break;
                        }

                    case "bloodrain":
                        {
                            command = COMMAND_BLOOD_RAIN;
                            break;
                        }

                    case "bloodclub":
                        {
                            command = COMMAND_BLOOD_CLUB;
                            break;
                        }

                    case "ifbandunlockedgoto":
                        {
                            command = COMMAND_IF_BAND_UNLOCKED_GOTO;
                            // One text argument only, unlike 'ifglobaltruegoto' and its relatives,
                            // which take two. A second token after the keyword is ignored here.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "switchtimeoff":
                        {
                            command = COMMAND_SWITCH_TIME_OFF;
                            // One iParam from tokens[1]. As with every single-argument case, a
                            // missing token throws instead of producing a line without parameters.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "zaplink":
                        {
                            command = COMMAND_ZAP_LINK;
                            // Two iParam tokens kept in line order: 'zaplink 3 7' gives param[0]
                            // from '3' and param[1] from '7'. Swapping them in the script swaps
                            // them in param.
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "evilstreet":
                        {
                            command = COMMAND_EVIL_STREET;
                            break;
                        }

                    case "hotelsmash":
                        {
                            command = COMMAND_HOTEL_SMASH;
                            break;
                        }

                    case "swatdrop":
                        {
                            command = COMMAND_SWAT_DROP;
                            // Mixed shape: text first, then two iParam values. For example,
                            // 'swatdrop cop 400 120' gives sParam 'cop', iParam '400' and iParam
                            // '120'. The line needs four tokens in all.
                            param = new Param[] { new sParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]) };
                            break;
                        }

                    case "quietswatdrop":
                        {
                            command = COMMAND_QUIET_SWAT_DROP;
                            // Same argument shape as 'swatdrop' but a separate code (183 instead
                            // of 179), so code that handles both has to test for both codes.
                            param = new Param[] { new sParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]) };
                            break;
                        }

                    case "moatcrash":
                        {
                            command = COMMAND_MOATCRASH;
                            break;
                        }

                    case "wretchmode":
                        {
                            command = COMMAND_WRETCH_MODE;
                            break;
                        }

                    case "platformswitchlink":
                        {
                            command = COMMAND_PLATFORM_SWITCH_LINK;
                            // Two iParam values in line order. A third token, if present, is
                            // dropped.
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "gohighway2":
                        {
                            command = COMMAND_GO_HIGHWAY_2;
                            break;
                        }

                    case "agua":
                        {
                            command = COMMAND_AGUA;
                            break;
                        }

                    case "signatures":
                        {
                            command = COMMAND_SIGNATURES;
                            break;
                        }

                    // The digit is part of the keyword. 'signatures 2' with a space matches
                    // 'signatures' (172) and drops the '2', whereas 'signatures2' reaches code
                    // 174.
                    case "signatures2":
                        {
                            command = COMMAND_SIGNATURES2;
                            break;
                        }

                    case "signatures3":
                        {
                            command = COMMAND_SIGNATURES3;
                            break;
                        }

                    case "initplatform":
                        {
                            command = COMMAND_INIT_PLATFORM;
                            // Two iParam arguments. It shares its numeric shape with
                            // 'platformswitchlink' and 'crate' but produces its own code, 164.
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "setplatformnode":
                        {
                            command = COMMAND_SET_PLATFORM_NODE;
                            // The longest integer list: five iParam tokens after the keyword, so
                            // the line needs six tokens in all. A line with only four numbers
                            // throws when tokens[5] is read, after the first four iParam objects
                            // have already been built.
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]), new iParam(tokens[4]), new iParam(tokens[5]) };
                            break;
                        }

                    case "setringhall":
                        {
                            command = COMMAND_SET_RING_HALL;
                            // One text argument from tokens[1]. Because splitting happens on
                            // spaces, a value containing a space is cut at the first space and
                            // only its first part is kept.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "tepescircehurtsads":
                        {
                            command = COMMAND_TEPES_CIRCE_HURT_SADS;
                            break;
                        }

                    case "groceryghost":
                        {
                            command = COMMAND_GROCERY_GHOST;
                            break;
                        }

                    case "grocerysacrifice":
                        {
                            command = COMMAND_GROCERY_SACRIFICE;
                            break;
                        }

                    case "setsoftbucketcleargoto":
                        {
                            command = COMMAND_SETSOFTBUCKETCLEARGOTO;
                            // One text argument. Keyword matching ignores no part of the word, so
                            // 'setsoftbucketcleargoto' has to appear exactly, with no separators
                            // inside it.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "devourers":
                        {
                            command = COMMAND_DEVOURERS;
                            // Text then two iParam values, the same layout as 'npc', 'camspot',
                            // 'popin', 'dropspawn' and 'snappable'. For example, 'devourers pack
                            // 10 20' gives 'pack' at 0 and the two numbers at 1 and 2.
                            param = new Param[] { new sParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]) };
                            break;
                        }

                    case "hellodolls":
                        {
                            command = COMMAND_HELLO_DOLLS;
                            break;
                        }

                    case "middolls":
                        {
                            command = COMMAND_MID_DOLLS;
                            break;
                        }

                    case "hockeythug":
                        {
                            command = COMMAND_HOCKEYTHUG;
                            break;
                        }

                    case "tatwait":
                        {
                            command = COMMAND_TATWAIT;
                            break;
                        }

                    case "tripstart":
                        {
                            command = COMMAND_TRIPSTART;
                            break;
                        }

                    case "livedevilentrance":
                        {
                            command = COMMAND_LIVEDEVILENTRANCE;
                            break;
                        }

                    case "mallentrance":
                        {
                            command = COMMAND_MALL_ENTRANCE;
                            break;
                        }

                    case "waterpits":
                        {
                            command = COMMAND_WATERPITS;
                            break;
                        }

                    case "shamereveal":
                        {
                            command = COMMAND_SHAMEREVEAL;
                            break;
                        }

                    case "woodstock":
                        {
                            command = COMMAND_WOODSTOCK;
                            break;
                        }

                    case "cueleft":
                        {
                            command = COMMAND_CUE_LEFT;
                            break;
                        }

                    case "runningriot":
                        {
                            command = COMMAND_RUNNING_RIOT;
                            break;
                        }

                    case "killriot":
                        {
                            command = COMMAND_KILL_RIOT;
                            break;
                        }

                    case "declub":
                        {
                            command = COMMAND_DECLUB;
                            break;
                        }

                    case "ringmode":
                        {
                            command = COMMAND_RING_MODE;
                            break;
                        }

                    case "circemode":
                        {
                            command = COMMAND_CIRCE_MODE;
                            break;
                        }

                    case "cueright":
                        {
                            command = COMMAND_CUE_RIGHT;
                            break;
                        }

                    case "outit":
                        {
                            command = COMMAND_OUTIT;
                            break;
                        }

                    case "postscreen":
                        {
                            command = COMMAND_POST_SCREEN;
                            break;
                        }

                    case "postwait":
                        {
                            command = COMMAND_POST_WAIT;
                            break;
                        }

                    case "killleftexit":
                        {
                            command = COMMAND_KILL_LEFT_EXIT;
                            break;
                        }

                    case "setbucketdrop":
                        {
                            // Takes no arguments, even though its constant name suggests a
                            // setting. Any value written after 'setbucketdrop' is dropped and
                            // param stays null.
                            command = COMMAND_SET_BUCKET_DROP;
                            break;
                        }

                    case "burgermake":
                        {
                            command = COMMAND_BURGER_MAKE;
                            break;
                        }

                    case "burgerdie":
                        {
                            command = COMMAND_BURGER_DIE;
                            break;
                        }

                    case "club":
                        {
                            command = COMMAND_CLUB;
                            break;
                        }

                    case "clubout":
                        {
                            command = COMMAND_CLUB_OUT;
                            break;
                        }

                    case "killbarricades":
                        {
                            command = COMMAND_KILL_BARRICADES;
                            break;
                        }

                    case "crate":
                        {
                            command = COMMAND_CRATE;
                            // Two iParam values. For example, 'crate 5 9' stores '5' at position 0
                            // and '9' at position 1.
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "snappable":
                        {
                            command = COMMAND_SNAPPABLE;
                            // Text followed by two iParam values. Four tokens are required, and a
                            // three-token line throws when tokens[3] is read.
                            param = new Param[] { new sParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]) };
                            break;
                        }

                    case "smashkillwait":
                        {
                            command = COMMAND_SMASH_KILL_WAIT;
                            break;
                        }

                    case "ghostkill":
                        {
                            command = COMMAND_GHOST_KILL;
                            break;
                        }

                    case "randmonster":
                        {
                            command = COMMAND_RANDMONSTER;
                            // One text argument, the same shape as 'rmonster' but a different code
                            // (122 instead of 90).
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "ghost":
                        {
                            command = COMMAND_GHOST;
                            // Four iParam values, so the line has five tokens. This is one of the
                            // longer purely numeric lists, and it is shorter only than
                            // 'setplatformnode'.
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]), new iParam(tokens[4]) };
                            break;
                        }

                    case "randbucket":
                        {
                            command = COMMAND_RANDBUCKET;
                            // One text argument, parallel to 'randmonster'. Its code is 123.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "churchkiller":
                        {
                            command = COMMAND_CHURCH_KILLER;
                            break;
                        }

                    case "email":
                        {
                            command = COMMAND_EMAIL;
                            // 'email' and the five 'email…' variants each take one text argument.
                            // The first space ends that argument, so 'email hi there' stores only
                            // 'hi'.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "dropspawn":
                        {
                            command = COMMAND_DROPSPAWN;
                            // Text then two iParam values. The line has to supply all four tokens.
                            param = new Param[] { new sParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]) };
                            break;
                        }

                    case "emailcharlie":
                        {
                            command = COMMAND_EMAIL_CHARLIE;
                            // One text argument. This case differs from plain 'email' only in the
                            // code it stores (116 instead of 115).
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "emaillester":
                        {
                            command = COMMAND_EMAIL_LESTER;
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "emailtommy":
                        {
                            command = COMMAND_EMAIL_TOMMY;
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "emailrex":
                        {
                            command = COMMAND_EMAIL_REX;
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "emailkelly":
                        {
                            command = COMMAND_EMAIL_KELLY;
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "runningmen":
                        {
                            command = COMMAND_RUNNING_MEN;
                            break;
                        }

                    // The '1' is part of the keyword. 'carcrash 1' with a space matches no label
                    // and ends in default.
                    case "carcrash1":
                        {
                            command = COMMAND_CAR_CRASH_1;
                            break;
                        }

                    case "grocerylights":
                        {
                            command = COMMAND_GROCERY_LIGHTS;
                            break;
                        }

                    case "cartkillers":
                        {
                            // The script word is 'cartkillers'. A line written as
                            // 'grocerycartkillers' matches no label.
                            command = COMMAND_GROCERY_CART_KILLERS;
                            break;
                        }

                    case "grocerylightson":
                        {
                            command = COMMAND_GROCERY_LIGHTS_ON;
                            break;
                        }

                    case "funleashedfastforward":
                        {
                            command = COMMAND_FUNLEASHEDFASTFORWARD;
                            break;
                        }

                    case "hopin":
                        {
                            command = COMMAND_HOP_IN;
                            break;
                        }

                    case "witchcircle":
                        {
                            command = COMMAND_WITCH_CIRCLE;
                            break;
                        }

                    case "boatstart":
                        {
                            command = COMMAND_BOAT_START;
                            break;
                        }

                    case "boatin":
                        {
                            command = COMMAND_BOAT_IN;
                            break;
                        }

                    case "boatride":
                        {
                            command = COMMAND_BOAT_RIDE;
                            break;
                        }

                    case "bridgefall":
                        {
                            command = COMMAND_BRIDGE_FALL;
                            break;
                        }

                    // 'bridgefall2' and 'bridgefall' are separate labels with separate codes (178
                    // and 100). Neither takes arguments.
                    case "bridgefall2":
                        {
                            command = COMMAND_BRIDGE_FALL_2;
                            break;
                        }

                    case "thunder":
                        {
                            command = COMMAND_THUNDER;
                            break;
                        }

                    case "groceryfrontmode":
                        {
                            command = COMMAND_GROCERY_FRONT_MODE;
                            break;
                        }

                    case "thunderoff":
                        {
                            command = COMMAND_THUNDER_OFF;
                            break;
                        }

                    case "activatexy":
                        {
                            command = COMMAND_ACTIVATEXY;
                            // Two iParam values in line order. For example, 'activatexy 12 34'
                            // gives '12' at 0 and '34' at 1.
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "defeatedescape":
                        {
                            command = COMMAND_DEFEATED_ESCAPE;
                            break;
                        }

                    case "defeatedlie":
                        {
                            command = COMMAND_DEFEATED_LIE;
                            break;
                        }

                    case "singerslam":
                        {
                            command = COMMAND_SINGER_SLAM;
                            break;
                        }

                    case "ifglobaltruegoto":
                        {
                            command = COMMAND_IFGLOBALTRUEGOTO;
                            // Both arguments stay text, in the order tokens[1] then tokens[2].
                            // Neither one is checked here against any tag line, so a misspelled
                            // name is accepted when the line is parsed.
                            param = new Param[] { new sParam(tokens[1]), new sParam(tokens[2]) };
                            break;
                        }

                    case "ifanyglobaltruegoto":
                        {
                            command = COMMAND_IFANYGLOBALTRUEGOTO;
                            // Same two-text shape as 'ifglobaltruegoto', with its own code, 169.
                            // Code reading param has to tell these two apart by command alone.
                            param = new Param[] { new sParam(tokens[1]), new sParam(tokens[2]) };
                            break;
                        }

                    case "ifglobalfalsegoto":
                        {
                            command = COMMAND_IFGLOBALFALSEGOTO;
                            // Two text arguments in the same order as the other two-argument
                            // global goto keywords. It stores code 93.
                            param = new Param[] { new sParam(tokens[1]), new sParam(tokens[2]) };
                            break;
                        }

                    case "leftychange":
                        {
                            command = COMMAND_LEFTYCHANGE;
                            // One iParam. 'rightychange' below has the identical shape but stores
                            // 88 instead of 87.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "rightychange":
                        {
                            command = COMMAND_RIGHTYCHANGE;
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "npc":
                        {
                            command = COMMAND_NPC;
                            // Text then two iParam values. For example, 'npc guard 300 80' gives
                            // 'guard', '300' and '80' at positions 0, 1 and 2.
                            param = new Param[] { new sParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]) };
                            break;
                        }

                    case "ceiling":
                        {
                            command = COMMAND_CEILING;
                            // One iParam from tokens[1]. Extra tokens after it are discarded.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "camspot":
                        {
                            command = COMMAND_CAMSPOT;
                            // The only cam keyword whose first argument is text. The other cam
                            // keywords take two iParam values, so param[0] has a different kind
                            // for this code.
                            param = new Param[] { new sParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]) };
                            break;
                        }

                    case "camcash":
                        {
                            command = COMMAND_CAM_CASH;
                            // Two iParam values. 'camfollowers', 'camclothes', 'camgloves',
                            // 'camhat' and the three '2' variants share this layout.
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "camfollowers":
                        {
                            command = COMMAND_CAM_FOLLOWERS;
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "camclothes":
                        {
                            command = COMMAND_CAM_CLOTHES;
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "camgloves":
                        {
                            command = COMMAND_CAM_GLOVES;
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "camhat":
                        {
                            command = COMMAND_CAM_HAT;
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "camclothes2":
                        {
                            // 'camclothes2' maps to COMMAND_CAM_ECLOTHES (80), not to
                            // COMMAND_CAM_CLOTHES (77). The arguments are the same two iParam
                            // values.
                            command = COMMAND_CAM_ECLOTHES;
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "camgloves2":
                        {
                            // 'camgloves2' maps to COMMAND_CAM_EGLOVES (82). The argument shape is
                            // the same as for 'camgloves'.
                            command = COMMAND_CAM_EGLOVES;
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "camhat2":
                        {
                            // 'camhat2' maps to COMMAND_CAM_EHAT (81). Two iParam values, as for
                            // 'camhat'.
                            command = COMMAND_CAM_EHAT;
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "seamonster":
                        {
                            command = COMMAND_SEAMONSTER;
                            break;
                        }

                    case "fastforward":
                        {
                            command = COMMAND_FASTFORWARD;
                            break;
                        }

                    case "birdemicfastforward":
                        {
                            command = COMMAND_BIRDEMIC_FASTFOWARD;
                            break;
                        }

                    case "motherchomp":
                        {
                            command = COMMAND_MOTHER_CHOMP;
                            break;
                        }

                    case "killallsmashables":
                        {
                            command = COMMAND_KILL_ALL_SMASHABLES;
                            break;
                        }

                    case "killsmashables":
                        {
                            command = COMMAND_KILL_SMASHABLES;
                            // Matches only the exact word 'killsmashables'. 'killallsmashables'
                            // has its own label above, so neither word reaches the other's code.
                            break;
                        }

                    case "end":
                        {
                            // The bare word 'end' takes no arguments. A line such as 'end level'
                            // still matches here, and 'level' is ignored.
                            command = COMMAND_END;
                            break;
                        }

                    case "killactors":
                        {
                            command = COMMAND_KILL_ACTORS;
                            break;
                        }

                    case "setclear":
                        {
                            command = COMMAND_SET_CLEAR;
                            break;
                        }

                    case "clearcheck":
                        {
                            command = COMMAND_CLEAR_CHECK;
                            break;
                        }

                    case "clearend":
                        {
                            command = COMMAND_CLEAR_END;
                            break;
                        }

                    case "leftcheck":
                        {
                            command = COMMAND_LEFT_CHECK;
                            break;
                        }

                    case "leftend":
                        {
                            command = COMMAND_LEFT_END;
                            break;
                        }

                    case "midcheck":
                        {
                            command = COMMAND_MID_CHECK;
                            break;
                        }

                    case "midend":
                        {
                            command = COMMAND_MID_END;
                            break;
                        }

                    case "glows":
                        {
                            command = COMMAND_GLOWS;
                            break;
                        }

                    case "leftexit":
                        {
                            command = COMMAND_LEFT_EXIT;
                            // One text argument. 'leftmidexit' has the same shape but stores 62
                            // instead of 61.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "leftmidexit":
                        {
                            command = COMMAND_LEFT_MID_EXIT;
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "sharkshooter":
                        {
                            command = COMMAND_SHARKSHOOTER;
                            break;
                        }

                    case "glowsoff":
                        {
                            command = COMMAND_GLOWSOFF;
                            break;
                        }

                    case "leaves":
                        {
                            command = COMMAND_LEAVES;
                            break;
                        }

                    case "leavesoff":
                        {
                            command = COMMAND_LEAVESOFF;
                            break;
                        }

                    case "mashupmode":
                        {
                            command = COMMAND_MASHUPMODE;
                            break;
                        }

                    case "activator":
                        {
                            command = COMMAND_ACTIVATOR;
                            // One iParam value. 'activatexy' is a separate keyword with two
                            // numeric arguments.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "setmusic":
                        {
                            command = COMMAND_SETMUSIC;
                            // One text argument, like 'music', but 'setmusic' stores 46 and
                            // 'music' stores 44, so the two have to be handled separately.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "music":
                        {
                            command = COMMAND_MUSIC;
                            // One text argument from tokens[1]. A name containing spaces loses
                            // everything after the first space.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "altlevel":
                        {
                            command = COMMAND_ALTLEVEL;
                            // One text argument. Compare 'altlevelseg' just below, which puts a
                            // number before the text.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "altlevelseg":
                        {
                            command = COMMAND_ALTLEVEL_SEG;
                            // Number then text, the reverse of the text-first lines such as 'npc'.
                            // For example, 'altlevelseg 2 cave' gives iParam '2' at 0 and sParam
                            // 'cave' at 1.
                            param = new Param[] { new iParam(tokens[1]), new sParam(tokens[2]) };
                            break;
                        }

                    case "broomdown":
                        {
                            command = COMMAND_BROOMDOWN;
                            break;
                        }

                    case "mortimode":
                        {
                            command = COMMAND_MORTIMODE;
                            break;
                        }

                    case "cabinmode":
                        {
                            command = COMMAND_CABINMODE;
                            break;
                        }

                    case "carnado":
                        {
                            command = COMMAND_CARNADO;
                            break;
                        }

                    case "broomup":
                        {
                            command = COMMAND_BROOMUP;
                            break;
                        }

                    case "popin":
                        {
                            command = COMMAND_POPIN;
                            // Text then two iParam values, four tokens in all. A three-token line
                            // throws when tokens[3] is read.
                            param = new Param[] { new sParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]) };
                            break;
                        }

                    case "ship":
                        {
                            command = COMMAND_SHIP;
                            break;
                        }

                    case "shipgo":
                        {
                            command = COMMAND_SHIPGO;
                            break;
                        }

                    case "trapdoor":
                        {
                            command = COMMAND_TRAPDOOR;
                            break;
                        }

                    case "shopsoff":
                        {
                            command = COMMAND_SHOPS_OFF;
                            break;
                        }

                    case "shopson":
                        {
                            command = COMMAND_SHOPS_ON;
                            break;
                        }

                    case "transwait":
                        {
                            command = COMMAND_TRANS_WAIT;
                            break;
                        }

                    case "background":
                        {
                            command = COMMAND_BACKGROUND;
                            // One iParam value. Nothing in this constructor limits its range.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "rain":
                        {
                            command = COMMAND_RAIN;
                            break;
                        }

                    case "drips":
                        {
                            command = COMMAND_DRIPS;
                            break;
                        }

                    case "musicoff":
                        {
                            command = COMMAND_MUSICOFF;
                            break;
                        }

                    case "nomusic":
                        {
                            command = COMMAND_NOMUSIC;
                            break;
                        }

                    case "rainoff":
                        {
                            command = COMMAND_RAINOFF;
                            break;
                        }

                    case "moat":
                        {
                            command = COMMAND_MOAT;
                            break;
                        }

                    case "xit":
                        {
                            command = COMMAND_XIT;
                            // One iParam value. 'xlim', 'xhold' and 'quietxhold' share this shape
                            // but each stores its own code.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "wait":
                        {
                            command = COMMAND_WAIT;
                            // One iParam value. For example, 'wait 30' stores '30'. With a double
                            // space the value read is the empty piece between the spaces.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "slow":
                        {
                            command = COMMAND_SLOW;
                            // One iParam value from tokens[1], the same layout as 'wait'.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "truckchase":
                        {
                            command = COMMAND_TRUCK_CHASE;
                            break;
                        }

                    case "makebucket":
                        {
                            command = COMMAND_MAKE_BUCKET;
                            // Two iParam values. 'softbucket' below has the same layout but stores
                            // code 168 instead of 0.
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "softbucket":
                        {
                            command = COMMAND_SOFT_BUCKET;
                            // Two iParam values in line order, mirroring 'makebucket'.
                            param = new Param[] { new iParam(tokens[1]), new iParam(tokens[2]) };
                            break;
                        }

                    case "boss":
                        {
                            command = COMMAND_BOSS;
                            // One text argument. A boss line written with extra words keeps only
                            // the first of them.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "addbucket":
                        {
                            command = COMMAND_ADD_BUCKET;
                            // One text argument, whereas 'makebucket' and 'softbucket' take two
                            // numbers. This makes code 1 the only bucket code whose param[0] is
                            // text.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "sasquatch":
                        {
                            command = COMMAND_SASQUATCH;
                            break;
                        }

                    case "xlim":
                        {
                            command = COMMAND_X_LIM;
                            // One iParam value from tokens[1].
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "xhold":
                        {
                            command = COMMAND_XHOLD;
                            // One iParam value. 'quietxhold' below has the same shape under code
                            // 55.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    case "quietxhold":
                        {
                            command = COMMAND_QUIETXHOLD;
                            // One iParam value. Its layout matches 'xhold', and only the stored
                            // code differs.
                            param = new Param[] { new iParam(tokens[1]) };
                            break;
                        }

                    // Takes no arguments, so param stays null for code 3.
                    case "bucketwait":
                        {
                            command = COMMAND_BUCKET_WAIT;
                            break;
                        }

                    case "getinbrooms":
                        {
                            command = COMMAND_GET_IN_BROOMS;
                            break;
                        }

                    case "endlevel":
                        {
                            command = COMMAND_END_LEVEL;
                            // One text argument. 'wendlevel' below builds the same shape under
                            // code 94.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "wendlevel":
                        {
                            command = COMMAND_W_END_LEVEL;
                            // One text argument, paired in shape with 'endlevel'.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "setflag":
                        {
                            command = COMMAND_SET_FLAG;
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "setglobalflag":
                        {
                            command = COMMAND_SET_GLOBAL_FLAG;
                            // One text argument under code 132.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "setglobaltrue":
                        {
                            // Same code and same single text argument as 'setglobalflag'. Once
                            // constructed, a 'setglobaltrue' line cannot be distinguished from a
                            // 'setglobalflag' line.
                            command = COMMAND_SET_GLOBAL_FLAG;
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "rmonster":
                        {
                            command = COMMAND_RMONSTER;
                            // One text argument, the same shape as 'randmonster' but under code
                            // 90.
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "monster":
                        {
                            command = COMMAND_MONSTER;
                            // Text, two iParam values, then text: the only command mixing kinds in
                            // this pattern. For example, 'monster bat 120 300 left' gives command
                            // 6 and param 'bat', '120', '300', 'left'. A line with only four
                            // tokens throws when tokens[4] is read.
                            param = new Param[] { new sParam(tokens[1]), new iParam(tokens[2]), new iParam(tokens[3]), new sParam(tokens[4]) };
                            break;
                        }

                    case "flagwait":
                        {
                            command = COMMAND_FLAG_WAIT;
                            // One text argument from tokens[1].
                            param = new Param[] { new sParam(tokens[1]) };
                            break;
                        }

                    case "hidecars":
                        {
                            command = COMMAND_HIDECARS;
                            break;
                        }

                    case "castlecrash":
                        {
                            command = COMMAND_CASTLE_CRASH;
                            break;
                        }

                    case "birdemic":
                        {
                            command = COMMAND_BIRDEMIC;
                            break;
                        }

                    case "surf":
                        {
                            command = COMMAND_SURF;
                            break;
                        }

                    case "killbucket":
                        {
                            command = COMMAND_KILL_BUCKET;
                            break;
                        }

                    case "highway":
                        {
                            command = COMMAND_HIGHWAY;
                            break;
                        }

                    case "superhighway":
                        {
                            command = COMMAND_SUPER_HIGHWAY;
                            break;
                        }

                    case "getincars":
                        {
                            command = COMMAND_GET_IN_CARS;
                            break;
                        }

                    case "getincarts":
                        {
                            command = COMMAND_GET_IN_CARTS;
                            break;
                        }

                    case "getoutcars":
                        {
                            command = COMMAND_GET_OUT_CARS;
                            break;
                        }

                    case "ascend":
                        {
                            command = COMMAND_ASCEND;
                            break;
                        }

                    case "funleashed":
                        {
                            command = COMMAND_FUNLEASHED;
                            break;
                        }

                    // Each script line is parsed on its own, so this constructor does not check
                    // that a 'startskatedef' line is later followed by an 'endskatedef' line.
                    case "startskatedef":
                        {
                            command = COMMAND_START_SKATE_DEF;
                            break;
                        }

                    case "skate":
                        {
                            command = COMMAND_SKATE;
                            // The only multi-argument keyword whose arguments are all text: five
                            // sParam values, so the line needs six tokens. No token is interpreted
                            // as a number here.
                            param = new Param[] { new sParam(tokens[1]), new sParam(tokens[2]), new sParam(tokens[3]), new sParam(tokens[4]), new sParam(tokens[5]) };
                            break;
                        }

                    case "endskatedef":
                        {
                            // Takes no arguments. It is paired with 'startskatedef' only by the
                            // code that reads both.
                            command = COMMAND_END_SKATE_DEF;
                            break;
                        }

                    case "prevlevel":
                        {
                            command = COMMAND_PREV_LEVEL;
                            break;
                        }

                    // Also reached by a keyword with different case, a trailing carriage return,
                    // or a leading space. Nothing is thrown here, so a misspelled keyword does not
                    // make the parse fail.
                    default:
                        {
                            // param is not assigned on this path, so an unknown line carries a
                            // null argument array alongside the -1 code.
                            command = -1;
                            break;
                        }
                }
            }
        }
    }
}
