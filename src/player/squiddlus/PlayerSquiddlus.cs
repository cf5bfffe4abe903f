/*
 * Tracks one player's follower count, the level derived from it, and a short feed of "squips"
 * shown on an in-game phone screen. AddFollower raises the count, grants stat and point rewards on
 * level-up and queues new squips. AddSquip only writes into the fixed squidQue, and queued entries
 * become PlayerSquip objects when Activate calls ProcessSquidQue as the phone opens. Update fades
 * the phone in and out and drives scrolling, Prepare lays out the header, progress bar and feed in
 * a column chosen by the character's ID, and Draw places that content beside the character. Write
 * and Read persist the count and follower flags, while NetWriteUpdate and NetReadUpdate mirror
 * level, count and scroll in matching field order.
 */
using CharlieWin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CharlieWin.netplay;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using CharlieWin.character;
using CharlieWin.text;
using CharlieWin.particles;
using CharlieWin.sfx;
using CharlieWin.debug;

namespace CharlieWin.player.squiddlus
{
    public class PlayerSquiddlus
    {
        /// <summary>
        /// Level numbers named by what they unlock; AddFollower checks a subset of them, along with
        /// literal levels above 31, to decide which level-ups award a skill point.
        /// </summary>
        public const int LEVEL_CURBSTOMP            = 2;
        public const int LEVEL_CHAR_SPECIFIC_1      = 3;
        public const int LEVEL_TEAM_ATTACK          = 4;
        public const int LEVEL_COUNTER              = 5;
        public const int LEVEL_35_INVENTORY         = 6;
        public const int LEVEL_PASSIVE_1            = 7;
        public const int LEVEL_3_RELICS             = 8;
        public const int LEVEL_CHAR_SPECIFIC_2      = 9;
        public const int LEVEL_40_INVENTORY         = 10;
        public const int LEVEL_PASSIVE_2            = 11;
        public const int LEVEL_4_RELICS             = 12;
        public const int LEVEL_HEART_RIP            = 13;
        public const int LEVEL_5_RELICS             = 14;
        public const int LEVEL_45_INVENTORY         = 15;
        public const int LEVEL_PASSIVE_3            = 16;
        public const int LEVEL_6_RELICS             = 17;
        public const int LEVEL_50_INVENTORY         = 18;
        public const int LEVEL_7_RELICS             = 19;
        public const int LEVEL_INF_RELICS           = 20;
        public const int LEVEL_PASSIVE_1_2          = 21;
        public const int LEVEL_PASSIVE_1_3          = 22;
        public const int LEVEL_PASSIVE_2_2          = 23;
        public const int LEVEL_PASSIVE_2_3          = 24;
        public const int LEVEL_PASSIVE_3_2          = 25;
        public const int LEVEL_PASSIVE_3_3          = 26;
        public const int LEVEL_HEART_RIP_2          = 27;
        public const int LEVEL_HEART_RIP_3          = 28;
        public const int LEVEL_OVERDRIVE            = 29;
        public const int LEVEL_OVERDRIVE_2          = 30;
        public const int LEVEL_OVERDRIVE_3          = 31;

        private Player p;
        /// <summary>
        /// Visible feed, newest first, capped at LEVEL_40_INVENTORY (10) entries by
        /// ProcessSquidQue.
        /// </summary>
        private List<PlayerSquip> squips;
        /// <summary>
        /// One flag per squipper index in SquiddleCatalog; AddFollower sets a flag the first time
        /// that index is drawn, and AddSquip(int) picks its squipper among the set flags.
        /// </summary>
        private bool[] follower;
		/// <summary>
		/// alpha is the 0..1 open fade; scroll is the feed offset, kept between 0 and 380 by
		/// Update.
		/// </summary>
		public float alpha, scroll;
        private float scrollSpeed;
        public bool active;
        public int followers, level;
        private StringBuilder nameStr, followersStr, followersCountStr;
		public static StringBuilder[] levStr;
        /// <summary>
        /// Pending squips as X = topic, Y = squipper index; an X of -1 marks a free slot.
        /// </summary>
        private Point[] squidQue;

        /// <summary>
        /// Builds the static levStr table from the 19 CharlieText level strings; it has to run
        /// before anything reads levStr.
        /// </summary>
        public static void InitSquiddleStrs()
        {
            levStr = new StringBuilder[]
            {
                new StringBuilder(CharlieText.lev1),
                new StringBuilder(CharlieText.lev2),
                new StringBuilder(CharlieText.lev3),
                new StringBuilder(CharlieText.lev4),
                new StringBuilder(CharlieText.lev5),
                new StringBuilder(CharlieText.lev6),
                new StringBuilder(CharlieText.lev7),
                new StringBuilder(CharlieText.lev8),
                new StringBuilder(CharlieText.lev9),
                new StringBuilder(CharlieText.lev10),
                new StringBuilder(CharlieText.lev11),
                new StringBuilder(CharlieText.lev12),
                new StringBuilder(CharlieText.lev13),
                new StringBuilder(CharlieText.lev14),
                new StringBuilder(CharlieText.lev15),
                new StringBuilder(CharlieText.lev16),
                new StringBuilder(CharlieText.lev17),
                new StringBuilder(CharlieText.lev18),
                new StringBuilder(CharlieText.lev19),
            };
        }

        /// <summary>
        /// Sizes the follower flags to the squipper catalog, marks all ten queue slots free with
        /// -1, and computes the starting level from zero followers.
        /// </summary>
        public PlayerSquiddlus(Player p)
        {
            this.p = p;
            this.squips = new List<PlayerSquip>();
            this.follower = new bool[SquiddleCatalog.totalSquippers];
            this.nameStr = new StringBuilder();
            this.followersStr = new StringBuilder(CharlieText.followers);
            this.followersCountStr = new StringBuilder();
            this.squidQue = new Point[LEVEL_40_INVENTORY];
            for (int i = 0; i < squidQue.Length; i++)
            {
                squidQue[i].X = squidQue[i].Y = -1;
            }
            UpdateLevel();
        }

        /// <summary>
        /// Maps the follower count to a 1-based level using the ascending thresholds in
        /// CharStats.levelUp: the level is one more than the index of the first threshold still
        /// above the count. If levelUp began 10, 25, 50, a count of 30 is not below 10 or 25 and
        /// first falls below 50 at index 2, giving level 3. A count at or past levelUp[74] returns
        /// 75 directly, so the table must hold at least 75 entries.
        /// </summary>
        private int GetLevel()
		{
            if (this.followers >= CharlieWin.character.CharStats.levelUp[74])
            {
                return 75;
            }
            for (int i = 0; i < CharlieWin.character.CharStats.levelUp.Length; i++)
            {
                if (this.followers < CharlieWin.character.CharStats.levelUp[i])
                {
                    return i + 1;
                }
            }
            return CharlieWin.character.CharStats.levelUp.Length;
        }

        public void UpdateLevel()
        {
            this.level = GetLevel();
        }

        /// <summary>
        /// Opens the squip screen: closes the player's other phone panels so only this one is
        /// active, turns queued squips into feed entries, and rebuilds the header strings from the
        /// character's name phrase and the current count. Scroll and scroll speed reset to zero, so
        /// each opening starts at the top of the feed.
        /// </summary>
        public void Activate(CharlieWin.character.Character me)
        {
			this.active = true;
            this.p.camPhone.active = false;
            this.p.levUp.active = false;
            this.p.email.active = false;
            this.p.inv.active = false;
            ProcessSquidQue(me);
            this.nameStr = new StringBuilder(Phraser.phrase["[name]"][me.defIdx]);
            this.followersStr = new StringBuilder(CharlieText.followers);
            this.followersCountStr = new StringBuilder(followers.ToString());
			this.scroll = this.scrollSpeed = 0;
            // The inventory nudge is zeroed too, since Draw adds p.inv.nudgeVec to the phone's
            // screen position.
            this.p.inv.nudgeVec = this.p.inv.nudgeGoalVec = Vector2.Zero;
            this.active = true;
		}

        /// <summary>
        /// Returns the follower threshold stored at index l, clamped to the last entry for any l
        /// past the table's end; a negative l is not guarded.
        /// </summary>
        public int GetLevelFollowerCount(int l)
		{
			if (l >= CharlieWin.character.CharStats.levelUp.Length) return CharlieWin.character.CharStats.levelUp[CharlieWin.character.CharStats.levelUp.Length - 1];
			else return CharlieWin.character.CharStats.levelUp[l];
		}

        /// <summary>
        /// Adds c followers for a local player; remote copies return at once and receive their
        /// count through NetReadUpdate.
        /// </summary>
        public void AddFollower(CharlieWin.character.Character me, bool squip, int c)
        {
            if (p.remote) return;
            int oldLevel = this.level;
            this.followers += c;
            // The results-screen tally only grows while the map's post screen is not showing.
            if (!Game1.map.postScreen.active)
            {
                p.postScreen.followers += c;
            }
            // A random squipper index is tried once; only a first-time follower is flagged and
            // queued with topic 2, so a repeated pick of a known index adds no squip.
            if (squip)
            {
                int s = Rand.GetRandomInt(0, this.follower.Length);
                if (!this.follower[s])
                {
                    this.follower[s] = true;
                    AddSquip(2, s);
                }
            }
            UpdateLevel();
            // A jump of several levels in one call is cut to a single level, so the rewards below
            // are granted once; the next AddFollower recomputes and can climb one more. Going from
            // level 4 to a count worth level 6 leaves level at 5 until the next call.
            if (this.level > oldLevel)
            {
                if (this.level > oldLevel + 1)
                {
                    this.level = oldLevel + 1;
                }
                // In a net session the stats are flagged for resending so peers see the new level.
                if (NetSession.IsHost() || NetSession.IsClient())
                {
                    p.net.needsNetWriteStats = true;
                }
                // Every level-up grants 5 points to the level-up panel.
                this.p.levUp.points += 5;
                switch (level)
                {
                    case LEVEL_CURBSTOMP:
                    case LEVEL_TEAM_ATTACK:
                    case LEVEL_35_INVENTORY:
                    case LEVEL_PASSIVE_1:
                    case LEVEL_CHAR_SPECIFIC_2:
                    case LEVEL_40_INVENTORY:
                    case LEVEL_4_RELICS:
                    case LEVEL_5_RELICS:
                    case LEVEL_PASSIVE_3:
                    case LEVEL_50_INVENTORY:
                    case LEVEL_INF_RELICS:
                    case LEVEL_PASSIVE_1_3:
                    case LEVEL_PASSIVE_2_3:
                    case LEVEL_PASSIVE_3_3:
                    case LEVEL_HEART_RIP_3:
                    case LEVEL_OVERDRIVE:
                    case LEVEL_OVERDRIVE_3:
                    case 33:
                    case 34:
                    case 35:
                    case 37:
                    case 39:
                    case 41:
                    case 43:
                    case 45:
                    case 47:
                    case 50:
                    case 75:
                        this.p.levUp.skillPoints++;
                        break;
                }
                // Each level-up adds one to all four stats, plus one extra point to a stat chosen
                // by the character's definition index; indexes outside 0 to 4 get no bonus.
                me.stats.stat[0]++;
                me.stats.stat[1]++;
                me.stats.stat[2]++;
                me.stats.stat[3]++;
                switch (me.defIdx)
                {
                    case 0: me.stats.stat[0]++; break;
                    case 2: me.stats.stat[1]++; break;
                    case 3: me.stats.stat[2]++; break;
                    case 1: me.stats.stat[3]++; break;
                    case 4: me.stats.stat[0]++; break;
                }
                if (!DebugMgr.vidRecordMode && !CharlieWin.debug.DebugCam.hideHud)
                {
                    // The level-up notice and its particle are skipped when rising from level 0
                    // and while the HUD is hidden or video recording is on; the particle is passed
                    // oldLevel - 1.
                    if (oldLevel > 0)
                    {
                        this.p.tut.ShowLevUp();
                        Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, Vector3.Zero, Vector3.Zero, oldLevel - 1, 0f, 3, me.ID);
                    }
                }
            }
        }

		/// <summary>
		/// Restores the state written by Write, in the same order. Squip texts are not stored, only
		/// their count, so that many topic-0 squips from randomly chosen followers are queued anew,
		/// and any beyond the queue's ten slots are dropped by AddSquip. The level is recomputed
		/// straight from the count, without the one-level cap AddFollower applies.
		/// </summary>
		public void Read(BinaryReader r)
		{
			this.followers = r.ReadInt32();
			for (int i = 0; i < this.follower.Length; i++) this.follower[i] = r.ReadBoolean();
			int c = r.ReadInt32();
			this.squips = new List<PlayerSquip>();
			for (int i = 0; i < c; i++) AddSquip(0);
			UpdateLevel();
        }

		/// <summary>
		/// Stores the count, one boolean per follower flag, then the feed's squip count; Read
		/// expects this exact layout and the same flag array length.
		/// </summary>
		public void Write(BinaryWriter w)
		{
			w.Write(this.followers);
			for (int i = 0; i < this.follower.Length; i++) w.Write(this.follower[i]);
			w.Write(this.squips.Count);
		}

        /// <summary>
        /// Queues a squip with the given topic from a random follower: starting at a random index
        /// it walks forward, wrapping past the end, to the first set flag. If no flag is set the
        /// walk comes full circle and the random starting index is used.
        /// </summary>
        public void AddSquip(int topic)
        {
            int c = Rand.GetRandomInt(0, this.follower.Length);
            for (int i = 0; i < this.follower.Length; i++)
            {
                if (this.follower[c]) break;
                c = ((c + 1) % this.follower.Length);
            }
            AddSquip(topic, c);
        }

        /// <summary>
        /// Puts the pair into the first free queue slot; when all ten slots are taken the squip is
        /// silently lost.
        /// </summary>
        public void AddSquip(int topic, int squipper)
        {
            for (int i = 0; i < squidQue.Length; i++)
            {
                if (squidQue[i].X == -1)
                {
                    squidQue[i].X = topic;
                    squidQue[i].Y = squipper;
                    break;
                }
            }
        }

        /// <summary>
        /// Converts every queued entry into a PlayerSquip whose phrase is looked up by character,
        /// squipper and topic, freeing the slot. Each is inserted at the front of the feed, so
        /// later slots end up above earlier ones, and the oldest entry falls off the end once the
        /// feed exceeds ten.
        /// </summary>
        public void ProcessSquidQue(CharlieWin.character.Character me)
        {
            for (int i = 0; i < squidQue.Length; i++)
            {
                if (squidQue[i].X > -1)
                {
                    int topic, squipper;
                    topic = squidQue[i].X;
                    squipper = squidQue[i].Y;
                    squidQue[i].X = squidQue[i].Y = -1;
                    PlayerSquip s = new PlayerSquip(squipper, SquiddleCatalog.GetPhrase(me.defIdx, squipper, topic));
                    squips.Insert(0, s);
                    if (squips.Count > LEVEL_40_INVENTORY)
                    {
                        squips.RemoveAt(squips.Count - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Runs once a frame for the character. Outside game state 2 the screen is forced shut.
        /// While open it watches for close input, fades in, then scrolls; while closed it watches
        /// for the phone key to open and fades out. Paths that can change visibility flag the
        /// status for a network write.
        /// </summary>
        public void Update(Character me)
        {
            if (GameStateManager.gameState != 2)
            {
                this.active = false;
                p.net.needsNetWriteStatus = true;
                return;
            }
            if (active)
            {
                p.net.needsNetWriteStatus = true;
                // Grab, special B, the phone key, or the special mode forbidding the inventory
                // closes the screen; the rest of this frame's fade and scroll still run before
                // returning.
                if (me.charKeys.keyGrab || me.charKeys.keySpecialB || me.charKeys.keyPhone || !Game1.map.specialModeMgr.CanShowInv(me))
                {
                    p.net.needsNetWriteStatus = true;
                    this.active = false;
                    if (Game1.map.specialModeMgr.IsAnimatedInvUse() && me.cAnim.animName == "phone")
                    {
                        me.cAnim.SetAnimation("phoneout");
                    }
                    Sound.PlaySnd(Sound.Category.FX, "throw");
                    Sound.PlaySnd(Sound.Category.FX, "phoneclick");
                }
                // alpha rises by ten per second, so opening takes a tenth of a second; scrolling
                // only responds once fully open.
                if (this.alpha < 1)
                {
                    this.alpha += Game1.frameTime * 10;
                    if (this.alpha > 1) this.alpha = 1;
                }
                else
                {
                    // Holding down eases the speed toward 700 and holding up toward -700, each
                    // frame closing frameTime * 10 of the remaining gap. Speed then decays toward
                    // zero at 1000 per second, so releasing at full speed coasts for 0.7 seconds,
                    // and scroll stays clamped to 0..380.
                    float maxSpeed = 10000 * 0.07f;
                    if (me.charKeys.keyDown || me.charKeys.keyDPadDown)
                    {
                        this.scrollSpeed += (maxSpeed - this.scrollSpeed) * Game1.frameTime * 10;
                        if (this.scrollSpeed > maxSpeed) this.scrollSpeed = maxSpeed;
                    }
                    if (me.charKeys.keyUp || me.charKeys.keyDPadUp)
                    {
                        this.scrollSpeed += (-maxSpeed - this.scrollSpeed) * Game1.frameTime * 10;
                        if (this.scrollSpeed < -maxSpeed) this.scrollSpeed = -maxSpeed;
                    }
                    if (this.scrollSpeed > 0)
                    {
                        if (this.scroll < 380)
                        {
                            this.scroll += Game1.frameTime * this.scrollSpeed;
                            if (this.scroll > 380) this.scroll = 380;
                        }
                        this.scrollSpeed -= Game1.frameTime * 1000;
                        if (this.scrollSpeed < 0) this.scrollSpeed = 0;
                    }
                    if (this.scrollSpeed < 0)
                    {
                        if (this.scroll > 0)
                        {
                            this.scroll += Game1.frameTime * this.scrollSpeed;
                            if (this.scroll < 0) this.scroll = 0;
                        }
                        this.scrollSpeed += Game1.frameTime * 1000;
                        if (this.scrollSpeed > 0) this.scrollSpeed = 0;
                    }
                }
                return;
            }
            // Opening needs the phone key, the player's TryShowInv check, the special mode
            // allowing the inventory, and no active team-up.
            if (me.charKeys.keyPhone && p.TryShowInv(me) && Game1.map.specialModeMgr.CanShowInv(me) && me.charTeamup.state == 0)
            {
                p.net.needsNetWriteStatus = true;
                Activate(me);
                if (me.state == 0 && Game1.map.specialModeMgr.IsAnimatedInvUse())
                {
                    me.cAnim.SetAnimation("phone");
                }
                Sound.PlaySnd(Sound.Category.FX, "swing");
                Sound.PlaySnd(Sound.Category.FX, "phoneclick");
            }
            if (this.alpha > 0)
            {
                this.alpha -= Game1.frameTime * 10;
                if (this.alpha < 0) this.alpha = 0;
            }
            return;
        }

        /// <summary>
        /// Draws the phone beside the character while alpha is above zero. scale is alpha plus a
        /// sine bump, so the phone pops mid-fade: at alpha 0.5 it is 0.5 + 0.4 = 0.9, and at alpha
        /// 1 it is about 1. The rotation a shrinks as scale nears 1 and flips with facing. It ends
        /// the current sprite batch, draws the overlay in a premultiplied-alpha batch, then begins
        /// an alpha batch again.
        /// </summary>
        public void Draw(Character me)
        {
            if (this.alpha > 0)
            {
                float ff = me.face > 0 ? 1 : -1;
                float scale = this.alpha;
                scale += (float)Math.Sin(this.alpha * 3.14f) * 0.4f;
				float a = (1 - scale) * ff;
                scale *= 0.8f;
                a += 0.01f * ff;
                // The anchor sits 200 * scale ahead of the character and 100 up in world space,
                // using the first 0.8 reduction; the second 0.8 makes the drawn size 0.64 of the
                // eased value.
                Vector2 loc = MapEdit.ScrollManager.GetScreenLoc(me.loc + new Vector3(200 * scale * ff, -100, 0), 1);
                scale *= 0.8f;
                loc.X += 70 * scale * ff;
                // Zoom input enlarges the phone by up to keyZoom * 0.35 and pulls it back toward
                // the character.
                float mag = me.charKeys.keyZoom * 0.35f;
                if (mag > 0)
                {
                    scale += mag;
                    loc.X += -30 * scale * ff * mag;
                }
                loc += p.inv.nudgeVec;
                p.inv.drawVec = loc + new Vector2(-200, -100);
                if (Game1.player.heroCount > 2)
                {
				    p.DrawIcon(loc + new Vector2(11, -191) * scale, me, 0.9f * scale, false, true);
                }
                Game1.textures[PlayerSquip.SQUIDDLUS].Draw(loc + new Vector2(11, 11) * scale, 3, new Vector2(scale, scale) * 1.0125f, a, 0, 0, 0, 0.3f);
				SpriteTools.sprite.Draw(Game1.nullTex, loc, new Rectangle(0, 0, 1, 1), new Color(0f, 0f, 0f, 1f), a, new Vector2(0.5f, 0.5f), new Vector2(200, 170 * 2) * scale, SpriteEffects.None, 1);
                // The rendered feed is hidden while the phone is still opening, and shows both
                // when fully open and while fading out.
                if (!this.active || this.alpha >= 1)
                {
                    SquiddleCatalog.render.Draw(me.ID, loc, a, scale, this.scroll);
                }
                PlayerCamPhone.DrawMag(mag, loc, scale);
                SpriteTools.End();
                SpriteTools.BeginPMAlpha();
                Game1.textures["squiddlus"].Draw(loc, 3, new Vector2(scale, scale), a, 1, 1, 1, 1);
                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }
		}

        /// <summary>
        /// Opens the screen with an empty feed and queues ten squips, each topic 0 or 2 on a coin
        /// toss; they only reach the feed at the next ProcessSquidQue.
        /// </summary>
        internal void DoTest()
        {
            active = true;
			this.squips.Clear();
            for (int i = 0; i < LEVEL_40_INVENTORY; i++)
            {
                if (Rand.CoinToss(0.5f))
                {
                    AddSquip(0);
                }
                else
                {
                    AddSquip(2);
                }
            }
        }

        /// <summary>
        /// Lays out the feed content in a 200-pixel column offset by me.ID * 200: a header box with
        /// name and follower count, a progress bar, then each squip. Japanese text uses its own
        /// font scaled by 0.325 for the followers label. Name and count are drawn twice one pixel
        /// apart for a bolder look.
        /// </summary>
        internal void Prepare(Character me)
        {
            float scale = 0.8f;
            float font = CharlieWin.text.Text.language == CharlieWin.text.Text.LANGUAGE_JAPAN ? 0.325f : 1;
            Vector2 loc = new Vector2(me.ID * 200, 0);
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle((int)loc.X, 0, (int)(200 * scale), (int)(140 * scale)), new Color(0.1f, 0.1f, 0.1f, 1));
            Game1.textures[PlayerSquip.SQUIDDLUS].Draw(loc + new Vector2(76, 55) * scale, 0, new Vector2(1, 1) * 0.33f * scale, 0, 1, 1, 1, 1);
            Game1.textures[PlayerSquip.SQUIDDLUS].Draw(loc + new Vector2(160, 50) * scale, 1, new Vector2(1, 1) * 0.33f * scale, 0, 1, 1, 1, 1);
            SpriteFont f = CharlieWin.text.Text.language == CharlieWin.text.Text.LANGUAGE_JAPAN ? Game1.jpTextTex : Game1.font;
            SpriteTools.sprite.DrawString(Game1.font, nameStr, loc + new Vector2(12, 70) * scale, new Color(0.7f, 0.7f, 0.7f, 1), 0, new Vector2(), 1.22f * scale, SpriteEffects.None, 1);
            SpriteTools.sprite.DrawString(Game1.font, nameStr, loc + new Vector2(13, 70) * scale, new Color(0.7f, 0.7f, 0.7f, 1), 0, new Vector2(), 1.22f * scale, SpriteEffects.None, 1);
            if (f != null)
            {
                SpriteTools.sprite.DrawString(f, followersStr, loc + new Vector2(12, 90) * scale, new Color(0.7f, 0.7f, 0.7f, 1), 0, new Vector2(), 1.22f * scale * font, SpriteEffects.None, 1);
            }
            SpriteTools.sprite.DrawString(Game1.font, followersCountStr, loc + new Vector2(12, 108) * scale, new Color(0.5f, 0.8f, 1, 1), 0, new Vector2(), 2.00f * scale, SpriteEffects.None, 1);
            SpriteTools.sprite.DrawString(Game1.font, followersCountStr, loc + new Vector2(13, 108) * scale, new Color(0.5f, 0.8f, 1, 1), 0, new Vector2(), 2.00f * scale, SpriteEffects.None, 1);
            float lerp = 1;
            // The bar fills by progress within the current level: a is the previous threshold (0
            // for level 1) and b the current one. If levelUp began 10, 25, 50, level 3 with 35
            // followers gives (35 - 25) / (50 - 25) = 0.4. At a level equal to or past the table
            // length the bar stays full.
            if (level > 0 && level < CharlieWin.character.CharStats.levelUp.Length)
            {
                int a = 0;
                if (level > 1) a = CharlieWin.character.CharStats.levelUp[level - 2];
                float b = CharlieWin.character.CharStats.levelUp[level - 1];
                lerp = (followers - a) / (b - a);
            }
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle((int)loc.X + (int)(0 * scale), (int)(140 * scale), (int)(200 * scale), (int)(28 * scale)), new Color(0.2f, 0.2f, 0.2f, 1));
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle((int)loc.X + (int)(3 * scale), (int)(143 * scale), (int)(194 * lerp * scale), (int)(22 * scale)), new Color(0.5f, 0.8f, 1, 1));
            loc.Y += (140 + 18) * scale;
            // Each squip takes at least 32 pixels, or 14 per line plus one header line when
            // taller, plus an 8-pixel gap; a three-line squip advances 56 + 8 = 64.
            foreach (PlayerSquip s in this.squips)
            {
                s.DrawSquip(loc + new Vector2(12, 16) * scale);
                float defSpace = 32;
                float space = (s.lines + 1) * 14;
                if (space > defSpace)
                {
                    defSpace = space;
                }
                loc.Y += defSpace + 0.10f * 80;
            }
        }

        /// <summary>
        /// Sends level as one byte, the count as a 32-bit int and scroll as a packed float;
        /// NetReadUpdate reads them back in this order.
        /// </summary>
        internal void NetWriteUpdate(PacketWriter writer)
        {
            NetPacker.WriteByte(writer, this.level);
            writer.Write(this.followers);
            NetPacker.WriteSmallFloat(writer, this.scroll);
        }

        internal void NetReadUpdate(PacketReader reader)
        {
            this.level = NetPacker.ReadByte(reader);
            this.followers = reader.ReadInt32();
            this.scroll = NetPacker.ReadSmallFloat(reader);
        }
    }
}
