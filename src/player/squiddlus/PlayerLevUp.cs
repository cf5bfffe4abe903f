////////////////////////////////////////////////////////////
// Class for the squiddlus levelup gadget
////////////////////////////////////////////////////////////

using System;
using System.IO;
using System.Text;
using System.Globalization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CharlieWin.text;
using CharlieWin.sfx;
using CharlieWin.character;

namespace CharlieWin.player.squiddlus
{
    /// <summary>
    /// Squiddlus level up menu
    /// </summary>
    public class PlayerLevUp
    {
        /// <summary>
        /// The CURSOR_ values double as indices into me.stats.stat. The stat-picker cursor
        /// therefore selects the stat row directly, and GetCanPoints, the +2 step in Update and the
        /// rows in Prepare all index the stats by these four numbers.
        /// </summary>
        public const int CURSOR_STRENGTH = 0;
        public const int CURSOR_SHIELD = CURSOR_STRENGTH + 1;
        public const int CURSOR_SPEED = CURSOR_SHIELD + 1;
        public const int CURSOR_ANARCHI = CURSOR_SPEED + 1;
        // Unlock icons
        public const int ICON_STOMP = 12;
        /// <summary>
        /// Each ICON_ value is a frame index into the "squiddlus" texture, chained by +1 from 12.
        /// Inserting a constant shifts every later value. Worked through, ICON_HEART is 32 and
        /// ICON_OVERDRIVE_3 is 77. SetText and Prepare also add 69 to these values to pick an
        /// EmailBank entry, so the chain fixes both the sprite and the text shown for each unlock.
        /// </summary>
        public const int ICON_CHARLIE_1 = ICON_STOMP + 1;
        public const int ICON_LESTER_1 = ICON_CHARLIE_1 + 1;
        public const int ICON_TOMMY_1 = ICON_LESTER_1 + 1;
        public const int ICON_REX_1 = ICON_TOMMY_1 + 1;
        public const int ICON_CHARLIE_TEAM = ICON_REX_1 + 1;
        public const int ICON_LESTER_TEAM = ICON_CHARLIE_TEAM + 1;
        public const int ICON_TOMMY_TEAM = ICON_LESTER_TEAM + 1;
        public const int ICON_REX_TEAM = ICON_TOMMY_TEAM + 1;
        public const int ICON_COUNTER = ICON_REX_TEAM + 1;
        public const int ICON_CHARLIE_2 = ICON_COUNTER + 1;
        public const int ICON_LESTER_2 = ICON_CHARLIE_2 + 1;
        public const int ICON_TOMMY_2 = ICON_LESTER_2 + 1;
        public const int ICON_REX_2 = ICON_TOMMY_2 + 1;
        public const int ICON_INV_35 = ICON_REX_2 + 1;
        public const int ICON_INV_40 = ICON_INV_35 + 1;
        public const int ICON_INV_45 = ICON_INV_40 + 1;
        public const int ICON_INV_50 = ICON_INV_45 + 1;
        public const int ICON_INV_55 = ICON_INV_50 + 1;
        public const int ICON_INV_60 = ICON_INV_55 + 1;
        /// <summary>
        /// ICON_HEART (32) is also the length of the unlock array built in the constructor, so it
        /// sets the unlock ids available and the size of the saved data.
        /// </summary>
        public const int ICON_HEART = ICON_INV_60 + 1;
        public const int ICON_ITEM_3 = ICON_HEART + 1;
        public const int ICON_ITEM_4 = ICON_ITEM_3 + 1;
        public const int ICON_ITEM_5 = ICON_ITEM_4 + 1;
        public const int ICON_ITEM_6 = ICON_ITEM_5 + 1;
        public const int ICON_ITEM_7 = ICON_ITEM_6 + 1;
        public const int ICON_ITEM_8 = ICON_ITEM_7 + 1;
        public const int ICON_ITEM_INF = ICON_ITEM_8 + 1;
        /// <summary>
        /// The Kelly frames (40 to 42) come after the item frames, not next to the other
        /// characters' hero-skill frames. GetIdxFromUnlock picks them by character index, not by
        /// position.
        /// </summary>
        public const int ICON_KELLY_1 = ICON_ITEM_INF + 1;
        public const int ICON_KELLY_2 = ICON_KELLY_1 + 1;
        public const int ICON_KELLY_TEAM = ICON_KELLY_2 + 1;
        public const int ICON_CHARLIE_PASSIVE_1_THROW = ICON_KELLY_TEAM + 1;
        public const int ICON_LESTER_PASSIVE_1_SLASHER = ICON_CHARLIE_PASSIVE_1_THROW + 1;
        public const int ICON_TOMMY_PASSIVE_1_CHAINSAW = ICON_LESTER_PASSIVE_1_SLASHER + 1;
        public const int ICON_REX_PASSIVE_1_BLUDGEON = ICON_TOMMY_PASSIVE_1_CHAINSAW + 1;
        public const int ICON_KELLY_PASSIVE_1_SPEED = ICON_REX_PASSIVE_1_BLUDGEON + 1;
        public const int ICON_CHARLIE_PASSIVE_2_GUNS = ICON_KELLY_PASSIVE_1_SPEED + 1;
        public const int ICON_LESTER_PASSIVE_2_CRITS = ICON_CHARLIE_PASSIVE_2_GUNS + 1;
        public const int ICON_TOMMY_PASSIVE_2_SPLODER = ICON_LESTER_PASSIVE_2_CRITS + 1;
        public const int ICON_REX_PASSIVE_2_DAXE = ICON_TOMMY_PASSIVE_2_SPLODER + 1;
        public const int ICON_KELLY_PASSIVE_2_BLOCK = ICON_REX_PASSIVE_2_DAXE + 1;
        /// <summary>
        /// The PASSIVE_3 names are aliases, not new frames. Charlie's third passive reuses Kelly's
        /// first-passive frame (47), and Lester's reuses Tommy's chainsaw frame (45), and so on.
        /// Through the +69 offset, each alias also shows the same email text as its source.
        /// </summary>
        public const int ICON_CHARLIE_PASSIVE_3_SPEED = ICON_KELLY_PASSIVE_1_SPEED;
        public const int ICON_LESTER_PASSIVE_3_CHAINSAW = ICON_TOMMY_PASSIVE_1_CHAINSAW;
        public const int ICON_TOMMY_PASSIVE_3_BLUDGEON = ICON_REX_PASSIVE_1_BLUDGEON;
        public const int ICON_REX_PASSIVE_3_BLOCK = ICON_KELLY_PASSIVE_2_BLOCK;
        public const int ICON_KELLY_PASSIVE_3_CRITS = ICON_LESTER_PASSIVE_2_CRITS;
        /// <summary>
        /// Tier II passive frames continue after the last tier-one passive frame and run from 53 to
        /// 62. The tier III frames below run from 63 to 72. Each tier repeats the third-passive
        /// aliasing pattern.
        /// </summary>
        public const int ICON_CHARLIE_PASSIVE_1_THROW_2 = ICON_KELLY_PASSIVE_2_BLOCK + 1;
        public const int ICON_LESTER_PASSIVE_1_SLASHER_2 = ICON_CHARLIE_PASSIVE_1_THROW_2 + 1;
        public const int ICON_TOMMY_PASSIVE_1_CHAINSAW_2 = ICON_LESTER_PASSIVE_1_SLASHER_2 + 1;
        public const int ICON_REX_PASSIVE_1_BLUDGEON_2 = ICON_TOMMY_PASSIVE_1_CHAINSAW_2 + 1;
        public const int ICON_KELLY_PASSIVE_1_SPEED_2 = ICON_REX_PASSIVE_1_BLUDGEON_2 + 1;
        public const int ICON_CHARLIE_PASSIVE_2_GUNS_2 = ICON_KELLY_PASSIVE_1_SPEED_2 + 1;
        public const int ICON_LESTER_PASSIVE_2_CRITS_2 = ICON_CHARLIE_PASSIVE_2_GUNS_2 + 1;
        public const int ICON_TOMMY_PASSIVE_2_SPLODER_2 = ICON_LESTER_PASSIVE_2_CRITS_2 + 1;
        public const int ICON_REX_PASSIVE_2_DAXE_2 = ICON_TOMMY_PASSIVE_2_SPLODER_2 + 1;
        public const int ICON_KELLY_PASSIVE_2_BLOCK_2 = ICON_REX_PASSIVE_2_DAXE_2 + 1;
        public const int ICON_CHARLIE_PASSIVE_3_SPEED_2 = ICON_KELLY_PASSIVE_1_SPEED_2;
        public const int ICON_LESTER_PASSIVE_3_CHAINSAW_2 = ICON_TOMMY_PASSIVE_1_CHAINSAW_2;
        public const int ICON_TOMMY_PASSIVE_3_BLUDGEON_2 = ICON_REX_PASSIVE_1_BLUDGEON_2;
        public const int ICON_REX_PASSIVE_3_BLOCK_2 = ICON_KELLY_PASSIVE_2_BLOCK_2;
        public const int ICON_KELLY_PASSIVE_3_CRITS_2 = ICON_LESTER_PASSIVE_2_CRITS_2;
        public const int ICON_CHARLIE_PASSIVE_1_THROW_3 = ICON_KELLY_PASSIVE_2_BLOCK_2 + 1;
        public const int ICON_LESTER_PASSIVE_1_SLASHER_3 = ICON_CHARLIE_PASSIVE_1_THROW_3 + 1;
        public const int ICON_TOMMY_PASSIVE_1_CHAINSAW_3 = ICON_LESTER_PASSIVE_1_SLASHER_3 + 1;
        public const int ICON_REX_PASSIVE_1_BLUDGEON_3 = ICON_TOMMY_PASSIVE_1_CHAINSAW_3 + 1;
        public const int ICON_KELLY_PASSIVE_1_SPEED_3 = ICON_REX_PASSIVE_1_BLUDGEON_3 + 1;
        public const int ICON_CHARLIE_PASSIVE_2_GUNS_3 = ICON_KELLY_PASSIVE_1_SPEED_3 + 1;
        public const int ICON_LESTER_PASSIVE_2_CRITS_3 = ICON_CHARLIE_PASSIVE_2_GUNS_3 + 1;
        public const int ICON_TOMMY_PASSIVE_2_SPLODER_3 = ICON_LESTER_PASSIVE_2_CRITS_3 + 1;
        public const int ICON_REX_PASSIVE_2_DAXE_3 = ICON_TOMMY_PASSIVE_2_SPLODER_3 + 1;
        public const int ICON_KELLY_PASSIVE_2_BLOCK_3 = ICON_REX_PASSIVE_2_DAXE_3 + 1;
        public const int ICON_CHARLIE_PASSIVE_3_SPEED_3 = ICON_KELLY_PASSIVE_1_SPEED_3;
        public const int ICON_LESTER_PASSIVE_3_CHAINSAW_3 = ICON_TOMMY_PASSIVE_1_CHAINSAW_3;
        public const int ICON_TOMMY_PASSIVE_3_BLUDGEON_3 = ICON_REX_PASSIVE_1_BLUDGEON_3;
        public const int ICON_REX_PASSIVE_3_BLOCK_3 = ICON_KELLY_PASSIVE_2_BLOCK_3;
        public const int ICON_KELLY_PASSIVE_3_CRITS_3 = ICON_LESTER_PASSIVE_2_CRITS_3;
        /// <summary>
        /// The heart and overdrive follow-up tiers come after the tier III passives, at 73 to 77.
        /// </summary>
        public const int ICON_HEART_2 = ICON_KELLY_PASSIVE_2_BLOCK_3 + 1;
        public const int ICON_HEART_3 = ICON_HEART_2 + 1;
        public const int ICON_OVERDRIVE = ICON_HEART_3 + 1;
        public const int ICON_OVERDRIVE_2 = ICON_OVERDRIVE + 1;
        public const int ICON_OVERDRIVE_3 = ICON_OVERDRIVE_2 + 1;

        /// <summary>
        /// Owning player. The menu reaches the squiddlus level, email, inventory, camera phone,
        /// tutorial and net flags through it.
        /// </summary>
        Player p;
        /// <summary>
        /// Set by Activate. Cleared on close, or whenever the game state is not 2.
        /// </summary>
        public bool active;
        /// <summary>
        /// Open amount from 0 to 1, moved at 10 per second. Draw renders nothing at 0 and only
        /// shows the live camera content at exactly 1.
        /// </summary>
        public float alpha;
        /// <summary>
        /// Localised labels stored in fixed slots; see the constructor for the slot layout.
        /// </summary>
        private StringBuilder[] strs;
        /// <summary>
        /// Prompt drawn under the selected tile while a pick is possible.
        /// </summary>
        private StringBuilder A_CONFIRM;
        /// <summary>
        /// In the stat picker, the stat row from 0 to 3. In unlock mode, a slot in unlockOption
        /// from 0 to 4.
        /// </summary>
        private int cursor;
        /// <summary>
        /// Per-slot glow from 0 to 1. Its five entries cover both the four stat rows and the five
        /// unlock slots.
        /// </summary>
        private float[] selAlpha;
        /// <summary>
        /// Stat points. Each one buys a +2 step on a stat.
        /// </summary>
        public int points;
        /// <summary>
        /// Points spent on unlocks. Saved by Write and copied by CopyFrom together with unlock.
        /// </summary>
        public int skillPoints;
        public float frame;
        public int phase;
        /// <summary>
        /// Vertical pixel offset subtracted from the Y of every scrolling element on the panel.
        /// </summary>
        private float scroll;
        /// <summary>
        /// Horizontal offset for the row of unlock tiles. Update eases it so the selected tile
        /// stays between x 90 and x 160.
        /// </summary>
        private float xScroll;
        /// <summary>
        /// Slide of the bottom status bar, from 0 to 1. It also enlarges the scroll range so the
        /// bar does not hide content.
        /// </summary>
        private float barOut;
        /// <summary>
        /// When true, Update and Prepare show the unlock picker instead of the stat picker.
        /// </summary>
        private bool skillUnlockMode;
        /// <summary>
        /// Pick animation clock. Below 1, input is accepted. A pick sets it to 1, then it counts up
        /// in seconds, and once past 2 the options are rebuilt or the mode ends.
        /// </summary>
        private float skillUnlockFrame;
        /// <summary>
        /// Unlock flags indexed by unlock id. Ids 2 to 31 are in use, and every loop starts at 2,
        /// so slots 0 and 1 stay unused.
        /// </summary>
        public bool[] unlock;
        /// <summary>
        /// Up to five unlock ids on offer, packed from slot 0, with -1 marking an empty slot.
        /// </summary>
        private int[] unlockOption;
        /// <summary>
        /// Title of the selected option. SetText replaces it.
        /// </summary>
        private StringBuilder titleStr;
        /// <summary>
        /// Wrapped body lines of the selected option. The unlock-mode scroll limit depends on its
        /// length.
        /// </summary>
        private StringBuilder[] bodyStr;

        public PlayerLevUp(Player p)
        {
            this.p = p;
            A_CONFIRM = new StringBuilder("[a] ");
            // Only the two-letter language code is checked. Russian gets its own labels, with the
            // label before the number and the generic points label even for skill counts. Every
            // other culture gets number-first labels. Prepare reaches these strings by computed
            // index, so both lists must keep the same 44 slots in the same order: 0 to 2 headers,
            // 3 to 11 for 1 to 9 points, 12 for "9+", 13 to 16 stat names, 17 to 21 for 1 to 5
            // skill points, 22 for "5+", 23 to 42 for 10 to 29 points, and 43 for "29+".
            string xLang = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            switch (xLang)
            {
                case "ru":
                    strs = new StringBuilder[] { 
		                new StringBuilder(CharlieText.releveler), 
		                new StringBuilder(CharlieText.no_points_1), 
		                new StringBuilder(CharlieText.no_points_2), 
		                new StringBuilder(CharlieText.points + " 1"), 
		                new StringBuilder(CharlieText.points + " 2"), 
		                new StringBuilder(CharlieText.points + " 3"), 
		                new StringBuilder(CharlieText.points + " 4"), 
		                new StringBuilder(CharlieText.points + " 5"), 
		                new StringBuilder(CharlieText.points + " 6"), 
		                new StringBuilder(CharlieText.points + " 7"), 
		                new StringBuilder(CharlieText.points + " 8"), 
		                new StringBuilder(CharlieText.points + " 9"), 
		                new StringBuilder(CharlieText.points + " 9+"), 
		                new StringBuilder(CharlieText.l_strength), 
		                new StringBuilder(CharlieText.l_defense), 
		                new StringBuilder(CharlieText.l_speed), 
		                new StringBuilder(CharlieText.l_anarchi), 
		                new StringBuilder(CharlieText.points + " 1"), 
		                new StringBuilder(CharlieText.points + " 2"), 
		                new StringBuilder(CharlieText.points + " 3"), 
		                new StringBuilder(CharlieText.points + " 4"), 
		                new StringBuilder(CharlieText.points + " 5"), 
		                new StringBuilder(CharlieText.points + " 5+"), 
		                new StringBuilder(CharlieText.points + " 10"), 
		                new StringBuilder(CharlieText.points + " 11"), 
		                new StringBuilder(CharlieText.points + " 12"), 
		                new StringBuilder(CharlieText.points + " 13"), 
		                new StringBuilder(CharlieText.points + " 14"), 
		                new StringBuilder(CharlieText.points + " 15"), 
		                new StringBuilder(CharlieText.points + " 16"), 
		                new StringBuilder(CharlieText.points + " 17"), 
		                new StringBuilder(CharlieText.points + " 18"), 
		                new StringBuilder(CharlieText.points + " 19"), 
		                new StringBuilder(CharlieText.points + " 20"), 
		                new StringBuilder(CharlieText.points + " 21"), 
		                new StringBuilder(CharlieText.points + " 22"), 
		                new StringBuilder(CharlieText.points + " 23"), 
		                new StringBuilder(CharlieText.points + " 24"), 
		                new StringBuilder(CharlieText.points + " 25"), 
		                new StringBuilder(CharlieText.points + " 26"), 
		                new StringBuilder(CharlieText.points + " 27"), 
		                new StringBuilder(CharlieText.points + " 28"), 
		                new StringBuilder(CharlieText.points + " 29"), 
		                new StringBuilder(CharlieText.points + " 29+"), 
	                };
                    break;
                default:
                    strs = new StringBuilder[] { 
		                new StringBuilder(CharlieText.releveler), 
		                new StringBuilder(CharlieText.no_points_1), 
		                new StringBuilder(CharlieText.no_points_2), 
		                new StringBuilder("1 " + CharlieText.point), 
		                new StringBuilder("2 " + CharlieText.points), 
		                new StringBuilder("3 " + CharlieText.points), 
		                new StringBuilder("4 " + CharlieText.points), 
		                new StringBuilder("5 " + CharlieText.points), 
		                new StringBuilder("6 " + CharlieText.points), 
		                new StringBuilder("7 " + CharlieText.points), 
		                new StringBuilder("8 " + CharlieText.points), 
		                new StringBuilder("9 " + CharlieText.points), 
		                new StringBuilder("9+ " + CharlieText.points), 
		                new StringBuilder(CharlieText.l_strength), 
		                new StringBuilder(CharlieText.l_defense), 
		                new StringBuilder(CharlieText.l_speed), 
		                new StringBuilder(CharlieText.l_anarchi), 
		                new StringBuilder("1 " + CharlieText.skill_point), 
		                new StringBuilder("2 " + CharlieText.skill_points), 
		                new StringBuilder("3 " + CharlieText.skill_points), 
		                new StringBuilder("4 " + CharlieText.skill_points), 
		                new StringBuilder("5 " + CharlieText.skill_points), 
		                new StringBuilder("5+ " + CharlieText.skill_points), 
		                new StringBuilder("10 " + CharlieText.points), 
		                new StringBuilder("11 " + CharlieText.points), 
		                new StringBuilder("12 " + CharlieText.points), 
		                new StringBuilder("13 " + CharlieText.points), 
		                new StringBuilder("14 " + CharlieText.points), 
		                new StringBuilder("15 " + CharlieText.points), 
		                new StringBuilder("16 " + CharlieText.points), 
		                new StringBuilder("17 " + CharlieText.points), 
		                new StringBuilder("18 " + CharlieText.points), 
		                new StringBuilder("19 " + CharlieText.points), 
		                new StringBuilder("20 " + CharlieText.points), 
		                new StringBuilder("21 " + CharlieText.points), 
		                new StringBuilder("22 " + CharlieText.points), 
		                new StringBuilder("23 " + CharlieText.points), 
		                new StringBuilder("24 " + CharlieText.points), 
		                new StringBuilder("25 " + CharlieText.points), 
		                new StringBuilder("26 " + CharlieText.points), 
		                new StringBuilder("27 " + CharlieText.points), 
		                new StringBuilder("28 " + CharlieText.points), 
		                new StringBuilder("29 " + CharlieText.points), 
		                new StringBuilder("29+ " + CharlieText.points), 
	                };
                    break;
            }

            // Five glow slots, enough for both layouts.
            selAlpha = new float[5];
            // ICON_HEART gives 32 flags, matching ids 2 to 31 used by PopulateUnlocks. Write, Read
            // and CopyFrom all walk this length.
            unlock = new bool[ICON_HEART];
            // Starts at zero. PopulateUnlocks writes the -1 markers before the option list is
            // used.
            unlockOption = new int[5];
        }

        /// <summary>
        /// Returns true only when there are stat points and at least one of the four stats is still
        /// under the cap for the current squiddlus level. For example, 3 points with every stat at
        /// the cap gives false. That switches Update and Prepare from the stat picker to the
        /// read-only list of owned unlocks, and the stat bar slides away.
        /// </summary>
        private bool GetCanPoints(Character me)
        {
            // Max stats?
            if (points > 0)
            {
                // The cap comes from CharStats for the squiddlus level. The per-stat checks in
                // Update and Prepare ask me.stats.GetLevdStatMax() instead.
                int xStatMax = CharStats.GetLevdStatMax(p.squiddlus.level);
                if (me.stats.stat[CURSOR_STRENGTH] >= xStatMax &&
                    me.stats.stat[CURSOR_SHIELD] >= xStatMax &&
                    me.stats.stat[CURSOR_SPEED] >= xStatMax &&
                    me.stats.stat[CURSOR_ANARCHI] >= xStatMax)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs once per frame. Outside game state 2 it forces the menu closed. While active, it
        /// runs either the unlock picker or the stat picker, then the glow fade, the close check
        /// and the open animation. While inactive, it watches for the level-up key and plays the
        /// close animation. Net status is flagged every active frame and on each open or close.
        /// </summary>
        internal void Update(Character me)
        {
            if (GameStateManager.gameState != 2)
            {
                active = false;
                // Marked every frame the state is not 2, even when the menu was already closed.
                p.net.needsNetWriteStatus = true;
                return;
            }

            // Computed once, before any input is handled. The picker, glow and bar therefore agree
            // on the same value for the whole frame, even when a point is spent in it.
            bool xCanPoints = GetCanPoints(me);

            // Active?
            if (active)
            {
                // Flagged on every open frame so that network status keeps being written while the
                // menu is shown.
                p.net.needsNetWriteStatus = true;

                if (skillUnlockMode)
                {
                    // Start closing Skill unlock mode?
                    if (skillUnlockFrame < 1)
                    {
                        // Get number of available options
                        int xOptions = 5;
                        // PopulateUnlocks packs ids from slot 0, so the lowest empty slot sets the
                        // count. The checks run from slot 4 downward, so the last one that matches
                        // wins. Example: with [2,3,-1,-1,-1], the count goes 4, 3, 2, and slot 1
                        // is filled, so it stays 2. If slot 0 is empty too, the count stays 1.
                        if (unlockOption[4] < 0) { xOptions = 4; }
                        if (unlockOption[3] < 0) { xOptions = 3; }
                        if (unlockOption[2] < 0) { xOptions = 2; }
                        if (unlockOption[1] < 0) { xOptions = 1; }
                        // Check if cursor is out of bounds
                        if (cursor >= xOptions) { cursor = xOptions - 1; SetText(me); }

                        // move cursor?
                        if (me.charKeys.keyTapLeft == true)
                        {
                            // Adding count minus one and taking the remainder steps left with
                            // wraparound. With 3 options, cursor 0 goes to 2. SetText then reloads
                            // the description for the new slot.
                            cursor = (cursor + (xOptions - 1)) % xOptions;

                            Sound.PlaySnd(Sound.Category.FX, "throw");
                            SetText(me);
                        }
                        if (me.charKeys.keyTapRight == true)
                        {
                            // Steps right with wraparound. With 3 options, cursor 2 goes to 0.
                            cursor = (cursor + 1) % xOptions;

                            Sound.PlaySnd(Sound.Category.FX, "swing");
                            SetText(me);
                        }

                        // scroll text
                        scroll += me.charKeys.keyMove.Y * Game1.frameTime * 300;
                        // The stick scrolls the description at 300 px per second. The upper limit
                        // is 30 px per body line minus 70, plus up to 36 while the bar is out. For
                        // example, 8 lines with the bar fully out gives 240 - 70 + 36 = 206.
                        if (scroll < 0) { scroll = 0; }
                        float xScrollMax = bodyStr.Length * 30 - 70;
                        xScrollMax += barOut * 36;
                        if (scroll > xScrollMax) { scroll = xScrollMax; }

                        // A pick needs a skill point. The point is taken first, then the flag is
                        // set. The clock then jumps to 1, so input is ignored until the pick
                        // animation ends. SendEmail queues the email for the chosen id, if there
                        // is one.
                        if ((me.charKeys.keyJump == true || me.charKeys.keySpecialA == true) && skillPoints > 0)
                        {
                            skillPoints--;
                            // Squiddlus sfx
                            Sound.PlaySnd(Sound.Category.FX, "phonepop");
                            // Unlock
                            try
                            {
                                unlock[unlockOption[cursor]] = true;
                            }
                            catch
                            {
                            }
                            // Email feedback
                            skillUnlockFrame = 1;
                            SendEmail(me, unlockOption[cursor]);
                        }

                        // Scroll the options horizontal
                        float xXPos = 90 + cursor * 124 - xScroll;
                        // xXPos is the selected tile's screen x, using the same 124 px step as
                        // Prepare. xXScale is a per-frame easing factor capped at 1. At 60 fps it
                        // is 1/3: with cursor 2 and xScroll 0, the tile sits at 338, which is 178
                        // past the 160 limit, so xScroll gains about 59 this frame. Tiles left of
                        // 90 pull xScroll back in the same way.
                        float xXScale = Game1.frameTime * 20;
                        if (xXScale > 1) { xXScale = 1; }
                        float xXCenterMax = 160;
                        if (xXPos > xXCenterMax) { xScroll += (xXPos - xXCenterMax) * xXScale; }
                        if (xXPos < 90) { xScroll += (xXPos - 90) * xXScale; }
                    }
                    else
                    {
                        // After a pick, the clock counts up in seconds. Once it passes 2, about
                        // one second after the pick, the menu either offers a fresh set of options
                        // or leaves unlock mode.
                        skillUnlockFrame += Game1.frameTime;
                        if (skillUnlockFrame > 2)
                        {
                            if (skillPoints > 0)
                            {
                                // Set
                                PopulateUnlocks(me);
                                // A rebuild can offer fewer options, so an empty selected slot
                                // sends the cursor to the first slot. SetText only runs when that
                                // slot holds an id.
                                if (unlockOption[cursor] < 0) { cursor = 0; }
                                if (unlockOption[cursor] >= 0) { SetText(me); }
                                // And reopen
                                skillUnlockFrame = 0;
                            }
                            else
                            {
                                // With no skill points left, the menu falls back to the stat
                                // picker at its first row. The stat picker is active from the next
                                // frame.
                                cursor = 0;
                                skillUnlockMode = false;
                            }
                        }
                    }

                    // The bottom bar slides fully in or out in 0.2 s, at 5 per second. It stays
                    // out while skill points remain.
                    if (skillPoints > 0)
                    {
                        if (barOut < 1) { barOut += Game1.frameTime * 5; }
                        if (barOut > 1) { barOut = 1; }
                    }
                    else
                    {
                        if (barOut > 0) { barOut -= Game1.frameTime * 5; }
                        if (barOut < 0) { barOut = 0; }
                    }
                }
                else
                {
                    // Stat picker. Cursor movement and spending only happen while a point can be
                    // spent somewhere.
                    if (xCanPoints == true)
                    {
                        // move cursor?
                        if (me.charKeys.keyTapUp == true)
                        {
                            // (cursor + 3) % 4 steps up with wraparound over the four stats, so 0
                            // goes to 3. Down steps the other way, so 3 goes to 0.
                            cursor = (cursor + 3) % 4;
                            Sound.PlaySnd(Sound.Category.FX, "throw");
                        }
                        if (me.charKeys.keyTapDown == true)
                        {
                            cursor = (cursor + 1) % 4;
                            Sound.PlaySnd(Sound.Category.FX, "swing");
                        }

                        // Set stat
                        if ((me.charKeys.keyJump == true || me.charKeys.keySpecialA == true) && xCanPoints == true &&
                            me.stats.stat[cursor] < me.stats.GetLevdStatMax())
                        {
                            // Each point adds 2 to the selected stat, clamped to the cap. A stat
                            // one below the cap still costs a full point: 9 with a cap of 10 goes
                            // to 11, then back to 10. The check before this stops spending on a
                            // stat already at the cap.
                            points--;
                            Sound.PlaySnd(Sound.Category.FX, "phonepop");
                            me.stats.stat[cursor] += 2;
                            if (me.stats.stat[cursor] > me.stats.GetLevdStatMax())
                            {
                                me.stats.stat[cursor] = me.stats.GetLevdStatMax();
                            }
                        }

                        // scroll bar
                        float xYPos = 60 + cursor * 82 - scroll;
                        // Keeps the selected row between y 60 and a lower limit of 210. That limit
                        // is raised by 40 while the bar is out, so the bar never hides the row.
                        // The 82 matches the 41*2 row spacing in Prepare. Example: cursor 3,
                        // scroll 0 and the bar out gives 306 against a limit of 170, so scroll
                        // eases toward 136.
                        float xYScale = Game1.frameTime * 20;
                        if (xYScale > 1) { xYScale = 1; }
                        float xYCenterMax = 210;
                        xYCenterMax -= barOut * 40;
                        if (xYPos > xYCenterMax) { scroll += (xYPos - xYCenterMax) * xYScale; }
                        if (xYPos < 60) { scroll += (xYPos - 60) * xYScale; }
                    }
                    else
                    {
                        // With no points to spend, the panel shows the read-only unlock list. The
                        // stick scrolls it freely at 1000 px per second.
                        scroll += me.charKeys.keyMove.Y * Game1.frameTime * 1000;
                        if (scroll < 0) { scroll = 0; }

                        // Only count the highest unlocked tier of each skill
                        float xScrollMax = 130;
                        // Each counted row adds 150 px, the 75*2 row spacing in Prepare, to a 130
                        // px base. A tier is left out when its next tier is unlocked: xSkip is
                        // cleared, and a cleared xSkip continues without counting. Example: with
                        // Passive 1 and II owned, 7 is left out because 21 is set, and 21 counts
                        // because 22 is not. Ids outside the switch always count. This switch must
                        // match the one in Prepare.
                        for (int i = 2; i < unlock.Length; i++)
                        {
                            if (unlock[i] == false) { continue; }

                            bool xSkip = true;
                            switch (i)
                            {
                                case 7: // Passive 1
                                    if (unlock[21] == true) { xSkip = false; }
                                    break;
                                case 21: // Passive 1 II
                                    if (unlock[22] == true) { xSkip = false; }
                                    break;
                                case 11: // Passive 2
                                    if (unlock[23] == true) { xSkip = false; }
                                    break;
                                case 23: // Passive 2 II
                                    if (unlock[24] == true) { xSkip = false; }
                                    break;
                                case 16: // Passive 3
                                    if (unlock[25] == true) { xSkip = false; }
                                    break;
                                case 25: // Passive 3 II
                                    if (unlock[26] == true) { xSkip = false; }
                                    break;
                                case 6: // Inv 35
                                    if (unlock[10] == true) { xSkip = false; }
                                    break;
                                case 10: // Inv 40
                                    if (unlock[15] == true) { xSkip = false; }
                                    break;
                                case 15: // Inv 45
                                    if (unlock[18] == true) { xSkip = false; }
                                    break;
                                case 8: // Item 3
                                    if (unlock[12] == true) { xSkip = false; }
                                    break;
                                case 12: // Item 4
                                    if (unlock[14] == true) { xSkip = false; }
                                    break;
                                case 14: // Item 5
                                    if (unlock[17] == true) { xSkip = false; }
                                    break;
                                case 17: // Item 6
                                    if (unlock[19] == true) { xSkip = false; }
                                    break;
                                case 19: // Item 7
                                    if (unlock[20] == true) { xSkip = false; }
                                    break;
                                case 13: // Heart
                                    if (unlock[27] == true) { xSkip = false; }
                                    break;
                                case 27: // Heart II
                                    if (unlock[28] == true) { xSkip = false; }
                                    break;
                                case 29: // Overdrive
                                    if (unlock[30] == true) { xSkip = false; }
                                    break;
                                case 30: // Overdrive II
                                    if (unlock[31] == true) { xSkip = false; }
                                    break;
                            }
                            if (xSkip == false) { continue; }
                            xScrollMax += 150;
                        }
                        if (scroll > xScrollMax) { scroll = xScrollMax; }
                    }
                    // The stat bar follows xCanPoints, so it slides away once no point can be
                    // spent.
                    if (xCanPoints == true)
                    {
                        if (barOut < 1) { barOut += Game1.frameTime * 5; }
                        if (barOut > 1) { barOut = 1; }
                    }
                    else
                    {
                        if (barOut > 0) { barOut -= Game1.frameTime * 5; }
                        if (barOut < 0) { barOut = 0; }
                    }
                }

                #region Selection glow effect
                // Glow fades at 5 per second, toward 1 on the cursor slot and toward 0 everywhere
                // else. The test also needs xCanPoints in unlock mode, so there the selected tile
                // only glows while stat points could still be spent.
                for (int i = 0; i < selAlpha.Length; i++)
                {
                    if (i == cursor && xCanPoints == true)
                    {
                        if (selAlpha[i] < 1) { selAlpha[i] += Game1.frameTime * 5; }
                        else { selAlpha[i] = 1; }
                    }
                    else
                    {
                        if (selAlpha[i] > 0) { selAlpha[i] -= Game1.frameTime * 5; }
                        else { selAlpha[i] = 0; }
                    }
                }
                #endregion

                // close?
                if ((me.charKeys.keyGrab == true || me.charKeys.keySpecialB == true || me.charKeys.keyLevup == true) || Game1.map.specialModeMgr.CanShowInv(me) == false)
                {
                    // Closes on grab, special B or the level-up key. It also closes as soon as the
                    // map mode no longer allows the inventory. The phone animation is only swapped
                    // back while "phone" is still playing, so an animation started meanwhile is
                    // left alone.
                    active = false;
                    p.net.needsNetWriteStatus = true;
                    if (Game1.map.specialModeMgr.IsAnimatedInvUse() == true)
                    {// Animated inventory check :o)
                        if (me.cAnim.animName == "phone")
                        {
                            me.cAnim.SetAnimation("phoneout");
                        }
                    }
                    Sound.PlaySnd(Sound.Category.FX, "throw");
                    Sound.PlaySnd(Sound.Category.FX, "phoneclick");
                }

                // Animate open
                if (alpha < 1)
                {
                    // Opens in 0.1 s, at 10 per second.
                    alpha += Game1.frameTime * 10;
                    if (alpha > 1) { alpha = 1; }
                }

            }
            else
            {
                if (me.charKeys.keyLevup == true)
                {
                    // Opening needs both the player's own inventory check and the map mode to
                    // allow it. The tutorial is told about the click even when a team-up then
                    // blocks the menu.
                    if (p.TryShowInv(me) == true && Game1.map.specialModeMgr.CanShowInv(me) == true)
                    {
                        p.tut.LevUpClick();

                        // Can active? lol
                        if (me.charTeamup.state == 0)
                        {
                            // Opens only while charTeamup.state is 0. The phone animation starts
                            // only when the character's own state is also 0 and the map uses
                            // animated inventory.
                            Activate(me);

                            p.net.needsNetWriteStatus = true;

                            // Animated inventory check :o)
                            if (me.state == 0)
                            {// Animated inventory check :o)
                                if (Game1.map.specialModeMgr.IsAnimatedInvUse() == true)
                                {
                                    me.cAnim.SetAnimation("phone");
                                }
                            }

                            // Squiddlus sfx
                            Sound.PlaySnd(Sound.Category.FX, "swing");
                            Sound.PlaySnd(Sound.Category.FX, "phoneclick");
                        }
                    }
                }

                // Animate close
                if (alpha > 0)
                {
                    // Fades out in 0.1 s. Draw stops rendering once alpha reaches 0.
                    alpha -= Game1.frameTime * 10;
                    if (alpha < 0) { alpha = 0; }
                }
            }
        }

        /// <summary>
        /// Maps a just-picked unlock id to an email id for p.email. Hero skills and the team attack
        /// also pick by me.defIdx, from 0 to 4. Ids not listed send nothing: every passive,
        /// overdrive, heart and inventory follow-ups past their listed tiers. An unknown defIdx
        /// also sends nothing.
        /// </summary>
        private void SendEmail(Character me, int id)
        {
            switch (id)
            {
                case 2: // Stomp
                    p.email.AddEmail(3);
                    break;
                case 13: // Heart
                    p.email.AddEmail(8);
                    break;
                case 5: // Counter
                    p.email.AddEmail(7);
                    break;
                case 8: // Item stock 3
                    p.email.AddEmail(9);
                    break;
                case 12: // Item stock 4
                    p.email.AddEmail(10);
                    break;
                case 14: // Item stock 5
                    p.email.AddEmail(11);
                    break;
                case 17: // Item stock 6
                    p.email.AddEmail(12);
                    break;
                case 19: // Item stock 7
                    p.email.AddEmail(13);
                    break;
                case 20: // Item stock infinite
                    p.email.AddEmail(15);
                    break;
                case 6: // Inv 35
                    p.email.AddEmail(16);
                    break;
                case 10: // Inv 40
                    p.email.AddEmail(17);
                    break;
                case 15: // Inv 45
                    p.email.AddEmail(18);
                    break;
                case 18: // Inv 50
                    p.email.AddEmail(19);
                    break;
                case 3: // Hero skill 1
                    {
                        switch (me.defIdx)
                        {
                            case 0: p.email.AddEmail(4); break; // Charlie
                            case 1: p.email.AddEmail(22); break; // Lester
                            case 2: p.email.AddEmail(25); break; // Tommy
                            case 3: p.email.AddEmail(28); break; // Rex
                            case 4: p.email.AddEmail(31); break; // Kelly
                        }
                        break;
                    }
                case 9: // Hero skill 2
                    {
                        switch (me.defIdx)
                        {
                            case 0: p.email.AddEmail(5); break; // Charlie
                            case 1: p.email.AddEmail(23); break; // Lester
                            case 2: p.email.AddEmail(26); break; // Tommy
                            case 3: p.email.AddEmail(29); break; // Rex
                            case 4: p.email.AddEmail(32); break; // Kelly
                        }
                        break;
                    }
                case 4: // Team attack
                    {
                        switch (me.defIdx)
                        {
                            case 0: p.email.AddEmail(6); break; // Charlie
                            case 1: p.email.AddEmail(24); break; // Lester
                            case 2: p.email.AddEmail(27); break; // Tommy
                            case 3: p.email.AddEmail(30); break; // Rex
                            case 4: p.email.AddEmail(33); break; // Kelly
                        }
                        break;
                    }
                #region Passive positions
                // Passive unlocks are listed but queue no email.
                case 7: // Passive 1
                    break;
                case 11: // Passive 2
                    break;
                case 16: // Passive 3
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Turns on the levup display
        /// </summary>
        /// <param name="me"></param>
        internal void Activate(Character me)
        {
            // No double gadget hero can be active
            p.squiddlus.active = false;
            // Closes the other phone gadgets so only this screen is open. The inventory nudge is
            // zeroed because Draw adds p.inv.nudgeVec to the phone position.
            p.camPhone.active = false;
            p.email.active = false;
            p.inv.active = false;
            p.inv.nudgeVec = new Vector2();
            p.inv.nudgeGoalVec = new Vector2();

            // Reset
            scroll = 0;
            // Scroll and bar reset on each open. xScroll keeps its last value and is eased back
            // into range by Update.
            barOut = 0;
            active = true;
            //
            if (skillPoints > 0)
            {
                // Unlock mode is chosen only when there are skill points and at least one id from
                // 2 up is still locked; otherwise the stat picker opens. PopulateUnlocks must run
                // before SetText, because SetText reads unlockOption[cursor].
                bool xFull = true;
                for (int i = 2; i < unlock.Length; i++)
                {
                    if (unlock[i] == false) { xFull = false; break; }
                }
                if (xFull == false)
                {
                    skillUnlockMode = true;
                    PopulateUnlocks(me);
                    skillUnlockFrame = 0;
                    cursor = 0;
                    SetText(me);
                }
                else { skillUnlockMode = false; cursor = 0; }
            }
            else { skillUnlockMode = false; cursor = 0; }
        }
        private void SetText(Character me)
        {
            // Loads the description of the selected option. The unlock id becomes a frame index
            // through GetIdxFromUnlock, and the EmailBank entry 69 past that index supplies the
            // title and body. An empty slot (-1) falls through to the stomp frame and its text.
            int xTitle = 69 + GetIdxFromUnlock(me.defIdx, unlockOption[cursor]);

            titleStr = EmailBank.emails[xTitle].title;
            // The body is wrapped by PlayerSquip.EmailWordWrap with the argument 17. Each line is
            // copied into a fresh StringBuilder, so bodyStr.Length is the line count that Update's
            // scroll limit and Prepare's text loop use.
            string[] xStr = PlayerSquip.EmailWordWrap(EmailBank.emails[xTitle].body, 17);
            bodyStr = new StringBuilder[xStr.Length];
            for (int i = 0; i < xStr.Length; i++)
            {
                bodyStr[i] = new StringBuilder(xStr[i]);
            }
        }
        /// <summary>
        /// Refills the five slots with the first still-locked ids, in this fixed priority order. A
        /// follow-up tier is offered only once its previous tier is unlocked. Example: a fresh save
        /// gives 2, 3, 4, 5, 6, and after 2 is picked they become 3, 4, 5, 6, 7. Once five ids are
        /// found, every later j &lt; 5 check fails. Slots left over stay -1, which Update and
        /// Prepare treat as empty.
        /// </summary>
        private void PopulateUnlocks(Character me)
        {
            for (int i = 0; i < unlockOption.Length; i++)
            {
                // The -1 reset is needed because Update counts options by looking for the first
                // negative slot, and Prepare skips negative slots.
                unlockOption[i] = -1;
            }
            int j = 0;
            // First Row
            if (j < 5 && unlock[2] == false) { unlockOption[j] = 2; j++; } // Stomp
            if (j < 5 && unlock[3] == false) { unlockOption[j] = 3; j++; } // Hero skill 1
            if (j < 5 && unlock[4] == false) { unlockOption[j] = 4; j++; } // Team attack
            if (j < 5 && unlock[5] == false) { unlockOption[j] = 5; j++; } // Counter
            if (j < 5 && unlock[6] == false) { unlockOption[j] = 6; j++; } // Inv 35
            // Second Row
            if (j < 5 && unlock[7] == false) { unlockOption[j] = 7; j++; } // Passive 1
            if (j < 5 && unlock[29] == false) { unlockOption[j] = 29; j++; } // Overdrive
            if (j < 5 && unlock[8] == false) { unlockOption[j] = 8; j++; } // Item 3
            // Tier II and III of each chain appear later in the order, so they are offered only
            // after earlier entries are either unlocked or already fill the five slots.
            if (j < 5 && unlock[7] == true && unlock[21] == false) { unlockOption[j] = 21; j++; } // Passive 1 II

            if (j < 5 && unlock[9] == false && unlock[3] == true) { unlockOption[j] = 9; j++; } // Hero skill 2

            if (j < 5 && unlock[21] == true && unlock[22] == false) { unlockOption[j] = 22; j++; } // Passive 1 III

            if (j < 5 && unlock[10] == false && unlock[6] == true) { unlockOption[j] = 10; j++; } // Inv 40

            if (j < 5 && unlock[11] == false) { unlockOption[j] = 11; j++; } // Passive 2

            if (j < 5 && unlock[29] == true && unlock[30] == false) { unlockOption[j] = 30; j++; } // Overdrive II

            if (j < 5 && unlock[12] == false && unlock[8] == true) { unlockOption[j] = 12; j++; } // Item 4
            if (j < 5 && unlock[13] == false) { unlockOption[j] = 13; j++; } // Heart

            if (j < 5 && unlock[11] == true && unlock[23] == false) { unlockOption[j] = 23; j++; } // Passive 2 II

            if (j < 5 && unlock[15] == false && unlock[10] == true) { unlockOption[j] = 15; j++; } // Inv 45
            if (j < 5 && unlock[16] == false) { unlockOption[j] = 16; j++; } // Passive 3

            if (j < 5 && unlock[23] == true && unlock[24] == false) { unlockOption[j] = 24; j++; } // Passive 2 III

            if (j < 5 && unlock[14] == false && unlock[12] == true) { unlockOption[j] = 14; j++; } // Item 5

            if (j < 5 && unlock[18] == false && unlock[15] == true) { unlockOption[j] = 18; j++; } // Inv 50

            if (j < 5 && unlock[13] == true && unlock[27] == false) { unlockOption[j] = 27; j++; } // Heart II

            if (j < 5 && unlock[16] == true && unlock[25] == false) { unlockOption[j] = 25; j++; } // Passive 3 II

            if (j < 5 && unlock[17] == false && unlock[14] == true) { unlockOption[j] = 17; j++; } // Item 6

            if (j < 5 && unlock[30] == true && unlock[31] == false) { unlockOption[j] = 31; j++; } // Overdrive III

            if (j < 5 && unlock[27] == true && unlock[28] == false) { unlockOption[j] = 28; j++; } // Heart III

            if (j < 5 && unlock[19] == false && unlock[17] == true) { unlockOption[j] = 19; j++; } // Item 7

            if (j < 5 && unlock[25] == true && unlock[26] == false) { unlockOption[j] = 26; j++; } // Passive 3 III

            if (j < 5 && unlock[20] == false && unlock[19] == true) { unlockOption[j] = 20; j++; } // Item infinite
        }
        /// <summary>
        /// Turns an unlock id into a frame index of the "squiddlus" texture. For hero skills, the
        /// team attack and passives, it picks the per-character frame by charIdx 0 to 4. Any id or
        /// charIdx not handled falls to ICON_STOMP at the end, so callers always get a frame index.
        /// </summary>
        private int GetIdxFromUnlock(int charIdx, int unlock)
        {
            switch (unlock)
            {
                case 2: // Ground Stomp
                    return ICON_STOMP;
                case 3: // Hero skill 1
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_1; // Charlie
                            case 1: return ICON_LESTER_1; // Lester
                            case 2: return ICON_TOMMY_1; // Tommy
                            case 3: return ICON_REX_1; // Rex
                            case 4: return ICON_KELLY_1; // Kelly
                        }
                        break;
                    }
                case 4: // Team attack
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_TEAM; // Charlie
                            case 1: return ICON_LESTER_TEAM; // Lester
                            case 2: return ICON_TOMMY_TEAM; // Tommy
                            case 3: return ICON_REX_TEAM; // Rex
                            case 4: return ICON_KELLY_TEAM; // Kelly
                        }
                        break;
                    }
                case 5: // Counter
                    return ICON_COUNTER;
                case 9: // Hero skill 2
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_2; // Charlie
                            case 1: return ICON_LESTER_2; // Lester
                            case 2: return ICON_TOMMY_2; // Tommy
                            case 3: return ICON_REX_2; // Rex
                            case 4: return ICON_KELLY_2; // Kelly
                        }
                        break;
                    }
                #region Passives
                case 7: // Passive 1
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_PASSIVE_1_THROW; // Charlie
                            case 1: return ICON_LESTER_PASSIVE_1_SLASHER; // Lester
                            case 2: return ICON_TOMMY_PASSIVE_1_CHAINSAW; // Tommy
                            case 3: return ICON_REX_PASSIVE_1_BLUDGEON; // Rex
                            case 4: return ICON_KELLY_PASSIVE_1_SPEED; // Kelly
                        }
                        break;
                    }
                case 21: // Passive 1 II
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_PASSIVE_1_THROW_2; // Charlie
                            case 1: return ICON_LESTER_PASSIVE_1_SLASHER_2; // Lester
                            case 2: return ICON_TOMMY_PASSIVE_1_CHAINSAW_2; // Tommy
                            case 3: return ICON_REX_PASSIVE_1_BLUDGEON_2; // Rex
                            case 4: return ICON_KELLY_PASSIVE_1_SPEED_2; // Kelly
                        }
                        break;
                    }
                case 22: // Passive 1 III
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_PASSIVE_1_THROW_3; // Charlie
                            case 1: return ICON_LESTER_PASSIVE_1_SLASHER_3; // Lester
                            case 2: return ICON_TOMMY_PASSIVE_1_CHAINSAW_3; // Tommy
                            case 3: return ICON_REX_PASSIVE_1_BLUDGEON_3; // Rex
                            case 4: return ICON_KELLY_PASSIVE_1_SPEED_3; // Kelly
                        }
                        break;
                    }
                case 11: // Passive 2
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_PASSIVE_2_GUNS; // Charlie
                            case 1: return ICON_LESTER_PASSIVE_2_CRITS; // Lester
                            case 2: return ICON_TOMMY_PASSIVE_2_SPLODER; // Tommy
                            case 3: return ICON_REX_PASSIVE_2_DAXE; // Rex
                            case 4: return ICON_KELLY_PASSIVE_2_BLOCK; // Kelly
                        }
                        break;
                    }
                case 23: // Passive 2 II
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_PASSIVE_2_GUNS_2; // Charlie
                            case 1: return ICON_LESTER_PASSIVE_2_CRITS_2; // Lester
                            case 2: return ICON_TOMMY_PASSIVE_2_SPLODER_2; // Tommy
                            case 3: return ICON_REX_PASSIVE_2_DAXE_2; // Rex
                            case 4: return ICON_KELLY_PASSIVE_2_BLOCK_2; // Kelly
                        }
                        break;
                    }
                case 24: // Passive 2 III
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_PASSIVE_2_GUNS_3; // Charlie
                            case 1: return ICON_LESTER_PASSIVE_2_CRITS_3; // Lester
                            case 2: return ICON_TOMMY_PASSIVE_2_SPLODER_3; // Tommy
                            case 3: return ICON_REX_PASSIVE_2_DAXE_3; // Rex
                            case 4: return ICON_KELLY_PASSIVE_2_BLOCK_3; // Kelly
                        }
                        break;
                    }
                case 16: // Passive 3
                    {
                        switch (charIdx)
                        {
                            // Third-passive frames are the aliased constants, so each returns
                            // another character's passive frame.
                            case 0: return ICON_CHARLIE_PASSIVE_3_SPEED; // Charlie
                            case 1: return ICON_LESTER_PASSIVE_3_CHAINSAW; // Lester
                            case 2: return ICON_TOMMY_PASSIVE_3_BLUDGEON; // Tommy
                            case 3: return ICON_REX_PASSIVE_3_BLOCK; // Rex
                            case 4: return ICON_KELLY_PASSIVE_3_CRITS; // Kelly
                        }
                        break;
                    }
                case 25: // Passive 3 II
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_PASSIVE_3_SPEED_2; // Charlie
                            case 1: return ICON_LESTER_PASSIVE_3_CHAINSAW_2; // Lester
                            case 2: return ICON_TOMMY_PASSIVE_3_BLUDGEON_2; // Tommy
                            case 3: return ICON_REX_PASSIVE_3_BLOCK_2; // Rex
                            case 4: return ICON_KELLY_PASSIVE_3_CRITS_2; // Kelly
                        }
                        break;
                    }
                case 26: // Passive 3 III
                    {
                        switch (charIdx)
                        {
                            case 0: return ICON_CHARLIE_PASSIVE_3_SPEED_3; // Charlie
                            case 1: return ICON_LESTER_PASSIVE_3_CHAINSAW_3; // Lester
                            case 2: return ICON_TOMMY_PASSIVE_3_BLUDGEON_3; // Tommy
                            case 3: return ICON_REX_PASSIVE_3_BLOCK_3; // Rex
                            case 4: return ICON_KELLY_PASSIVE_3_CRITS_3; // Kelly
                        }
                        break;
                    }
                #endregion
                #region Squiddlus extras
                case 13: // Heart
                    return ICON_HEART;
                case 27: // Heart II
                    return ICON_HEART_2;
                case 28: // Heart III
                    return ICON_HEART_3;
                case 29: // Overdrive
                    return ICON_OVERDRIVE;
                case 30: // Overdrive II
                    return ICON_OVERDRIVE_2;
                case 31: // Overdrive III
                    return ICON_OVERDRIVE_3;
                #endregion
                #region Inventory slots
                case 6: // 35 Inv slots
                    return ICON_INV_35;
                case 10: // 40 Inv slots
                    return ICON_INV_40;
                case 15: // 45 Inv slots
                    return ICON_INV_45;
                case 18: // 50 Inv slots
                    return ICON_INV_50;
                #endregion
                #region Item bonuses
                case 8: // Item 3
                    return ICON_ITEM_3;
                case 12: // Item 4
                    return ICON_ITEM_4;
                case 14: // Item 5
                    return ICON_ITEM_5;
                case 17: // Item 6
                    return ICON_ITEM_6;
                case 19: // Item 7
                    return ICON_ITEM_7;
                case 20: // Item Infinite
                    return ICON_ITEM_INF; 
                #endregion
            }
            // Reached by unknown ids, by -1 from an empty slot, and by a charIdx outside 0 to 4.
            return ICON_STOMP;
        }

        /// <summary>
        /// Writes the current unlocks and skill points.
        /// </summary>
        /// <param name="writer"></param>
        public void Write(BinaryWriter writer)
        {
            // Write all unlocks
            for (int i = 0; i < unlock.Length; i++)
            {
                // Saves one bool per unlock id, in id order: 32 bytes, since BinaryWriter writes a
                // bool as one byte. Then skillPoints follows as a 4-byte int, 36 bytes in all.
                // Stat points and stats are not written here. Read must consume exactly this
                // layout.
                writer.Write(unlock[i]);
            }
            // Skill points!
            writer.Write(skillPoints);
        }

        /// <summary>
        /// Reads the current unlocks and skill points.
        /// </summary>
        /// <param name="reader"></param>
        public void Read(BinaryReader reader)
        {
            // Read all unlocks
            for (int i = 0; i < unlock.Length; i++)
            {
                // Reads the layout Write produces. The current array length decides how many bools
                // are read, so both sides must use the same unlock size.
                unlock[i] = reader.ReadBoolean();
            }
            // Skill points!
            skillPoints = reader.ReadInt32();
        }

        /// <summary>
        /// Draws the thing earlier than others
        /// </summary>
        internal void Prepare(Character me, RenderTarget2D mainTarg)
        {
            // Bar
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, 200, 340), Color.Black);

            // Draws the panel content, 200x340, on top of the black fill above. Every scrolling
            // element adds xYScroll, so a single scroll value moves the whole panel. Frame 4 is
            // the header graphic, drawn at (100, 50).
            Vector2 xYScroll = new Vector2(0, -scroll);

            //
            Game1.textures["squiddlus"].Draw(new Vector2(400 / 4, 100 / 2) + xYScroll, 4,
                Vector2.One * 0.9f, 0, 1, 1, 1, 1);

            // Count?
            if (skillUnlockMode == true)
            {
                for (int i = 0; i < unlockOption.Length; i++)
                {
                    // Empty slots (-1) are not drawn. Update never lets the cursor rest on one.
                    if (unlockOption[i] <= -1) { continue; }

                    //
                    Vector2 xPos = (new Vector2(i, 0) * new Vector2(62, 41) * 2 +
                        new Vector2(34, 68) * 2) - new Vector2(xScroll, scroll);
                    // The tile colours brighten with selAlpha while the icon colours, the Shade
                    // values, darken by the same amount, so the selected option inverts. It also
                    // drops 4 px. Positions use 124 px steps from (68, 136), minus both scroll
                    // values.
                    float xCCColor = 0.1f + selAlpha[i] * 0.9f;
                    float xShadeColor = 0.6f + selAlpha[i] * 0.4f;
                    float xQShadeColor = 0.9f + selAlpha[i] * 0.1f;
                    float xCCShade = 1 - selAlpha[i] * 0.9f;
                    float xShade = 1 - selAlpha[i] * 0.4f;
                    float xQShade = 1 - selAlpha[i] * 0.1f;
                    xPos += new Vector2(0, 1) * (selAlpha[i] * 4);

                    // Pick pop for the chosen tile. Scale jumps to 1.2 at skillUnlockFrame 1,
                    // shrinks to 1.1 by 1.1, and holds there until the menu rebuilds after 2.
                    float xScaleTotal = 1;
                    if (cursor == i && skillUnlockFrame >= 1)
                    {
                        xScaleTotal += 0.1f;
                        if (skillUnlockFrame < 1.1f)
                        {
                            xScaleTotal += 1.1f - skillUnlockFrame;
                        }
                    }

                    //
                    Game1.textures["squiddlus"].Draw(xPos, 5,
                    Vector2.One * 1.25f * xScaleTotal, (MathHelper.PiOver2) * i, xCCColor, xShadeColor, xQShadeColor, 1);
                    // Frame 5 is the tile drawn under each icon, turned a quarter turn per slot.
                    // The icon frame comes from GetIdxFromUnlock for this character.
                    Game1.textures["squiddlus"].Draw(xPos, GetIdxFromUnlock(me.defIdx, unlockOption[i]),
                        Vector2.One * 0.9f * xScaleTotal, 0, xCCShade, xShade, xQShade, 1);

                    // Confirm
                    if (cursor == i && skillPoints > 0)
                    {
                        // The confirm prompt sits under the selected tile only while skill points
                        // remain.
                        CharlieWin.text.Text.DrawText(A_CONFIRM, xPos + new Vector2(20, 35), Color.White,
                            0.6f, 0);
                    }

                    // Texts
                    CharlieWin.text.Text.DrawText(titleStr,
                    new Vector2(11, 220) + xYScroll, Color.White, 0.85f, 0, 180);
                    // Title and body are drawn inside the option loop, at a place that scrolls
                    // only vertically. They describe the cursor slot, not slot i.
                    for (int j = 0; j < bodyStr.Length; j++)
                    {
                        CharlieWin.text.Text.DrawText(bodyStr[j],
                        new Vector2(11, 250 + j * 30) + xYScroll, new Color(0.1f, 0.6f, 0.9f), 0.6f, 0, 180);
                    }
                }

                // Bar
                int xInvY = (int)(340 - barOut * (34 + 2));
                // The bar rises 36 px when fully out, to y 304. A 2 px coloured line marks its top
                // edge.
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, xInvY, 200, 60), new Color(0, 0, 0));
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, xInvY, 200, 2), new Color(0.1f, 0.6f, 0.9f));
                if (skillPoints > 0)
                {
                    // The label index is skillPoints + 16, capped at 22. One point gives slot 17,
                    // five give 21, and six or more give the "5+" label at 22.
                    int xSkillText = skillPoints + 16;
                    if (xSkillText > 22) { xSkillText = 22; }
                    CharlieWin.text.Text.DrawText(strs[xSkillText],
                        new Vector2(10, xInvY + 20), Color.White, 0.55f, 0, 180);
                }
            }
            else
            {
                // Set stat
                bool xCanPoints = GetCanPoints(me);

                // Stat picker rows: one per stat, 82 px apart from (56, 120). Each uses the same
                // selAlpha inversion as the unlock tiles and shifts 4 px diagonally when selected.
                for (int i = 0; i < 4; i++)
                {
                    Vector2 xPos = new Vector2(0, i) * new Vector2(41, 41) * 2 + new Vector2(28, 60) * 2 + xYScroll;
                    float xCCColor = 0.1f + selAlpha[i] * 0.9f;
                    float xShadeColor = 0.6f + selAlpha[i] * 0.4f;
                    float xQShadeColor = 0.9f + selAlpha[i] * 0.1f;
                    float xCCShade = 1 - selAlpha[i] * 0.9f;
                    float xShade = 1 - selAlpha[i] * 0.4f;
                    float xQShade = 1 - selAlpha[i] * 0.1f;
                    xPos += new Vector2(1, 1) * (selAlpha[i] * 4);

                    //
                    Game1.textures["squiddlus"].Draw(xPos, 5,
                    Vector2.One * 0.85f, (MathHelper.PiOver2) * i, xCCColor, xShadeColor, xQShadeColor, 1);
                    // Rows 1 and 2 take their icon and label from swapped slots. Row 1 uses icon 8
                    // and label 15, and row 2 uses icon 7 and label 14, while rows 0 and 3 use
                    // 6/13 and 9/16. The value drawn is still stat[i].
                    Game1.textures["squiddlus"].Draw(xPos, 6 + ((i == 1 || i == 2) ? 3 - i : i),
                        Vector2.One * 0.5f, 0, xCCShade, xShade, xQShade, 1);

                    // Cursor confirm
                    if (cursor == i && xCanPoints == true)
                    {
                        CharlieWin.text.Text.DrawText(A_CONFIRM, xPos + new Vector2(6, 21), Color.White,
                            0.6f, 0);
                    }
                    // Texts
                    for (int j = 0; j < 2; j++)
                    {
                        // Each text is drawn twice, 1 px apart, to thicken it.
                        CharlieWin.text.Text.DrawText(strs[13 + ((i == 1 || i == 2) ? 3 - i : i)],
                            xPos + new Vector2(42 + j, -26), new Color(xCCColor, xShadeColor, xQShadeColor), 0.5f,
                            0);
                        // DrawPercent receives the stat plus 100. A stat at the cap is drawn
                        // green.
                        if (me.stats.stat[i] >= me.stats.GetLevdStatMax())
                        {
                            CharlieWin.text.Text.DrawPercent(me.stats.stat[i] + 100,
                                xPos + new Vector2(42 + j, 4), new Color(0.4f, 1, 0.3f),
                                0.85f * Vector2.One, 0);
                        }
                        else
                        {
                            CharlieWin.text.Text.DrawPercent(me.stats.stat[i] + 100,
                                xPos + new Vector2(42 + j, 4), new Color(xCCColor, xShadeColor, xQShadeColor),
                                0.85f * Vector2.One, 0);
                        }
                    }
                }
                // Unlocked skills
                if (xCanPoints == false)
                {
                    // Read-only list of owned unlocks, shown when no stat point can be spent. A
                    // dim, stretched frame 5 marks the top of the list. Each shown unlock then
                    // gets a row 150 px apart from (64, 520). All rows take their colours from
                    // selAlpha[0].
                    int j = 0;
                    float xCCColor = 0.1f + selAlpha[0] * 0.9f;
                    float xShadeColor = 0.6f + selAlpha[0] * 0.4f;
                    float xQShadeColor = 0.9f + selAlpha[0] * 0.1f;
                    float xCCShade = 1 - selAlpha[0] * 0.9f;
                    float xShade = 1 - selAlpha[0] * 0.4f;
                    float xQShade = 1 - selAlpha[0] * 0.1f;

                    Game1.textures["squiddlus"].Draw(new Vector2(0, j) * new Vector2(41, 75) * 2 +
                        new Vector2(48, 218) * 2 + xYScroll, 5,
                    new Vector2(2, 0.1f) * 1.1f, 0, .2f, .2f, .2f, 1);
                    // Uses the same highest-tier filter as Update. Keep the two switches the same,
                    // since Update's scroll limit counts the rows drawn here.
                    for (int i = 2; i < unlock.Length; i++)
                    {
                        if (unlock[i] == false) { continue; }

                        bool xSkip = true;
                        switch (i)
                        {
                            case 7: // Passive 1
                                if (unlock[21] == true) { xSkip = false; }
                                break;
                            case 21: // Passive 1 II
                                if (unlock[22] == true) { xSkip = false; }
                                break;
                            case 11: // Passive 2
                                if (unlock[23] == true) { xSkip = false; }
                                break;
                            case 23: // Passive 2 II
                                if (unlock[24] == true) { xSkip = false; }
                                break;
                            case 16: // Passive 3
                                if (unlock[25] == true) { xSkip = false; }
                                break;
                            case 25: // Passive 3 II
                                if (unlock[26] == true) { xSkip = false; }
                                break;
                            case 6: // Inv 35
                                if (unlock[10] == true) { xSkip = false; }
                                break;
                            case 10: // Inv 40
                                if (unlock[15] == true) { xSkip = false; }
                                break;
                            case 15: // Inv 45
                                if (unlock[18] == true) { xSkip = false; }
                                break;
                            case 8: // Item 3
                                if (unlock[12] == true) { xSkip = false; }
                                break;
                            case 12: // Item 4
                                if (unlock[14] == true) { xSkip = false; }
                                break;
                            case 14: // Item 5
                                if (unlock[17] == true) { xSkip = false; }
                                break;
                            case 17: // Item 6
                                if (unlock[19] == true) { xSkip = false; }
                                break;
                            case 19: // Item 7
                                if (unlock[20] == true) { xSkip = false; }
                                break;
                            case 13: // Heart
                                if (unlock[27] == true) { xSkip = false; }
                                break;
                            case 27: // Heart II
                                if (unlock[28] == true) { xSkip = false; }
                                break;
                            case 29: // Overdrive
                                if (unlock[30] == true) { xSkip = false; }
                                break;
                            case 30: // Overdrive II
                                if (unlock[31] == true) { xSkip = false; }
                                break;
                        }
                        if (xSkip == false) { continue; }

                        Game1.textures["squiddlus"].Draw(new Vector2(0, j) * new Vector2(41, 75) * 2 +
                            new Vector2(32, 60 + 200) * 2 + xYScroll, 5,
                        Vector2.One * 1.1f, (MathHelper.PiOver2) * i, xCCColor, xShadeColor, xQShadeColor, 1);

                        // The title comes from EmailBank at the frame index plus 69, the same
                        // offset SetText uses.
                        int xIdx = GetIdxFromUnlock(me.defIdx, i);
                        Game1.textures["squiddlus"].Draw(new Vector2(0, j) * new Vector2(41, 75) * 2 +
                            new Vector2(32, 60 + 200) * 2 + xYScroll, xIdx,
                            Vector2.One * 0.7f, 0, xCCShade, xShade, xQShade, 1);

                        // Texts
                        CharlieWin.text.Text.DrawText(EmailBank.emails[xIdx + 69].title,
                            new Vector2(0, j) * new Vector2(41, 75) * 2 +
                            new Vector2(32, 60 + 200) * 2 + xYScroll + new Vector2(-44, 68), Color.White, 0.75f, 0, 160);
                        // j counts only the rows drawn, so filtered tiers leave no gaps.
                        j++;
                    }
                }

                // Bar
                if (barOut > 0)
                {
                    // The bar rises 60 px when fully out, to y 280, and holds two lines. It is
                    // drawn only while it is at least partly out.
                    int xInvY = (int)(340 - barOut * (34 + 26));
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, xInvY, 200, 60), new Color(0, 0, 0));
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, xInvY, 200, 2), new Color(0.1f, 0.6f, 0.9f));
                    // Label index: no points gives slot 1. One to 9 points give slots 3 to 11.
                    // From 10 points the index jumps by 11, past the "9+" and stat-name slots, so
                    // 10 points gives 12 + 11 = 23 ("10"), 29 gives 42, and 30 or more clamps to
                    // 43 ("29+").
                    int xSkillText = (points <= 0 ? 1 : 2 + points);
                    if (xSkillText > 11) { xSkillText += 11; if (xSkillText > 43) { xSkillText = 43; } }
                    CharlieWin.text.Text.DrawText(strs[xSkillText],
                        new Vector2(10, xInvY + 20), Color.White, 0.55f, 0);
                    // The second line always shows slot 2.
                    CharlieWin.text.Text.DrawText(strs[2],
                        new Vector2(10, xInvY + 45), Color.White, 0.55f, 0);
                }
            }
        }

        internal void Draw(Character me)
        {
            #region Levup phonescreen
            // Draws the phone in world space beside the character while alpha is above 0. It must
            // run inside an alpha sprite batch: it ends that batch, draws the bezel with
            // premultiplied alpha, and then begins a new alpha batch before returning.
            if (alpha > 0)
            {
                // Facing sign. It mirrors the offset and tilt of the phone to the side the
                // character faces.
                float xFace = (me.face > 0) ? 1 : -1;

                // Open X offset
                float xOpen = alpha;
                // xOpen overshoots while opening: alpha 0.5 gives 0.5 + 0.4 = 0.9, and alpha 1
                // gives about 1. xRot tilts the phone by the gap that remains, toward the facing
                // side, plus a fixed 0.01.
                xOpen += (float)System.Math.Sin(alpha * 3.14f) * 0.4f;
                float xRot = (1 - xOpen) * xFace;

                // The first 0.8 sets how far ahead in world units the phone sits, about 160 when
                // open. The second gives the final draw scale, about 0.64 when open, and pushes
                // the centre a further 70 times that scale.
                xOpen *= 0.8f;
                xRot += 0.01f * xFace;

                Vector2 xCenter = MapEdit.ScrollManager.GetScreenLoc(
                    me.loc + new Vector3(200 * xOpen * xFace, -100, 0), 1);
                xOpen *= 0.8f;
                xCenter.X += 70 * xOpen * xFace;

                // Zoom out effect when frantik
                float xZoom = me.charKeys.keyZoom * 0.35f;
                // keyZoom enlarges the phone by up to 0.35 per unit and pulls it back toward the
                // character.
                if (xZoom > 0) { xOpen += xZoom; xCenter.X -= 30 * xOpen * xFace * xZoom; }

                xCenter += p.inv.nudgeVec;
                // Shares the final position with the inventory through p.inv.drawVec, 200 left of
                // and 100 above the phone centre.
                p.inv.drawVec = xCenter + new Vector2(-200, -100);

                // 
                if (Game1.player.heroCount > 2)
                {
                    // The hero icon is drawn above the screen only when the party has more than
                    // two heroes.
                    p.DrawIcon(xCenter + new Vector2(11, -191) * xOpen, me,
                        0.9f * xOpen, false, true);
                }
                // Shadow: frame 3, offset 11 units times the scale, drawn black at 0.3 alpha.
                Game1.textures["squiddlus"].Draw(xCenter + new Vector2(1100, 1100) / 100 * xOpen,
                    3, Vector2.One * xOpen * 1.0125f, xRot, 0, 0, 0, 0.3f);

                // Draw whatever behind the screen
                if (alpha >= 1)
                {
                    // Live content from camPhoneRender is drawn only when fully open. During the
                    // animation, a black 200x340 rectangle scaled by xOpen is drawn instead.
                    Game1.camPhoneRender.BasicDraw(me.ID, xCenter, xRot, xOpen, 0);
                }
                else
                {
                    SpriteTools.sprite.Draw(Game1.nullTex, xCenter,
                        new System.Nullable<Rectangle>(new Rectangle(0, 0, 1, 1)), Color.Black, xRot,
                        new Vector2(0.5f, 0.5f), new Vector2(200, 340) * xOpen,
                        SpriteEffects.None, 1.0f);
                }
                // The magnifier from PlayerCamPhone uses the same zoom, centre and scale as the
                // phone.
                PlayerCamPhone.DrawMag(xZoom, xCenter, xOpen);

                // End Normal draw
                SpriteTools.End();
                // Start Premultiplied draw
                SpriteTools.BeginPMAlpha();
                // The bezel (frame 3) goes on top of everything, drawn with premultiplied alpha.
                Game1.textures["squiddlus"].Draw(xCenter, 3, Vector2.One * xOpen, xRot, 1, 1, 1, 1);
                // End Premutliplied draw
                SpriteTools.End();
                // Resume Normal draw
                SpriteTools.BeginAlpha();
            }
            #endregion
        }

        /// <summary>
        /// Copies only the unlock flags and skill points from another instance. Stat points, stats
        /// and UI state are left as they are. It walks the source array's length, so both instances
        /// need unlock arrays of the same size, as this constructor builds.
        /// </summary>
        internal void CopyFrom(PlayerLevUp playerLevUp)
        {
            //
            for (int i = 0; i < playerLevUp.unlock.Length; i++)
            {
                unlock[i] = playerLevUp.unlock[i];
            }
            skillPoints = playerLevUp.skillPoints;
        }
    }
}
