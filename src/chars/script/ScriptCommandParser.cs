/*
 * Turns one script line into a ScriptCommand by matching the start of the line against a table of
 * command words, then reading an integer or string argument from the rest of the line as that
 * word's parameter kind demands. Init fills the static table, with each word stored at the index
 * given by its numeric constant. ParseString scans that table in index order and builds the result
 * from the first match. Init must run before ParseString, because the table is null until then and
 * the scan reads its Length.
 */
using System;

namespace CharlieWin.chars.script
{
    /// <summary>
    /// Every member is static, so the one table built by Init serves all callers in the process,
    /// and calling Init again swaps in a fresh table for all of them.
    /// </summary>
    public class ScriptCommandParser
    {
        /// <summary>
        /// Each constant serves both as the id carried by a parsed ScriptCommand and as the slot
        /// index in the command table, so its value also fixes where ParseString meets it in the
        /// scan.
        /// </summary>
        public const int COMMAND_JOYJUMP = 0;
        public const int COMMAND_SETANIM = 1;
        public const int COMMAND_GOTOFRAME = 2;
        public const int COMMAND_SETJUMP = 3;
        public const int COMMAND_SLIDE = 4;
        public const int COMMAND_BACKUP = 5;
        public const int COMMAND_SETATKGOTO = 6;
        /// <summary>
        /// Init gives neither SETLOWERGOTO (7) nor SETUPPERGOTO (8) a word, so their slots stay
        /// null, ParseString skips them, and no line ever parses to these ids.
        /// </summary>
        public const int COMMAND_SETLOWERGOTO = 7;
        public const int COMMAND_SETUPPERGOTO = 8;
        public const int COMMAND_CLEARGOTOS = 9;
        public const int COMMAND_FLOAT = 10;
        public const int COMMAND_KILLME = 11;
        public const int COMMAND_ETHEREAL = 12;
        public const int COMMAND_SOLID = 13;
        public const int COMMAND_UNFLOAT = 14;
        public const int Command_SetLandAnim = 15;
        public const int Command_SetFall = 16;
        public const int COMMAND_DEATHCHECK = 17;
        public const int Command_IfUpGoto = 18;
        public const int Command_IfDownGoto = 19;
        public const int Command_SpeedFac = 20;
        public const int Command_Slow = 21;
        public const int Command_Play = 22;
        public const int Command_CanCancel = 24;
        public const int COMMAND_QUAKE = 25;
        public const int COMMAND_NOBLOCK = 26;
        public const int COMMAND_ALLBLOCK = 27;
        public const int Command_KILL_ME_NOW = 28;
        public const int COMMAND_IFR25GOTO = 29;
        public const int COMMAND_IFR50GOTO = 30;
        public const int COMMAND_IFR75GOTO = 31;
        public const int COMMAND_WIDTH = 32;
        public const int COMMAND_RUNSPEED = 33;
        public const int COMMAND_HP = 34;
        public const int COMMAND_HASWEAPON = 35;
        public const int COMMAND_RANDWEAPON = 36;
        public const int COMMAND_DEFREACH = 37;
        public const int COMMAND_BIGGIE = 38;
        public const int COMMAND_BOSS = 39;
        public const int COMMAND_CARWIDTH = 40;
        public const int COMMAND_HEIGHT = 41;
        public const int COMMAND_CARHEIGHT = 42;
        public const int COMMAND_MIDJUMP = 43;
        public const int COMMAND_SPAWNZOM = 44;
        public const int COMMAND_ABOUTFACE = 45;
        public const int COMMAND_GODZILLA = 46;
        public const int COMMAND_SETSTRONGGOTO = 47;
        public const int COMMAND_HAS_PARASITE = 48;
        public const int COMMAND_SET_TRUCKASITE = 49;
        public const int COMMAND_SET_LARVA = 50;
        public const int COMMAND_RIGHTFIBWAIT = 51;
        public const int COMMAND_LEFTFIBWAIT = 52;
        public const int COMMAND_DEFIBWAIT = 53;
        public const int COMMAND_IFDEFIBBINGGOTO = 54;
        public const int COMMAND_SETDYING = 55;
        public const int COMMAND_IFDYINGGOTO = 56;
        public const int COMMAND_TOAST = 57;
        public const int COMMAND_TOFFSET = 58;
        public const int COMMAND_EATWEAPON = 59;
        public const int COMMAND_CAN_BROOM = 60;
        public const int COMMAND_IS_DEMON = 61;
        public const int COMMAND_GRAB_THROW = 62;
        public const int COMMAND_LOCAL_SLOW = 63;
        public const int COMMAND_SET_GRAB_GOTO = 64;
        public const int COMMAND_SET_BOAT = 65;
        public const int COMMAND_SPRE_PADDLE = 66;
        public const int COMMAND_SPRE_DEFIB = 67;
        public const int COMMAND_BLOCKER = 68;
        public const int COMMAND_BIG_BLOCKER = 69;
        public const int COMMAND_NO_LITTLE_GRAB = 70;
        public const int COMMAND_GHOST = 71;
        public const int COMMAND_DOLL = 72;
        public const int COMMAND_GRABFREE = 73;
        public const int COMMAND_IFFALLGOTO = 74;
        public const int COMMAND_GIVEWEAPON = 75;
        /// <summary>
        /// Init files "killmenow" under Command_KILL_ME_NOW (28), not under this id, so slot 76
        /// stays null and a parsed "killmenow" line carries id 28.
        /// </summary>
        public const int COMMAND_KILL_ME_NOW = 76;
        public const int COMMAND_W1_MODE = 77;
        public const int COMMAND_W2_MODE = 78;
        public const int COMMAND_DARK_FIRE_TARG = 79;
        public const int COMMAND_MORTI_GHOST = 80;
        /// <summary>
        /// Although declared among the high numbers, this id fills slot 23, between "play" at 22
        /// and "cancancel" at 24, and that slot is where the scan checks it.
        /// </summary>
        public const int COMMAND_VOX_DIE = 23;
        public const int COMMAND_VOX_JAB = 81;
        public const int COMMAND_VOX_FIERCE = 82;
        public const int COMMAND_VOX_HIT = 83;
        public const int COMMAND_VOX_GROWL = 84;
        public const int COMMAND_VOX_LAUGH = 85;
        public const int COMMAND_VOX_SCREAM = 86;
        public const int COMMAND_CHOPPER = 87;
        public const int COMMAND_HOVER = 88;
        public const int COMMAND_WARP = 89;
        public const int COMMAND_CAR_SMASH_YOU = 90;
        public const int COMMAND_CAR_SMASH_ME = 91;
        public const int COMMAND_SPAWNDEM = 92;
        public const int COMMAND_IF_HP50_GOTO = 93;
        public const int COMMAND_IF_HP75_GOTO = 94;
        public const int COMMAND_IF_HP25_GOTO = 95;
        public const int COMMAND_SET_REL_GOTO = 96;
        public const int COMMAND_CLEAR_REL = 97;
        public const int COMMAND_GRAB_SCYTHE = 98;
        public const int COMMAND_STRIKE_SCYTHE = 99;
        public const int COMMAND_EGOTOFRAME = 100;
        public const int COMMAND_END_GRAB = 101;
        public const int COMMAND_BUFF_ATTACK = 102;
        public const int COMMAND_BUFF_DEFENSE = 103;
        public const int COMMAND_BUFF_SPEED = 104;
        public const int COMMAND_HEAL_ALLIES = 105;
        public const int COMMAND_HEART_RIP = 106;
        public const int COMMAND_FACE_RIGHT = 107;
        public const int COMMAND_GROUND_SLIDE = 108;
        public const int COMMAND_CANPODS = 109;
        public const int COMMAND_ELECTROSHIELD = 110;
        public const int COMMAND_VOLCANO = 111;
        public const int COMMAND_MORTINUKE = 112;
        public const int COMMAND_GIVEWEAP2 = 113;
        public const int COMMAND_WOUND_GRABBER = 114;
        public const int COMMAND_POISON_GRABBER = 115;
        public const int COMMAND_CHECK_CHARGE_X = 116;
        public const int COMMAND_CHARGE_SMACK = 117;
        public const int COMMAND_DISCHARGE = 118;
        public const int COMMAND_IF_CHARGE_GOTO = 119;
        public const int COMMAND_SPAWN_GRAB = 120;
        public const int COMMAND_GIANT = 121;
        public const int COMMAND_GOTHREE = 122;
        public const int COMMAND_MINIONATE = 123;
        public const int COMMAND_SET_BUS = 124;
        public const int COMMAND_SPAWN_EGG = 125;
        public const int COMMAND_KNOCKUP = 126;

        /// <summary>
        /// Indexed by command id, with null in every slot that has no word (7, 8, 76 and 127 after
        /// Init). ParseString reads each entry's text and paramType; this array is replaced
        /// whenever Init runs again.
        /// </summary>
        public static ScriptCommandDef[] command;
        /// <summary>
        /// Each statement writes its own slot by constant, so the order of the statements below has
        /// no effect; only the constants' values set the scan order. Every registered constant
        /// appears once, so no entry overwrites another.
        /// </summary>
        public static void Init()
        {
            // The size is 128 and the highest constant is 126, so slot 127 is free. Any
            // new constant must stay below 128, or the assignment for it throws
            // IndexOutOfRangeException.
            command = new ScriptCommandDef[128];
            // The ParamType chosen here decides what ParseString takes from the rest of the line:
            // None ignores it, Int converts it to a number, and String keeps it as text.
            command[COMMAND_SPAWN_EGG] = new ScriptCommandDef("spawnegg", ScriptCommandDef.ParamType.None);
            command[COMMAND_SET_BUS] = new ScriptCommandDef("setbus", ScriptCommandDef.ParamType.None);
            command[COMMAND_GOTHREE] = new ScriptCommandDef("gothree", ScriptCommandDef.ParamType.None);
            command[COMMAND_MINIONATE] = new ScriptCommandDef("minionate", ScriptCommandDef.ParamType.None);
            command[COMMAND_GIANT] = new ScriptCommandDef("giant", ScriptCommandDef.ParamType.None);
            command[COMMAND_KNOCKUP] = new ScriptCommandDef("knockup", ScriptCommandDef.ParamType.None);
            // A String command, so ParseString passes everything after the word and one separator
            // character through as the text argument.
            command[COMMAND_SPAWN_GRAB] = new ScriptCommandDef("spawngrab", ScriptCommandDef.ParamType.String);
            // An Int command whose number is read by Convert.ToInt32, with a failed read giving 0.
            command[COMMAND_IF_CHARGE_GOTO] = new ScriptCommandDef("ifchargegoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_DISCHARGE] = new ScriptCommandDef("discharge", ScriptCommandDef.ParamType.None);
            command[COMMAND_CHARGE_SMACK] = new ScriptCommandDef("chargesmack", ScriptCommandDef.ParamType.None);
            command[COMMAND_WOUND_GRABBER] = new ScriptCommandDef("woundgrabber", ScriptCommandDef.ParamType.None);
            command[COMMAND_CHECK_CHARGE_X] = new ScriptCommandDef("checkchargex", ScriptCommandDef.ParamType.None);
            command[COMMAND_POISON_GRABBER] = new ScriptCommandDef("poisongrabber", ScriptCommandDef.ParamType.None);
            command[COMMAND_CANPODS] = new ScriptCommandDef("canpods", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOLCANO] = new ScriptCommandDef("volcano", ScriptCommandDef.ParamType.None);
            command[COMMAND_MORTINUKE] = new ScriptCommandDef("mortinuke", ScriptCommandDef.ParamType.None);
            command[COMMAND_ELECTROSHIELD] = new ScriptCommandDef("electroshield", ScriptCommandDef.ParamType.None);
            command[COMMAND_GROUND_SLIDE] = new ScriptCommandDef("groundslide", ScriptCommandDef.ParamType.None);
            command[COMMAND_FACE_RIGHT] = new ScriptCommandDef("faceright", ScriptCommandDef.ParamType.None);
            command[COMMAND_HEART_RIP] = new ScriptCommandDef("heartrip", ScriptCommandDef.ParamType.None);
            command[COMMAND_BUFF_ATTACK] = new ScriptCommandDef("buffattack", ScriptCommandDef.ParamType.None);
            command[COMMAND_BUFF_DEFENSE] = new ScriptCommandDef("buffdefense", ScriptCommandDef.ParamType.None);
            command[COMMAND_BUFF_SPEED] = new ScriptCommandDef("buffspeed", ScriptCommandDef.ParamType.None);
            command[COMMAND_HEAL_ALLIES] = new ScriptCommandDef("healallies", ScriptCommandDef.ParamType.None);
            command[COMMAND_END_GRAB] = new ScriptCommandDef("endgrab", ScriptCommandDef.ParamType.None);
            command[COMMAND_GRAB_SCYTHE] = new ScriptCommandDef("grabscythe", ScriptCommandDef.ParamType.None);
            command[COMMAND_STRIKE_SCYTHE] = new ScriptCommandDef("strikescythe", ScriptCommandDef.ParamType.None);
            command[COMMAND_IF_HP50_GOTO] = new ScriptCommandDef("ifhp50goto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_HP25_GOTO] = new ScriptCommandDef("ifhp25goto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IF_HP75_GOTO] = new ScriptCommandDef("ifhp75goto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SET_REL_GOTO] = new ScriptCommandDef("setrelgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_CAR_SMASH_YOU] = new ScriptCommandDef("carsmashyou", ScriptCommandDef.ParamType.None);
            command[COMMAND_CAR_SMASH_ME] = new ScriptCommandDef("carsmashme", ScriptCommandDef.ParamType.None);
            command[COMMAND_SPAWNDEM] = new ScriptCommandDef("spawndem", ScriptCommandDef.ParamType.None);
            command[COMMAND_WARP] = new ScriptCommandDef("warp", ScriptCommandDef.ParamType.None);
            command[COMMAND_CHOPPER] = new ScriptCommandDef("chopper", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_JAB] = new ScriptCommandDef("voxjab", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_FIERCE] = new ScriptCommandDef("voxfierce", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_HIT] = new ScriptCommandDef("voxhit", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_SCREAM] = new ScriptCommandDef("voxscream", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_GROWL] = new ScriptCommandDef("voxgrowl", ScriptCommandDef.ParamType.None);
            command[COMMAND_VOX_LAUGH] = new ScriptCommandDef("voxlaugh", ScriptCommandDef.ParamType.None);
                        command[COMMAND_GRABFREE] = new ScriptCommandDef("grabfree", ScriptCommandDef.ParamType.None);
            // "giveweapon" and "giveweap2" share their first eight letters, but neither word is a
            // prefix of the other, so each line still matches only one of them.
            command[COMMAND_GIVEWEAPON] = new ScriptCommandDef("giveweapon", ScriptCommandDef.ParamType.String);
            command[COMMAND_GIVEWEAP2] = new ScriptCommandDef("giveweap2", ScriptCommandDef.ParamType.String);
            command[COMMAND_DARK_FIRE_TARG] = new ScriptCommandDef("darkfiretarg", ScriptCommandDef.ParamType.None);
            command[COMMAND_JOYJUMP] = new ScriptCommandDef("joyjump", ScriptCommandDef.ParamType.None);
            // For example, "setanim walk" yields id 1 with text "walk" and integer -1.
            command[COMMAND_SETANIM] = new ScriptCommandDef("setanim", ScriptCommandDef.ParamType.String);
            // For example, "gotoframe 12" yields id 2 with integer 12 and empty text.
            command[COMMAND_GOTOFRAME] = new ScriptCommandDef("gotoframe", ScriptCommandDef.ParamType.Int);
            command[COMMAND_EGOTOFRAME] = new ScriptCommandDef("egotoframe", ScriptCommandDef.ParamType.Int);
            command[COMMAND_HOVER] = new ScriptCommandDef("hover", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SETJUMP] = new ScriptCommandDef("setjump", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SLIDE] = new ScriptCommandDef("slide", ScriptCommandDef.ParamType.Int);
            command[COMMAND_BACKUP] = new ScriptCommandDef("backup", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SETATKGOTO] = new ScriptCommandDef("setatkgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SET_GRAB_GOTO] = new ScriptCommandDef("setgrabgoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_LOCAL_SLOW] = new ScriptCommandDef("localslow", ScriptCommandDef.ParamType.Int);
            command[COMMAND_CLEARGOTOS] = new ScriptCommandDef("cleargotos", ScriptCommandDef.ParamType.None);
            command[COMMAND_CLEAR_REL] = new ScriptCommandDef("clearrel", ScriptCommandDef.ParamType.None);
            command[COMMAND_FLOAT] = new ScriptCommandDef("float", ScriptCommandDef.ParamType.None);
            command[COMMAND_UNFLOAT] = new ScriptCommandDef("unfloat", ScriptCommandDef.ParamType.None);
            command[COMMAND_MORTI_GHOST] = new ScriptCommandDef("mortighost", ScriptCommandDef.ParamType.None);
            // "killme" in slot 11 is a prefix of "killmenow" in slot 28 and is scanned first;
            // among the words registered here this is the only pair where one word is a prefix of
            // another.
            command[COMMAND_KILLME] = new ScriptCommandDef("killme", ScriptCommandDef.ParamType.None);
            // This registration is also what ParseString's exclusion reads, through
            // command[Command_KILL_ME_NOW].text, when it keeps slot 11 from claiming "killmenow"
            // lines.
            command[Command_KILL_ME_NOW] = new ScriptCommandDef("killmenow", ScriptCommandDef.ParamType.None);
            command[COMMAND_ETHEREAL] = new ScriptCommandDef("ethereal", ScriptCommandDef.ParamType.None);
            command[COMMAND_SOLID] = new ScriptCommandDef("solid", ScriptCommandDef.ParamType.None);
            command[COMMAND_GHOST] = new ScriptCommandDef("ghost", ScriptCommandDef.ParamType.None);
            command[COMMAND_DOLL] = new ScriptCommandDef("doll", ScriptCommandDef.ParamType.None);
            command[Command_SetLandAnim] = new ScriptCommandDef("setlandanim", ScriptCommandDef.ParamType.String);
            command[Command_SetFall] = new ScriptCommandDef("setfall", ScriptCommandDef.ParamType.Int);
            command[COMMAND_DEATHCHECK] = new ScriptCommandDef("deathcheck", ScriptCommandDef.ParamType.None);
            command[COMMAND_GRAB_THROW] = new ScriptCommandDef("grabthrow", ScriptCommandDef.ParamType.None);
            command[Command_IfUpGoto] = new ScriptCommandDef("ifupgoto", ScriptCommandDef.ParamType.Int);
            command[Command_IfDownGoto] = new ScriptCommandDef("ifdowngoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IFFALLGOTO] = new ScriptCommandDef("iffallgoto", ScriptCommandDef.ParamType.Int);
            command[Command_SpeedFac] = new ScriptCommandDef("speedfac", ScriptCommandDef.ParamType.Int);
            command[Command_Slow] = new ScriptCommandDef("slow", ScriptCommandDef.ParamType.Int);
            command[Command_Play] = new ScriptCommandDef("play", ScriptCommandDef.ParamType.String);
            command[COMMAND_VOX_DIE] = new ScriptCommandDef("voxdie", ScriptCommandDef.ParamType.None);
            command[Command_CanCancel] = new ScriptCommandDef("cancancel", ScriptCommandDef.ParamType.None);
            command[COMMAND_QUAKE] = new ScriptCommandDef("quake", ScriptCommandDef.ParamType.Int);
            command[COMMAND_NOBLOCK] = new ScriptCommandDef("noblock", ScriptCommandDef.ParamType.None);
            command[COMMAND_ALLBLOCK] = new ScriptCommandDef("allblock", ScriptCommandDef.ParamType.None);
            command[COMMAND_SPRE_PADDLE] = new ScriptCommandDef("sprepaddle", ScriptCommandDef.ParamType.None);
            command[COMMAND_SPRE_DEFIB] = new ScriptCommandDef("spredefib", ScriptCommandDef.ParamType.None);
            command[COMMAND_IFR25GOTO] = new ScriptCommandDef("ifr25goto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IFR50GOTO] = new ScriptCommandDef("ifr50goto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_IFR75GOTO] = new ScriptCommandDef("ifr75goto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_WIDTH] = new ScriptCommandDef("width", ScriptCommandDef.ParamType.Int);
            command[COMMAND_RUNSPEED] = new ScriptCommandDef("runspeed", ScriptCommandDef.ParamType.Int);
            // "hp" is only two letters and matches any line that starts with them; no other word
            // registered here begins with "hp", so no other command competes for those lines.
            command[COMMAND_HP] = new ScriptCommandDef("hp", ScriptCommandDef.ParamType.Int);
            command[COMMAND_HASWEAPON] = new ScriptCommandDef("hasweapon", ScriptCommandDef.ParamType.String);
            command[COMMAND_RANDWEAPON] = new ScriptCommandDef("randweapon", ScriptCommandDef.ParamType.String);
            command[COMMAND_DEFREACH] = new ScriptCommandDef("defreach", ScriptCommandDef.ParamType.Int);
            command[COMMAND_BIGGIE] = new ScriptCommandDef("biggie", ScriptCommandDef.ParamType.None);
            command[COMMAND_BOSS] = new ScriptCommandDef("boss", ScriptCommandDef.ParamType.None);
            command[COMMAND_CARWIDTH] = new ScriptCommandDef("carwidth", ScriptCommandDef.ParamType.Int);
            command[COMMAND_HEIGHT] = new ScriptCommandDef("height", ScriptCommandDef.ParamType.Int);
            command[COMMAND_CARHEIGHT] = new ScriptCommandDef("carheight", ScriptCommandDef.ParamType.Int);
            command[COMMAND_MIDJUMP] = new ScriptCommandDef("midjump", ScriptCommandDef.ParamType.None);
            command[COMMAND_SPAWNZOM] = new ScriptCommandDef("spawnzom", ScriptCommandDef.ParamType.None);
            command[COMMAND_ABOUTFACE] = new ScriptCommandDef("aboutface", ScriptCommandDef.ParamType.None);
            command[COMMAND_GODZILLA] = new ScriptCommandDef("godzilla", ScriptCommandDef.ParamType.None);
            command[COMMAND_SETSTRONGGOTO] = new ScriptCommandDef("setstronggoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_HAS_PARASITE] = new ScriptCommandDef("hasparasite", ScriptCommandDef.ParamType.None);
            command[COMMAND_SET_TRUCKASITE] = new ScriptCommandDef("settruckasite", ScriptCommandDef.ParamType.None);
            command[COMMAND_SET_LARVA] = new ScriptCommandDef("setlarva", ScriptCommandDef.ParamType.None);
            command[COMMAND_RIGHTFIBWAIT] = new ScriptCommandDef("rightfibwait", ScriptCommandDef.ParamType.None);
            command[COMMAND_LEFTFIBWAIT] = new ScriptCommandDef("leftfibwait", ScriptCommandDef.ParamType.None);
            command[COMMAND_DEFIBWAIT] = new ScriptCommandDef("defibwait", ScriptCommandDef.ParamType.None);
            command[COMMAND_IFDEFIBBINGGOTO] = new ScriptCommandDef("ifdefibbinggoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_SETDYING] = new ScriptCommandDef("setdying", ScriptCommandDef.ParamType.None);
            command[COMMAND_IFDYINGGOTO] = new ScriptCommandDef("ifdyinggoto", ScriptCommandDef.ParamType.Int);
            command[COMMAND_TOAST] = new ScriptCommandDef("toast", ScriptCommandDef.ParamType.None);
            command[COMMAND_TOFFSET] = new ScriptCommandDef("toffset", ScriptCommandDef.ParamType.Int);
            command[COMMAND_EATWEAPON] = new ScriptCommandDef("eatweapon", ScriptCommandDef.ParamType.None);
            command[COMMAND_CAN_BROOM] = new ScriptCommandDef("canbroom", ScriptCommandDef.ParamType.None);
            command[COMMAND_IS_DEMON] = new ScriptCommandDef("isdemon", ScriptCommandDef.ParamType.None);
            command[COMMAND_SET_BOAT] = new ScriptCommandDef("setboat", ScriptCommandDef.ParamType.None);
            command[COMMAND_BLOCKER] = new ScriptCommandDef("blocker", ScriptCommandDef.ParamType.None);
            command[COMMAND_BIG_BLOCKER] = new ScriptCommandDef("bigblocker", ScriptCommandDef.ParamType.None);
            command[COMMAND_NO_LITTLE_GRAB] = new ScriptCommandDef("nolittlegrab", ScriptCommandDef.ParamType.None);
            command[COMMAND_W1_MODE] = new ScriptCommandDef("w1mode", ScriptCommandDef.ParamType.None);
            command[COMMAND_W2_MODE] = new ScriptCommandDef("w2mode", ScriptCommandDef.ParamType.None);
        }
        /// <summary>
        /// Requires Init to have run and line to be non-null, or a NullReferenceException is
        /// thrown. Matching uses ordinal string equality, so it is case-sensitive and anchored at
        /// index 0: "GotoFrame 3" or " gotoframe 3" matches nothing and returns null.
        /// </summary>
        public static ScriptCommand ParseString(	string line)
        {
            // Scans from index 0 upward and the first match wins. A word that is a prefix of a
            // word at a higher index therefore takes that word's lines, so slot order decides
            // which command a line becomes, except that "killme" leaves "killmenow" lines alone.
            for (int i = 0; i < command.Length; i++)
            {
                // The length test runs first so that Substring(0, n) never reads past the end of a
                // line shorter than the word. For example, "hp" against "height 40" fails the
                // equality test, while "height" passes it. The extra clause stops only slot 11
                // ("killme") from claiming a line that starts with "killmenow", so that line
                // reaches slot 28.
                if (command[i] != null && line.Length >= command[i].text.Length && line.Substring(0, command[i].text.Length) == command[i].text
                    && !(i == COMMAND_KILLME && line.StartsWith(command[Command_KILL_ME_NOW].text, StringComparison.Ordinal)))
                {
                    // Each branch returns at once, so the rest of the table is never checked after
                    // the first match.
                    switch (command[i].paramType)
                    {
                        case ScriptCommandDef.ParamType.Int:
                            try
                            {
                                // Skips the word plus exactly one character of any kind. For
                                // "gotoframe 12", the word has 9 characters, Substring(10) gives
                                // "12", and the result is 12. "gotoframe:12" parses the same way.
                                // Convert.ToInt32 accepts whitespace around the digits, so
                                // "gotoframe  12" with two spaces also gives 12.
                                return new ScriptCommand(i, Convert.ToInt32(line.Substring(command[i].text.Length + 1)), "");
                            }
                            catch (Exception)
                            {
                                // Every failure lands here with 0: "gotoframe" alone
                                // (Substring(10) on 9 characters throws
                                // ArgumentOutOfRangeException), "gotoframe x" (FormatException),
                                // and a number beyond int range (OverflowException). Callers
                                // therefore cannot tell a missing or bad number from a written 0.
                                return new ScriptCommand(i, 0, "");
                            }
                        case ScriptCommandDef.ParamType.String:
                            // No try covers this branch. A line that is exactly the word, such as
                            // "setanim", makes Substring(8) on 7 characters throw
                            // ArgumentOutOfRangeException out to the caller. "setanim " with one
                            // trailing space yields empty text. Anything after the separator,
                            // trailing spaces included, is kept unchanged.
                            return new ScriptCommand(i, -1, line.Substring(command[i].text.Length + 1));
                        default:
                            // Text after the word is not checked. "floatabc" still returns id 10,
                            // because matching only tests the prefix. The -1 and empty text are
                            // the same defaults the other branches use for their unused field.
                            return new ScriptCommand(i, -1, "");
                    }
                }
            }
            // Reached when no non-null slot's word starts the line. This includes an empty line,
            // because every registered word is non-empty and fails the length test.
            return null;
        }
    }
}
