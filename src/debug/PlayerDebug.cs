/*
 * Runs one player's in-game debug menu. Update opens and closes the menu from controller input,
 * fades it in and out, moves a cursor inside the current category and between categories, and
 * eases the scroll values toward that cursor. Draw writes the option labels of the categories
 * nearest the cursor around the owning character's screen position. Click, called from Update when
 * the right stick is clicked while the menu is open, switches on the category index and the
 * selected option key and applies that option's effect. Many effects change static game state,
 * such as render flags, debug toggles and network session settings, rather than anything owned by
 * this player. The categories come from the shared debug manager's debugOptions list, and the
 * per-category arrays are sized from it when the object is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using CharlieWin.map.bucket;
using CharlieWin.character;
using CharlieWin.draw;
using CharlieWin.text;
using CharlieWin.sfx;
using CharlieWin.netplay;
using CharlieWin.debug.debugCategory;
using CharlieWin.debug;
using CharlieWin.particles;
using MapEdit;

namespace CharlieWin.debug
{

    public class PlayerDebug
    {
        public const bool ALLOW_DEBUG = true;
        public const bool TIME_SKIP = false;

        /// <summary>
        /// Selected option per category, indexed by category. Draw compares it with an option's
        /// position in the enumeration, while Click compares it with option keys. The two agree
        /// because the categories add their keys as 0, 1, 2 and so on in order.
        /// </summary>
        public int[] sel;
        /// <summary>
        /// Menu fade level. It rises or falls by Game1.frameTime * 8 per update and is not clamped,
        /// so it can overshoot 1 or 0 by one step. With a frameTime of 0.0167 the step is about
        /// 0.13, so about eight updates take it from 0 past 1.
        /// </summary>
        public float alpha;
        /// <summary>
        /// True while the menu is open and taking input. A Click, or any movement or back key,
        /// clears it.
        /// </summary>
        public bool active;
        public int ID;
        /// <summary>
        /// Eased vertical scroll for each category. It trails sel so the option list slides toward
        /// the cursor instead of jumping.
        /// </summary>
        float[] scroll;

        /// <summary>
        /// Index into the debug manager's category list. Click reads it as 0 player, 1 map jump, 2
        /// spawn enemy, 3 special, 4 weapon and 5 global. Its casts of entries 1 and 4 mean the
        /// list must hold those categories in that order.
        /// </summary>
        public int category;
        /// <summary>
        /// Eased horizontal position that trails category. Draw uses it to slide whole categories
        /// sideways.
        /// </summary>
        public float catScroll;
        public bool showFlags;

        /// <summary>
        /// The Player whose input drives this menu. Click also declares a local Character named
        /// player, so inside Click the plain name means the character and this.player means this
        /// field.
        /// </summary>
        Player player;

        /// <summary>
        /// Sizes sel and scroll from Game1.debug.debugOptions.Count. The global debug manager must
        /// already hold its categories, or later indexing by category runs past the arrays.
        /// </summary>
        public PlayerDebug(int ID, Player player)
        {
            {
                this.ID = ID;
                this.player = player;
                this.sel = new int[Game1.debug.debugOptions.Count];
                this.scroll = new float[Game1.debug.debugOptions.Count];
            }
        }

        /// <summary>
        /// Handles opening and closing first, then navigation. The same update can therefore close
        /// the menu with a Click and still move the cursor if the menu is still visible.
        /// </summary>
        public void Update(DebugMgr debugMgr)
        {
            if (active)
            {
                // While open, the menu fades in toward full visibility.
                if (alpha < 1f) alpha += Game1.frameTime*8f;

                // The selected action runs once and the menu then closes, so each action needs the
                // menu reopened.
                if (player.keyClickRS)
                {
                    this.Click();
                    this.active = false;
                }

                // Normal movement or back input dismisses the menu, so play input does not also
                // drive it.
                if (player.keyLeft || player.keyRight || player.keyUp || player.keyDown || player.keyBack)
                    this.active = false;
            }
            else
            {
                if (alpha > 0f)
                    alpha -= Game1.frameTime * 8f;

                // Opening needs D-pad up and the left trigger held, plus a right-stick flick.
                if (player.keyDpadUpHold && player.keyLeftTrigHold && (player.keyRSUp || player.keyRSDown || player.keyRSLeft || player.keyRSRight))
                    active = true;
            }

            // Navigation waits until alpha is above 0.9. The right-stick flick that opens the menu
            // therefore does not also move the cursor, because alpha starts near 0. During a
            // fade-out the cursor can still move while alpha stays above 0.9 and the trigger is
            // held.
            if (player.keyLeftTrigHold && alpha > 0.9f)
            {
                if (player.keyRSUp)
                {
                    sel[category]--;
                    // Clamps at the first option instead of wrapping.
                    if (sel[category] < 0) sel[category] = 0;
                }
                if (player.keyRSDown)
                {
                    sel[category]++;
                    // Overshooting the last option is undone. With 10 options, sel goes from 9 to
                    // 10 and back to 9.
                    if (sel[category] > debugMgr.debugOptions[category].debugOptions.Count - 1) sel[category]--;
                }

                if (player.keyRSLeft)
                {
                    category--;
                    if (category < 0) category = 0;
                }
                if (player.keyRSRight)
                {
                    category++;
                    // Clamps at the last category. Each category keeps its own sel, so switching
                    // back returns to the earlier selection.
                    if (category > debugMgr.debugOptions.Count - 1) category--;
                }

                // Exponential easing: each update closes frameTime * 10 of the remaining gap. With
                // sel 5, scroll 0 and a frameTime of 0.0167, scroll moves to about 0.83. This only
                // runs inside the trigger-held block, so easing pauses when the trigger is
                // released.
                scroll[category] += ((float)sel[category] - scroll[category]) * Game1.frameTime * 10f;
                catScroll += ((float)category - catScroll) * Game1.frameTime * 10f;
            }
        }

        /// <summary>
        /// Draws nothing once the menu has fully faded. Otherwise it draws every option of each
        /// category within one step of catScroll, placed relative to the owning character's screen
        /// location.
        /// </summary>
        public void Draw(DebugMgr debug)
        {
            if (alpha <= 0) return;

            // The character is looked up again on every draw. If it is null, reading its location
            // throws inside the try below, which skips that draw pass.
            Character pCharacter = Game1.gamerPlayerMap.GetLocalPlayerGamer(Game1.player.GetLocalPlayer(ID));
            for (int c = 0; c < debug.debugOptions.Count; c++)
            {
                int i = 0;

                // find font xoffset
                float xOffs = ((float)c - catScroll) * 100f;
                // Each category sits 100 pixels from its neighbour, and only those less than one
                // step from catScroll are drawn, so at most two are visible. With catScroll 1.3,
                // category 1 sits at -30 and category 2 at 70, while category 0 at -130 is
                // skipped.
                if (xOffs <= -100 || xOffs >= 100) continue;

                foreach (KeyValuePair<int, StringBuilder> pair in debug.debugOptions[c].debugOptions)
                {
                    // Rows are 40 pixels apart, shifted so the scrolled-to row sits 120 pixels
                    // above the anchor. For example, i = 3 with scroll 3 gives -120.
                    float yOffs = (i - scroll[c]) * 40f - 120f;
                    float tAlpha = alpha;
                    // The selected row keeps full brightness, and the others are drawn at one
                    // tenth.
                    float tCol = sel[c] == i ? 1f : 0.1f;

                    // Opacity drops linearly with sideways distance. An offset of -30 keeps 70% of
                    // alpha, and ±100 would reach zero.
                    if (xOffs < 0) tAlpha *= (100f+xOffs)/100f;
                    else if (xOffs > 0) tAlpha *= (100f-xOffs)/100f;

                    // Two passes per label. Pass 0 draws black at half opacity at the base
                    // position as a shadow. Pass 1 draws the grey of tCol at full opacity, offset
                    // by (-2, -2), on top of it.
                    for (int t = 0; t < 2; t++)
                    {
                        try
                        {
                            Text.DrawText(pair.Value, ScrollManager.GetScreenLoc(pCharacter.loc, 1f) +
                                        new Vector2(xOffs, yOffs) +
                                        new Vector2((float)t, (float)t) * -2f,
                                        new Color(tCol * t, tCol * t, tCol * t, tAlpha * (t*0.5f + 0.5f)),
                                        1f, 1);

                        }
                        catch
                        {
                            // A failed pass is skipped. The loop moves to the next pass, and i
                            // still advances so later rows keep their positions.
                            continue;
                        }
                    }

                    // i counts enumeration position, which is what sel and scroll are measured in.
                    i++;
                }
            }
        }
        
        #region Click
        /// <summary>
        /// Acts on the character that belongs to this menu's local player, and does nothing if
        /// there is none. Cases that need Player data, such as squiddlus, flags, levUp,
        /// achievements or inv, go through this.player instead.
        /// </summary>
        internal void Click()
        {

            Character player = Game1.gamerPlayerMap.GetLocalPlayerGamer(Game1.player.GetLocalPlayer(ID));

            if (player == null) return;

            switch (category)
            {
                #region category GlobalStuff
                case 5: // Global Stuff
                    switch (sel[category])
                    {
                        case GlobalStuff.MOTION_BLUR: // Motion blur
                            // Render toggles flip static flags, so they affect every player's
                            // view, not just this one.
                            FXDraw.motionBlurEnable = !FXDraw.motionBlurEnable;
                            break;
                        case GlobalStuff.BLOOM: // Bloom
                            FXDraw.bloomEnable = !FXDraw.bloomEnable;
                            break;
                        case GlobalStuff.GLOWS: // Glows
                            // Glows and leaves flip the active flag on the current map's weather
                            // managers.
                            Game1.map.Map().weatherMgr.glowsMgr.active = !Game1.map.Map().weatherMgr.glowsMgr.active;
                            break;
                        case GlobalStuff.LEAVES: // Leaves
                            Game1.map.Map().weatherMgr.leavesMgr.active = !Game1.map.Map().weatherMgr.leavesMgr.active;
                            break;
                        
                        case GlobalStuff.VIDRECORD: // Vid Record Mode
                            
                            // Each debug-mode toggle posts an on or off message through the net
                            // session so its new state is visible.
                            DebugMgr.vidRecordMode = !DebugMgr.vidRecordMode;
                            if (DebugMgr.vidRecordMode)
                            {
                                CharlieWin.netplay.NetSession.AddMessage("Vid Record Mode: On");
                            }
                            else
                            {
                                CharlieWin.netplay.NetSession.AddMessage("Vid Record Mode: Off");
                            }
                            break;
                        case GlobalStuff.GODMODE: // God Mode

                            DebugMgr.godMode = !DebugMgr.godMode;
                            if (DebugMgr.godMode)
                            {
                                CharlieWin.netplay.NetSession.AddMessage("God Mode: On");
                            }
                            else
                            {
                                CharlieWin.netplay.NetSession.AddMessage("God Mode: Off");
                            }
                            break;
                        case GlobalStuff.VIDRECORDTYPE: // Vid Record Cam

                            // Steps through camera modes 0 to 3, then wraps to 0, without posting
                            // a message.
                            DebugCam.vidRecordCam = (DebugCam.vidRecordCam + 1)%4;
                            break;
                        case GlobalStuff.STEPMODE: // Step Mode
                            DebugMgr.stepEnabled = !DebugMgr.stepEnabled;
                            if (DebugMgr.stepEnabled)
                            {
                                CharlieWin.netplay.NetSession.AddMessage("Step Mode: On");
                            }
                            else
                            {
                                CharlieWin.netplay.NetSession.AddMessage("Step Mode: Off");
                            }
                            break;
                        case GlobalStuff.HIDEHUD:
                            DebugCam.hideHud = !DebugCam.hideHud;
                            break;

                        case GlobalStuff.EXCITECAM:
                            // Cycles 0 to 2, and the message names the mode just entered.
                            DebugCam.exciteCam = (DebugCam.exciteCam + 1) % 3;

                            switch (DebugCam.exciteCam)
                            {
                                case 0:
                                    CharlieWin.netplay.NetSession.AddMessage("Excite Cam: Off");
                                    break;
                                case 1:
                                    CharlieWin.netplay.NetSession.AddMessage("Excite Cam: Grabs");
                                    break;
                                case 2:
                                    CharlieWin.netplay.NetSession.AddMessage("Excite Cam: Knockbacks");
                                    break;
                            }
                            
                            break;
                        
                    }
                    break;
                #endregion

                #region category PlayerStuff
                case 0: // Player Stuff
                    switch (sel[category])
                    {
                        case PlayerStuff.SQUIDDLUS_TEST:
                            this.player.squiddlus.DoTest();
                            break;
                        case PlayerStuff.SPAWN_SNAPPABLE:
                            // Spawns a snappable particle 200 units above the character with a
                            // random final argument.
                            Game1.pMan.AddParticle(ParticleCatalog.SNAPPABLE, player.loc + new Vector3(0, 0, 200), new Vector3(), 0f, 0f, Rand.GetRandomInt(0, 55));
                            break;
                        case PlayerStuff.ALL_RELICS:
                            // Drops loot ids 0 to 54, except 2, from 50 units above the character,
                            // each with its own random launch velocity.
                            for (int i = 0; i < 55; i++)
                            {
                                if (i != 2)
                                {
                                    Game1.lootMgr.AddLoot(player.loc + new Vector3(0, 0, 50), Rand.GetRandomVec3(-500f, 500f, -100f, 100f, 0f, 800f), i);
                                }
                            }
                            break;
                        case PlayerStuff.UBERCHEAT: // Over the top on debug cheating!!

                            // Ubercheat stacks several unlocks in a row: maps, scene flags, loot,
                            // tattoos, levels and cash.
                            Game1.worldMap.UnlockAllMaps(this.player);


                            // Adds a sceneunlock flag for the first three playthrough prefixes,
                            // skipping any already present so the flag list gets no duplicates.
                            for (int i = 0; i < 3; i++)
                            {
                                string s2 = GameStateManager.playthroughStr[i] + "sceneunlock";
                                if (!this.player.flags.Contains(s2)) this.player.flags.Add(s2);
                            }

                            // Five drops: i from 0 to 3 map to ids 10, 37, 36 and 17, and i = 4
                            // keeps the default 15.
                            for (int i = 0; i < 5; i++)
                            {
                                int id = 15;
                                switch (i)
                                {
                                    case 0: id = 10; break;
                                    case 1: id = 37; break;
                                    case 2: id = 36; break;
                                    case 3: id = 17; break;
                                }

                                Game1.lootMgr.AddLoot(player.loc + new Vector3(0, 0, 50), Rand.GetRandomVec3(-100f, 100f, -100f, 100f, 0f, 500f), id);
                            }

                            for (int i = 0; i < 7; i++)
                                player.stats.AddTattoo(i, this.player);

                            // The loop ends only once AddFollower has raised squiddlus.level to
                            // 35. Each pass adds the gap between GetLevelFollowerCount(level - 1)
                            // and the current follower count.
                            while (this.player.squiddlus.level < 35)
                            {
                                int oFollowerCount = this.player.squiddlus.followers;
                                int newFollowerCount = this.player.squiddlus.GetLevelFollowerCount(this.player.squiddlus.level - 1);

                                this.player.squiddlus.AddFollower(player, true, newFollowerCount - oFollowerCount);


                                // The first four stats are refilled to the levelled maximum on
                                // every pass.
                                for (int e2 = 0; e2 < 4; e2++)
                                    player.stats.stat[e2] = player.stats.GetLevdStatMax();

                                // Unlocks the first still-locked entry from index 2 upward, so one
                                // more entry opens per pass.
                                for (int i = 2; i < this.player.levUp.unlock.Length; i++)
                                {
                                    if (!this.player.levUp.unlock[i])
                                    {
                                        this.player.levUp.unlock[i] = true;
                                        break;
                                    }
                                }

                                // Points are cleared on each pass, so the loop leaves none
                                // unspent.
                                this.player.levUp.skillPoints = 0;
                                this.player.levUp.points = 0;
                            }
                            this.player.AddCash(1000000f);
                            break;
                        case PlayerStuff.KILL_ME:
                            // Uses the same death setup as Kill All Enemies does for non-giants,
                            // plus an upward toss of 100 on Z.
                            player.hp = -1f;
                            player.cAnim.SetAnimation("jhit");
                            player.state = 1;
                            player.traj = new Vector3(0, 0, 100f);
                            break;
                        case PlayerStuff.MAX_HP:
                            player.hp = player.GetMaxHP();
                            player.mp = player.GetMaxMP();
                            break;
                        case PlayerStuff.MONEY: 
                            // Spawns 100 money particles from 1000 units above the character, each
                            // with a random velocity.
                            for (int i = 0; i < 100; i++)
                                Game1.pMan.AddParticle(ParticleCatalog.MONEY, player.loc + new Vector3(0, 0, 1000), Rand.GetRandomVec3(500f), Rand.GetRandomInt(5, 20), 0, 3, 0);
                            break;
                        case PlayerStuff.SHOW_FLAGS: // Show Flags
                            showFlags = !showFlags;
                            break;
                        case PlayerStuff.START_CREDITS: // Start Credits
                            Game1.map.specialModeMgr.Init(78);
                            break;
                        case PlayerStuff.BODYPARTS: // Bodyparts 
                            // Picks one of three body-part sets at random and drops a random piece
                            // 300 units above the character.
                            switch (Rand.GetRandomInt(0, 3))
                            {
                                case 0: Game1.pMan.bodyPartMgr.AddBodyPart("zombie", Rand.GetRandomInt(0, 3), Rand.GetRandomInt(0, 2), player.loc + new Vector3(0, 0, 300), new Vector3(), 1, 0, -1, 0f, 100);
                                    break;
                                case 1: Game1.pMan.bodyPartMgr.AddBodyPart("hockey", Rand.GetRandomInt(0, 2), Rand.GetRandomInt(0, 2), player.loc + new Vector3(0, 0, 300), new Vector3(), 1, 0, -1, 0f, 100);
                                    break;
                                case 2: Game1.pMan.bodyPartMgr.AddBodyPart("fatty", Rand.GetRandomInt(0, 3), Rand.GetRandomInt(0, 2), player.loc + new Vector3(0, 0, 300), new Vector3(), 1, 0, -1, 0f, 100);
                                    break;
                            }
                            break;
                        case PlayerStuff.RANDOM_RELIC: // Random Relic
                            Game1.lootMgr.AddRandomRelic(player.loc, 1f);
                            break;
                        case PlayerStuff.RANDOM_ITEM: // Random Item
                            Game1.lootMgr.AddRandomItem(player.loc);
                            break;
                        case PlayerStuff.PLAYTHROUGH: // Sweet
                            // Cycles the playthrough through 0, 1 and 2. The new value goes to
                            // both the debug console and the net message feed.
                            GameStateManager.playthrough = (GameStateManager.playthrough + 1) % 3;

                            Game1.debug.AddConsole("Playthrough: "+GameStateManager.playthrough);
                            CharlieWin.netplay.NetSession.AddMessage("Playthrough: " + GameStateManager.playthrough);
                            break;
                        case PlayerStuff.ACHIEVEMENT: // Yay achievements!
                            this.player.achievements.achievement[0].Unlock(false);
                            break;
                        case PlayerStuff.GAMER_PIC_CHIEVEMENT: // picchievement
                            switch (Rand.GetRandomInt(0, 2))
                            {
                                case 0: this.player.achievements.achievement[0].Unlock(false);
                                    break;
                                case 1: this.player.achievements.achievement[14].Unlock(false);
                                    break;
                            }
                            break;
                        case PlayerStuff.AVATAR_AWARD_CHIEVEMENT: // Awardchievement!
                            switch (Rand.GetRandomInt(0, 3))
                            {
                                case 0: this.player.achievements.achievement[20].Unlock(false);
                                    break;
                                case 1: this.player.achievements.achievement[27].Unlock(false);
                                    break;
                                case 2: this.player.achievements.achievement[15].Unlock(false);
                                    break;
                            }
                            
                            break;
                        case PlayerStuff.TEST_COMBO: // Test combo
                            for (int i = 0; i < 4; i++)
                            {
                                // Grabs the first other existing character among slots 0 to 3.
                                // Both grabbing and grabbedBy are set so the two sides of the grab
                                // agree, and break stops after one.
                                if (i != player.ID && Game1.character[i].exists)
                                {
                                    player.grabbing = i;
                                    Game1.character[i].grabbedBy = player.ID;
                                    player.cAnim.SetAnimation("hostidle");
                                    Game1.character[i].cAnim.SetAnimation("ride");
                                    break;
                                }
                            }
                            break;
                        case PlayerStuff.LEVEL_UP: // Level up!
                            // Same step as one pass of the Ubercheat loop: it tops followers up to
                            // the count for level - 1 in a single call.
                            int oFollowerCount2 = this.player.squiddlus.followers;
                            int newFollowerCount2 = this.player.squiddlus.GetLevelFollowerCount(this.player.squiddlus.level - 1);
                            this.player.squiddlus.AddFollower(player, true, newFollowerCount2 - oFollowerCount2);
                            break;
                        case PlayerStuff.ADD_FOLLOWER: // Add Follower
                            Game1.pMan.AddParticle(ParticleCatalog.HIT_MSG, player.loc + new Vector3(0f, 10f, 100f), new Vector3(0f, 0f, 100f), 1f, 0f, 8, player.ID);
                            this.player.squiddlus.AddFollower(player, true, 1);
                            // Each squip is added independently, with a chance of one hundredth
                            // per follower. With 30 followers, each toss succeeds 30% of the time.
                            if (Rand.CoinToss((float)this.player.squiddlus.followers * 0.01f)) this.player.squiddlus.AddSquip(0);
                            if (Rand.CoinToss((float)this.player.squiddlus.followers * 0.01f)) this.player.squiddlus.AddSquip(3 + player.defIdx);
                            break;
                        case PlayerStuff.MAGIC: // Random tattoos
                            // Tattoos are cleared first, so the result is a fresh random set: each
                            // of the seven is kept with 50% chance.
                            player.stats.ClearTattoos(this.player);
                            for (int i = 0; i < 7; i++)
                            {
                                if (Rand.CoinToss(0.5f))
                                    player.stats.AddTattoo(i, this.player);
                            }
                            break;
                        case PlayerStuff.SPAWN_CRATE: // Add Crate
                            // Sets hp to 1, then reuses the first smashable slot not in use. The
                            // crate starts 1000 units above the character with no trajectory. If
                            // no slot is free, nothing spawns.
                            player.hp = 1f;
                            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                            {
                                if (!Game1.sMan.smashable[i].exists)
                                {
                                    Game1.sMan.smashable[i].Init(player.loc + new Vector3(0, 0, 1000f), 46, true, -1, false);
                                    Game1.sMan.smashable[i].thrown = 100;
                                    Game1.sMan.smashable[i].traj = new Vector3();
                                    break;
                                }
                            }
                            break;
                        case PlayerStuff.SPAWN_BARREL: // Barrel
                            // Same free-slot search as the crate, with smashable type 51.
                            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                            {
                                if (!Game1.sMan.smashable[i].exists)
                                {
                                    Game1.sMan.smashable[i].Init(player.loc + new Vector3(0, 0, 1000f), 51, true, -1, false);
                                    Game1.sMan.smashable[i].thrown = 100;
                                    Game1.sMan.smashable[i].traj = new Vector3();
                                    break;
                                }
                            }
                            break;
                        case PlayerStuff.SPAWN_HEART: // Hrt
                            if (Rand.CoinToss(0.5f)) Game1.pMan.AddParticle(ParticleCatalog.BLACK_HEART, player.loc + new Vector3(200f, 0, 0), new Vector3(), 0f, 0f, 0, 0);
                            else Game1.pMan.AddParticle(ParticleCatalog.BLACK_HEART, player.loc + new Vector3(200f, 0, 0), new Vector3(), 0f, 0f, 0, 0);
                            break;
                        case PlayerStuff.SPAWN_ACID_BARREL:
                            // Same free-slot search again, with smashable type 52.
                            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                            {
                                if (!Game1.sMan.smashable[i].exists)
                                {
                                    Game1.sMan.smashable[i].Init(player.loc + new Vector3(0, 0, 1000f), 52, true, -1, false);
                                    Game1.sMan.smashable[i].thrown = 100;
                                    Game1.sMan.smashable[i].traj = new Vector3();
                                    break;
                                }
                            }
                            break;
                        case PlayerStuff.RANDOM_ITEMS: // Random Items
                            this.player.inv.GiveRandomInventory();
                            break;
                    }
                    break;
                #endregion

                #region category MapJump
                case 1: // Map Jump
                    // Click passes only the selected key to DebugMapJump. The label is just what
                    // the menu shows.
                    MapJump mapDebug = ((MapJump)Game1.debug.debugOptions[1]);
                    int mapSel = sel[category];
                    Game1.debug.DebugMapJump(mapSel, false);
                    break;
                #endregion

                #region category Spawnemy
                case 2: // Spawnemy
                    Spawnemy spawnemyDebug = (Spawnemy)Game1.debug.debugOptions[Game1.debug.playerDebug[ID].category];
                    // The option label text is used as the monster name. MakeMonster returns a
                    // character index, or -1 if nothing was made.
                    int loc = Bucket.MakeMonster(spawnemyDebug.debugOptions[sel[category]].ToString(), player.loc, null);
                    if (loc > -1 && spawnemyDebug.debugOptions[sel[category]].ToString() == "swampie")
                    {
                        // These two monsters are repositioned because the spawn point is the
                        // player's location; a failed spawn (-1) skips the repositioning.
                        Game1.character[loc].loc.Y = 640f;
                        // The water-spawn animation goes with the Y reset to 640.
                        Game1.character[loc].cAnim.SetAnimation("waterspawn");
                    }
                    if (loc > -1 && spawnemyDebug.debugOptions[sel[category]].ToString() == "boatman")
                    {
                        // The boatman is moved to X 2800 after spawning.
                        Game1.character[loc].loc.X = 2800f;
                    }
                    break;
                #endregion

                #region category SpecialDebug
                case 3: // Special Stuff
                    // Special Stuff keys are bare numbers, and the switch lists them out of order,
                    // so match on value rather than position.
                    switch (sel[category])
                    {
                        case 0: // Kill All Enemies
                            for (int i = 0; i < Game1.character.Length; i++)
                            {
                                // The team and hp checks leave player-side and already-dead
                                // characters alone.
                                if (Game1.character[i].exists && Game1.character[i].team != 0 && Game1.character[i].hp > -1f)
                                {
                                    Game1.character[i].hp = -1f;
                                    // Giants play their die animation and are snapped to ground
                                    // height. Others get the knocked-back death setup.
                                    if (Game1.character[i].giant)
                                    {
                                        Game1.character[i].cAnim.SetAnimation("die");
                                        Game1.character[i].loc.Z = Game1.Map().GetGround(Game1.character[i].loc);
                                    }
                                    else
                                    {
                                        Game1.character[i].cAnim.SetAnimation("jhit");
                                        Game1.character[i].state = 1;
                                    }
                                }
                            }
                            break;
                        case 1: // End Level
                            Game1.map.mapScript.DebugTryEndLevel();
                            break;

                        case 2: // Win Glasses
                            Game1.map.specialModeMgr.Init(90);
                            break;

                        case 3: // NightVision
                            Game1.map.specialModeMgr.Init(4);
                            break;

                        case 4: // Runningman
                            // Adds a runner at the current horizontal scroll and Y 1080, with a
                            // random speed between -1 and -6.
                            Game1.foreCharMgr.AddChar(new Vector3(ScrollManager.scroll.X, 1080f, 0f), "run", 1, 0, Rand.GetRandomFloat(-1f, -6f), "runningman", 0f);
                            break;

                        case 11: // Super cam
                            Game1.map.specialModeMgr.Init(30);
                            break;

                        case 10: // Rad Lumberjack Fight
                            Game1.map.specialModeMgr.Init(63);
                            break;

                        case 12: // Tree
                            Game1.map.specialModeMgr.Init(62);
                            break;

                        case 13:
                            Game1.map.specialModeMgr.Init(87);
                            break;

                        case 14:
                            Game1.map.specialModeMgr.Init(32);
                            break;

                        case 16:
                            Game1.map.postScreen.Init(0);
                            break;

                        case 18: //Reset music for DJ reasons
                            Music.SetMusic(-1);
                            break;

                        case 19:
                            DebugMgr.netFighter = !DebugMgr.netFighter;
                            break;

                        case 17:
                            // Does nothing without a network session, and lagToggle stays as it
                            // was.
                            if (NetSession.session != null)
                            {
                                DebugMgr.lagToggle = !DebugMgr.lagToggle;

                                if (DebugMgr.lagToggle)
                                {
                                    NetSession.session.SimulatedPacketLoss = 0.4f;
                                    // 4,000,000 ticks of 100 ns give 0.4 s of simulated latency,
                                    // paired with 40% simulated packet loss.
                                    NetSession.session.SimulatedLatency = new TimeSpan(40000 * 100);
                                    CharlieWin.netplay.NetSession.AddMessage("Lag Mode: On");
                                }
                                else
                                {
                                    NetSession.session.SimulatedPacketLoss = 0.0f;
                                    NetSession.session.SimulatedLatency = new TimeSpan(0);
                                    CharlieWin.netplay.NetSession.AddMessage("Lag Mode: Off");
                                }
                            }
                            break;

                        case 20:
                           DebugMgr.dataFlood = !DebugMgr.dataFlood;
                            if (DebugMgr.dataFlood)
                            {
                                CharlieWin.netplay.NetSession.AddMessage("Data Flood: On");
                            }
                            else
                            {
                                CharlieWin.netplay.NetSession.AddMessage("Data Flood: Off");
                            }
                            break;
                        case 21:
                            DebugMgr.showThrottleStuff = !DebugMgr.showThrottleStuff;

                            if (DebugMgr.showThrottleStuff)
                            {
                                CharlieWin.netplay.NetSession.AddMessage("Show Throttle Stuff: On");
                            }
                            else
                            {
                                CharlieWin.netplay.NetSession.AddMessage("Show Throttle Stuff: Off");
                            }
                            break;
                        case 22:
                            DebugMgr.noThrottleFix = !DebugMgr.noThrottleFix;

                            if (DebugMgr.noThrottleFix)
                            {
                                CharlieWin.netplay.NetSession.AddMessage("No Throttle Fix: On");
                            }
                            else
                            {
                                CharlieWin.netplay.NetSession.AddMessage("No Throttle Fix: Off");
                            }
                            break;
                        case 15: // Giant Zombie King Fight
                            Game1.map.specialModeMgr.Init(42);
                            break;
                        case 5: // Zombie Ass Fight
                            Game1.map.specialModeMgr.Init(79);
                            break;
                        case 7: // Leg Fight
                            Game1.map.specialModeMgr.Init(37);
                            break;
                        case 6: // Crow Fight
                            Game1.map.specialModeMgr.Init(38);
                            break;
                        case 8: // Bullfight
                            Game1.map.specialModeMgr.Init(25);
                            break;
                        case 9:
                            // Spawns the sea monster at a fixed map position, not at the player.
                            // On success it is set to idle and face 0.
                            int id = Bucket.MakeMonster("seamonster", new Vector3(5250f, 1100f, 0f), "seamonster");
                            if (id > -1)
                            {
                                Game1.character[id].cAnim.SetAnimation("idle");
                                Game1.character[id].face = 0;
                            }
                            break;
                    }
                    break;
                #endregion

                #region category SpawnWeapon
                case 4: // Spawn Weapon
                    SpawnWeapon spawnWeaponDebug = (SpawnWeapon)Game1.debug.debugOptions[4];
                    // The option label is looked up as a weapon name. An unknown name gives -1,
                    // and no weapon spawns.
                    int item = Game1.weapons.GetWeapon(spawnWeaponDebug.debugOptions[sel[category]].ToString());
                    if (item > -1)
                    {
                        int p = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, player.loc + new Vector3(0f, 0f, 50f), new Vector3(), 0f, 0f, item);
                        // The particle's hp is set only if AddParticle returned a valid slot.
                        if (p > -1)
                            Game1.pMan.particle[p].hp = -1;
                    }
                    break;
                #endregion
            }
        }
        #endregion
}
}
