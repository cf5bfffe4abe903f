/*
 * Runs the character-select menu screen. Each frame, SelectedUpdate animates the background clouds
 * and light streaks, keeps existing characters in state 0 with their animations advancing, handles
 * the back key, and checks whether every mapped player has reached state 5. When all are ready,
 * host and client run a three-second count-in, the screen fades out through outAlpha, and any
 * non-client starts a new game. SelectedDraw shows a status message with a spinning star while the
 * network session is in a busy state; otherwise it draws the backdrop, the four player slots
 * through DrawChar and DrawQuadChar, and the streaks. UpdateCharSelect fills the per-slot name and
 * info strings that DrawChar and DrawText show, and UpdateViewGamercardUI moves the gamer-card
 * selection that DrawBottomRightButtons displays.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using CharlieWin.text;
using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.netplay;
using CharlieWin.xdktools;
using MapEdit;
using IniParser;
using IniParser.Model;

namespace CharlieWin.menu.levels
{
	public class CharSelect : MenuLevel
    {
		#region properties
		/// <summary>
		/// Menu item ids; within this class only BACK is used, as the id of its single menu item.
		/// </summary>
		public const int BACK              = 0;
		public const int XBOX_LIVE_GAME    = 1;
        public const int ACHIEVEMENTS      = 2;
		public const int LEADERBOARDS      = 3;
        public const int HELP_AND_OPTIONS  = 4;
        public const int QUIT              = 5;
		#endregion

		#region fields
		/// <summary>
		/// Keys into Game1.textures for the sheets drawn by SelectedDraw.
		/// </summary>
		private const string CLOUDS = "clouds";
        private const string CMLOGO   = "cmlogo";
        private const string SPRITES  = "sprites";

        /// <summary>
        /// Frame indices on those sheets: GRADIENT on the CMLOGO sheet for the backdrop, GLOW on
        /// the SPRITES sheet for the streaks.
        /// </summary>
        private const int GRADIENT = 9;
        private const int GLOW = 46;

        /// <summary>
        /// Prompt strings are built once and reused every frame. PRESSA and JOININ label open
        /// slots.
        /// </summary>
        private System.Text.StringBuilder  PRESSA = new System.Text.StringBuilder(CharlieText.pressa);
        private System.Text.StringBuilder  JOININ = new System.Text.StringBuilder(CharlieText.joinin);

        /// <summary>
        /// Pieces of the gamer-card prompt, laid out together in DrawBottomRightButtons. A_CONFIRM
        /// prefixes a slot's name while that player is in state 2.
        /// </summary>
        private System.Text.StringBuilder  VIEWGARMERCARDEREN = new System.Text.StringBuilder("[y] " + CharlieText.viewgamercard + " " );
        private System.Text.StringBuilder  LT_GAMERCARDEN     = new System.Text.StringBuilder("[lt] " );
        private System.Text.StringBuilder  RT_GAMERCARDEN     = new System.Text.StringBuilder("[rt] " );
        private System.Text.StringBuilder A_CONFIRM           = new System.Text.StringBuilder("[a] " );

        /// <summary>
        /// Count-in labels, shown while NetSession.sessionCountinFrame is below 1, 2 and 3
        /// respectively.
        /// </summary>
        private System.Text.StringBuilder STR_3 = new System.Text.StringBuilder("3...");
        private System.Text.StringBuilder STR_2 = new System.Text.StringBuilder("2...");
        private System.Text.StringBuilder STR_1 = new System.Text.StringBuilder("1...");

        /// <summary>
        /// readyGoFrame counts the time everyone has been ready and is held at 0 during the
        /// count-in. Past 1 it drives outAlpha from 0 up to 1, which fades the scene and then
        /// starts the game. fallFrame is a looping phase wrapped at about 2π; it drives the star
        /// rotation and the bobbing of every slot's arrows, text and character.
        /// </summary>
        private float readyGoFrame = 0f;
        private float fallFrame = 0f;
        private float outAlpha = 0f;
        /// <summary>
        /// Slot index whose gamer card the prompt shows; UpdateViewGamercardUI keeps it in 0–3 by
        /// stepping modulo 4.
        /// </summary>
        private int selGamerCard = 0;
        /// <summary>
        /// Per-slot text filled by UpdateCharSelect. An entry stays null until that runs for its
        /// slot, and the draw code skips null entries.
        /// </summary>
        private System.Text.StringBuilder[] nameStr = new System.Text.StringBuilder[4];
        private System.Text.StringBuilder[] infoStr = new System.Text.StringBuilder[4];

        /// <summary>
        /// Two pools of 32 particles that share the Cloud type. cloud is drawn as cloud sprites
        /// before the slots; streak is drawn as thin glow lines after them.
        /// </summary>
        private Cloud[] cloud;
        private Cloud[] streak;
        /// <summary>
        /// Cloud is a value type, so each array holds the particles themselves, and calling Init or
        /// Update through an array element changes that element in place.
        /// </summary>
        private struct Cloud { 
            public Vector2 loc;
            public float size;
            public int idx;
            /// <summary>
            /// Respawns the particle at a random position within screen-size bounds, with a random
            /// size in 0.5–1 and a sprite index from GetRandomInt(0, 3).
            /// </summary>
            internal void Init() 
            {
                this.loc = Rand.GetRandomVec2(0f, ScrollManager.screenSize.X, ScrollManager.screenSize.Y, ScrollManager.screenSize.Y * 3f);
                this.size = Rand.GetRandomFloat(0.5f, 1f);
                this.idx = Rand.GetRandomInt(0, 3);
            }
            internal void Update()
            {
                // Moves up at size × 1500 units per unit of frameTime. With size 0.5 and a
                // frameTime of 1/60 it rises 12.5 units a frame.
                this.loc.Y -= this.size * Game1.frameTime * 1500f;
                // Once the particle is 100 units past the top edge it respawns, so the pool keeps
                // cycling.
                if(this.loc.Y < -100f)
                {
                    this.Init();
                }
            }
        }
		#endregion
		
		#region constructor
		public CharSelect() : base()
        {
            // init the menu
			item = new MenuItem[1]{
				new MenuItem(BACK, CharlieText.back)
			};
			title = new System.Text.StringBuilder(CharlieText.characterselect);
			hijackDraw = true;
			specialUpdate = 1;
            // Each particle gets its own random start, size and sprite before the first update.
            this.cloud = new Cloud[32];
            for (int i = 0; i < this.cloud.Length; i++)
            {
                this.cloud[i].Init();
            }
            this.streak = new Cloud[32];
            for (int i = 0; i < this.cloud.Length; i++)
            {
                this.streak[i].Init();
            }
		}
		#endregion
		#region methods

		/// <summary>
		/// Runs each frame while this level is selected. It animates the particles, checks who is
		/// ready, runs the count-in and fade, and calls the base update last.
		/// </summary>
		public override void SelectedUpdate()
		{
			// back off of the map idx
			Game1.menu.owner = -1;
			Game1.map.specialModeMgr.mode = -1;
            
            for(int i= 0; i < this.cloud.Length; i++)
            {
                this.cloud[i].Update();
                // Size is overwritten after Update, so the random size from Init lasts only one
                // frame. Cloud i then moves at i/32 × 0.5 + 0.5: 0.5 for i = 0 and about 0.98 for
                // i = 31.
                this.cloud[i].size = (float)i / (float)this.cloud.Length * 0.5f + 0.5f ;
            }
            for (int i = 0; i < this.cloud.Length; i++)
            {
                // After the reassignment below, every index has a size under 1 (at most 31/32 ×
                // 0.5 + 0.5 ≈ 0.98). So this adds 1 each frame, and streaks move at 1.5–1.98 times
                // the base speed, faster than any cloud.
                if(this.streak[i].size < 1f)
                {
                    this.streak[i].size += 1f;
                }
                this.streak[i].Update();
                this.streak[i].size = (float)i / (float)this.streak.Length * 0.5f + 0.5f;
            }
            // Subtracting instead of zeroing keeps the overshoot, so a phase of 6.30 becomes 0.02
            // and the rotation does not jump.
            this.fallFrame += Game1.frameTime;
            if (this.fallFrame > 6.28f)
            {
                this.fallFrame -= 6.28f;
            }
            
			// Every existing character is set to state 0 each frame and has its animation advanced
			// by frameTime.
			for(int i = 0; i < 4; i++)
            {
                if(Game1.character[i].exists)
                {
                    Game1.character[i].state = 0;
                    Game1.character[i].cAnim.Update(Game1.frameTime);
                }
            }
            
			// if we are in local mode
			bool local = true;
			// local stays true only if all four local players are in state 0; any other state
			// disables the back-key path below.
			for (int i = 0; i < 4; i++)
			{
				// no one is ready
				if (Game1.player.GetLocalPlayer(i).state != 0)
					local = false;
			}
			
			// if we are in network session mode
			bool net = true;
            // NetSession states 3, 4, 6, 7 and 8 block both the back key and the player update. In
            // the same states, DrawBottomRightButtons draws nothing and SelectedDraw shows a
            // status message instead of the slots.
            switch( NetSession.state)
            {
                case 3:
                case 4:
                case 6:
                case 7:
                case 8:
    				local = false;
        			net = false;
                        break;
                default :
                        break;
            }
		    
			// local keypress back
			if (local)
			{
				// Only the main player's back key is read here; it triggers DoLevelTrans(14).
				int pIdx = Game1.mainPlayerIndex;
				Player p = Game1.player.GetLocalPlayer(pIdx);
                if(p.keyBack)
                {
                    Game1.menu.DoLevelTrans(14);
                }
			}
			
			// update player char preview 
			if (net)
			{
				// Skipped during the busy session states listed above.
				Game1.player.CharSelectUpdate();
			}

            // anyPlayer means at least one character slot maps to a player; notReady means some
            // mapped player is not in state 5. Because anyPlayer must be true, a screen with no
            // mapped players never counts toward a start.
            bool anyPlayer = false;
            bool notReady = false;
            // look at who's in the game
            for(int pIdx = 0; pIdx < 4; pIdx++)
            {
                Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[pIdx]);
                if (p != null)
                {
                    anyPlayer = true;
                    if (p.state != 5)
                        notReady = true;
                }
            }
            if (anyPlayer && !notReady)
            {
                // readyGoFrame advances by frameTime, while the count-in below advances by
                // realTime.
                this.readyGoFrame += Game1.frameTime;
                
                // Only the host moves the session to Playing, and the SessionState check keeps
                // StartGame from being called again once it is Playing.
                if(CharlieWin.netplay.NetSession.IsHost() && CharlieWin.netplay.NetSession.session.SessionState != Microsoft.Xna.Framework.Net.NetworkSessionState.Playing )
                {
                    CharlieWin.netplay.NetSession.session.StartGame();
                }

                // For host or client, the count-in clock grows each frame. cf keeps the previous
                // value so that each whole-second boundary is detected on the frame it is crossed.
                if( CharlieWin.netplay.NetSession.IsClient() || CharlieWin.netplay.NetSession.IsHost() )
                {
                    float cf = CharlieWin.netplay.NetSession.sessionCountinFrame;
                    CharlieWin.netplay.NetSession.sessionCountinFrame += Game1.realTime;

                    // Plays the hit sound on the frame a boundary is crossed. With cf = 0.98 and a
                    // new value of 1.01 only the first test passes. A frame that jumps from 0.9 to
                    // 2.1 plays it once, because the tests are or-ed.
                    if( cf < 1f && CharlieWin.netplay.NetSession.sessionCountinFrame >= 1f ||
                        cf < 2f && CharlieWin.netplay.NetSession.sessionCountinFrame >= 2f ||
                        cf < 3f && CharlieWin.netplay.NetSession.sessionCountinFrame >= 3f )
                    {
				        Sound.PlaySnd(Sound.Category.FX, "hit");
                    }
                    // Holding readyGoFrame at 0 until the count-in reaches 3 means the fade starts
                    // only after the count-in plus another second of readiness. Outside host or
                    // client sessions this block is skipped, and the fade starts after one second.
                    if (CharlieWin.netplay.NetSession.sessionCountinFrame < 3f)
                    {
                        this.readyGoFrame = 0f;
                    }
                }
            }
            else
            {
                // If anyone stops being ready, the timer resets. The host also takes the session
                // back out of Playing, and the count-in is cleared so it starts again from 3 next
                // time.
                this.readyGoFrame = 0f;


                if (CharlieWin.netplay.NetSession.IsHost() && CharlieWin.netplay.NetSession.session.SessionState == Microsoft.Xna.Framework.Net.NetworkSessionState.Playing)
                {
                    CharlieWin.netplay.NetSession.session.EndGame();
                }

                if (CharlieWin.netplay.NetSession.IsHost() || CharlieWin.netplay.NetSession.IsClient())
                {
                    CharlieWin.netplay.NetSession.sessionCountinFrame = 0f;
                }

            }

            // After more than a second of readiness, outAlpha climbs by frameTime until it is
            // clamped at 1. Otherwise it drops by frameTime while positive, so a cancelled start
            // fades back in.
            if (this.readyGoFrame > 1f)
            {
                this.outAlpha += Game1.frameTime;
                if (this.outAlpha > 1f)
                {
                    this.outAlpha = 1f;
                    // Clients never start the game themselves; only the host or an offline player
                    // reaches NewGame.
                    if(!CharlieWin.netplay.NetSession.IsClient())
                    { 
                        Game1.levelMgr.NewGame(false, false);
                    }
                }
            }
            else if (this.outAlpha > 0f)
            {
                this.outAlpha -= Game1.frameTime;
            }
            
            // run the level's update
			base.SelectedUpdate();
        }
		
        /// <summary>
        /// Draws the button hints, and in session states 1 and 2 also the gamer-card selector, the
        /// count-in text and the invite prompts.
        /// </summary>
        public override void DrawBottomRightButtons()
        {
            // These are the same busy states as in SelectedUpdate; nothing is drawn in them.
            switch (NetSession.state)
            {
                case 3:
                case 4:
                case 6:
                case 7:
                case 8:
                    return;
                default:
                    break;
            }

            BottomRightMessage.DrawButton(BottomRightMessage.Button.B,  BottomRightMessage.Msg.Back, 2, 1f);
            // The unlock prompt is shown only when GuideStuff reports a trial.
            if (GuideStuff. GetTrial())
            {
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 3, 1f);
            }

            if(NetSession.state == 2 || NetSession.state == 1 )
            {
                // The selector line appears only for a valid slot whose owner has a gamer tag.
                // UpdateViewGamercardUI moves selGamerCard off slots without one.
                if (selGamerCard > -1 && selGamerCard < 4 && Game1.gamerPlayerMap.charID[selGamerCard].gamerTag != null)
                {
                    System.Text.StringBuilder gamerTag = Game1.gamerPlayerMap.charID[selGamerCard].gamerTag;

                    // showGamer becomes true when the selected slot's network id belongs to a
                    // guest, and the Y prompt is then drawn at half alpha.
                    bool showGamer = false;
                    foreach (NetworkGamer n in NetSession.session.AllGamers)
                        if (n.Id == Game1.gamerPlayerMap.charID[selGamerCard].netID && n.IsGuest)
                            showGamer = true;

                        float vgSpace = Text.GetStringSpace(VIEWGARMERCARDEREN, 0.5f);
                        float gtSpace = Text.GetStringSpace(gamerTag, 0.5f);
                        // Centres the line on a total width of prompt + tag + 32. At 1280 wide,
                        // with vgSpace 200 and gtSpace 100, the line starts at 640 − 332/2 = 474.
                        float locX = ScrollManager.screenSize.X / 2f - (vgSpace + gtSpace + (32f)) / 2f;
                        float locY = 110f;

                        Text.DrawText(VIEWGARMERCARDEREN, new Vector2(locX, locY), new Color(1f, 1f, 1f, showGamer ? 0.5f : 1f), 0.5f, 0);
                        // The trigger hints sit on either side of the tag: [lt] starts 40 units
                        // before the end of the prompt, and [rt] follows three quarters of the tag
                        // width.
                        Text.DrawText(LT_GAMERCARDEN, new Vector2(locX + vgSpace - 40f, locY), Color.White, 0.5f, 0);

                        Text.DrawText(gamerTag, new Vector2(locX + vgSpace - 16f, locY), Color.White, 0.5f, 0);
                        Text.DrawText(RT_GAMERCARDEN, new Vector2(locX + vgSpace  + gtSpace * 0.75f + 4f, locY), Color.White, 0.5f, 0);

                        // countin
                        if ( NetSession.sessionCountinFrame > 0f)
                        {
                            // Shows 3, 2 and 1 while sessionCountinFrame is in 0–1, 1–2 and 2–3.
                            // From 3 on nothing is drawn, which is when SelectedUpdate lets
                            // readyGoFrame grow.
                            if( NetSession.sessionCountinFrame < 1f )
                            {
				                Text.DrawText(STR_3, new Vector2(ScrollManager.screenSize.X / 2f, locY + 23f), new Color(1f, 1f, 1f, 1f), 0.5f, 1);
                            }
                            else if (CharlieWin.netplay.NetSession.sessionCountinFrame < 2f)
                            {
				                Text.DrawText(STR_2, new Vector2(ScrollManager.screenSize.X / 2f, locY + 23f), new Color(1f, 1f, 1f, 1f), 0.5f, 1);
                            }
                            else if (CharlieWin.netplay.NetSession.sessionCountinFrame < 3f)
                            {
				                Text.DrawText(STR_1, new Vector2(ScrollManager.screenSize.X / 2f, locY + 23f), new Color(1f, 1f, 1f, 1f), 0.5f, 1);
                            }
                        }
                }



                // The invite prompt is drawn in states 1 and 2 whatever the selector shows. The
                // party invite also needs the main player signed in with a party of more than one.
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.InviteFriends, 3, 1f);

                SignedInGamer s = GuideStuff. GetSignedInGamerAtIndex(Game1.mainPlayerIndex);
                if (s != null)
               if (s.PartySize > 1)
                {
                    BottomRightMessage.DrawButton(BottomRightMessage.Button.RB, BottomRightMessage.Msg.InviteParty, 4, 1f);
                }

            }
            
        }

        /// <summary>
        /// Draws two layers at the same spot, 80 units below the screen centre, both rotated by
        /// fallFrame: frame 14 at scale 0.45 with a final value of 0.1, and frame 1 at scale 0.4
        /// with 1.
        /// </summary>
        private void DrawStar()
        {
            SheetEdit.TextureSheet.XTexture xt = Game1.drawMgr.GetSpritesTexture();
            xt.Draw(ScrollManager.screenSize / 2f + new Vector2(0f, 1f) * 80f, 14, new Vector2(1f, 1f) * 0.45f, this.fallFrame, 1f, 1f, 1f, 0.1f);

            xt.Draw(ScrollManager.screenSize / 2f + new Vector2(0f, 1f) * 80f, 1, new Vector2(1f, 1f) * 0.4f, this.fallFrame, 1f, 1f, 1f, 1f);

            
        }
		/// <summary>
		/// In busy session states, draws one status message with the star. Otherwise it fades the
		/// whole scene by outAlpha and draws the backdrop, clouds, slots and streaks in that order.
		/// </summary>
		public override void SelectedDraw(float alpha)
		{
            // States 5 and 6 both show the searching text; 3 shows creating, 4 and 7 show joining,
            // and 8 shows probing.
            if (NetSession.state == 5)
            {
                Text.DrawText(new System.Text.StringBuilder(CharlieText.searching), ScrollManager.screenSize / 2f, Color.White, 1f, 1);

                DrawStar();
            }
            else if (NetSession.state == 3)
            {

                Text.DrawText(new System.Text.StringBuilder(CharlieText.creating), ScrollManager.screenSize / 2f, Color.White, 1f, 1);
                DrawStar();
            }
            else if (NetSession.state == 4 || NetSession.state == 7)
            {

                Text.DrawText(new System.Text.StringBuilder(CharlieText.joining), ScrollManager.screenSize / 2f, Color.White, 1f, 1);
                DrawStar();

                return;
            }
            else if (NetSession.state == 6)
            {

                Text.DrawText(new System.Text.StringBuilder(CharlieText.searching), ScrollManager.screenSize / 2f, Color.White, 1f, 1);
                DrawStar();
                return;
            }
            else if (NetSession.state == 8)
            {
                Text.DrawText(new System.Text.StringBuilder(CharlieText.probing), ScrollManager.screenSize / 2f, Color.White, 1f, 1);
                DrawStar();
                return;
            }

            else
            {
                if (this.outAlpha > 0f)
                {
                    // The scene darkens as the fade rises: an outAlpha of 0.25 turns an alpha of 1
                    // into 0.75.
                    alpha *= (1f - this.outAlpha);
                }
                // The backdrop scale is 3 × 1.8 at 1280×720 and grows with the screen size, for
                // example to 4.5 × 2.7 at 1920×1080.
                Game1.textures[CMLOGO].Draw(ScrollManager.screenSize / 2f, GRADIENT, new Vector2(3f, 1.8f) * new Vector2(ScrollManager.screenSize.X / 1280f, ScrollManager.screenSize.Y / 720f), 0f, alpha, alpha, alpha, 1f);
                for (int i = 0; i < this.cloud.Length; i++)
                {
                    // Colour channels carry the faded alpha; the last value is the cloud's size,
                    // the same value that sets its speed.
                    Game1.textures[CLOUDS].Draw(this.cloud[i].loc, this.cloud[i].idx, this.cloud[i].size * new Vector2(1f, 1f), 0f, alpha, alpha, alpha, this.cloud[i].size);
                }
                // Refreshes ScrollManager's derived values before the slots are drawn. DrawChar
                // changes scroll and zoom and refreshes them again before each 3D character.
                ScrollManager.UpdateCannedValues();


                // DrawChar sets RenderingPlayer per slot, so it is reset to 0 before and after the
                // slot passes.
                melvelinPort.RenderingPlayer = 0;
                // In net mode the slots are drawn twice. The first pass uses charOnly true, which
                // limits occupied slots to their podium spot and 3D character; the second pass
                // draws their text and arrows on top. Outside net mode only the second pass runs.
                if (NetSession.IsNetMode())
                {

                    // Slots go from 3 down to 0, so slot 0 is drawn last and lies on top.
                    for (int i = 3; i >= 0; i--)
                    {
                        DrawChar(i, alpha, true);
                    }
                }

                for (int i = 3; i >= 0; i--)
                {
                    DrawChar(i, alpha, false);
                }

                melvelinPort.RenderingPlayer = 0;
                for (int i = 0; i < this.streak.Length; i++)
                {
                    // Streaks are stretched into thin vertical lines (0.05 wide by size tall) at
                    // 30% of the faded alpha. They are drawn after the slots, so they cross over
                    // the characters.
                    Game1.textures[SPRITES].Draw(this.streak[i].loc, GLOW, this.streak[i].size * new Vector2(0.05f, 1f), 0f, 1f, 1f, 1f, alpha * 0.3f);
                }

                // The base level draws its own menu last, over the scene.
                base.SelectedDraw(alpha);
            }
		}
        /// <summary>
        /// Draws slot i: the podium spot, the open-slot prompt, or, for an occupied slot, the parts
        /// that match the pass chosen by charOnly and the player's state.
        /// </summary>
        private void DrawChar(int i, float alpha, bool charOnly)
         {
             // Slots sit at fifths of the screen width. At 1280 wide the step is 256, so slots 0–3
             // centre at 256, 512, 768 and 1024, all at mid-height. spotLoc uses the same 256
             // spacing in fixed units for 3D placement.
             float step = ScrollManager.screenSize.X / 5f;
             Vector2 loc = new Vector2((float)i * step + step, ScrollManager.screenSize.Y / 2f);
             Vector2 spotLoc = new Vector2((float)i * 256f + 256f, 360f);
             
             // draw podium spot
             if( NetSession.IsNetMode() == charOnly )
                Game1.drawMgr.GetSpritesTexture().Draw(loc + new Vector2(0f, -8f), 157, new Vector2(1f, 1f) * 1.15f, 0f, 0f, 0.1f, 0.2f, 0.4f);
            
             // The prompt replaces a slot only in net mode, when both this slot and the one before
             // it are inactive. Slot 0 never passes this test because it needs i > 0.
             bool canMakeNewChar = (NetSession.IsNetMode() && i > 0 && !Game1.gamerPlayerMap.charID[i - 1].active && !Game1.gamerPlayerMap.charID[i].active);

             if (NetSession.IsNetMode() && canMakeNewChar )
             {
                 melvelinPort.RenderingPlayer = 0;
                    Text.DrawText(PRESSA, loc + new Vector2(0f, -22.5f), new Color(1f, 1f, 1f, alpha), 0.6f, 1, 200f);
                 Text.DrawText(JOININ, loc + new Vector2(0f, 22.5f), new Color(1f, 1f, 1f, alpha), 0.6f, 1, 200f);
             }
             else
             {
                 // Occupied slots resolve their player through gamerPlayerMap; a null result falls
                 // through to the open-slot prompt at the end.
                 Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[i]);
                 if (p != null)
                 {
                     // Sets melvelinPort.RenderingPlayer to this slot's player while the slot is
                     // drawn.
                     melvelinPort.RenderingPlayer = p.ID;
                     if (charOnly)
                     {
                         // Only players in state 2 or 5 get a 3D character in this pass.
                         if (p.state == 2 || p.state == 5)
                         {
                              // The character is placed 9000 units deep, and the camera moves to
                              // scroll (1140, −8100) at zoom −8. UpdateCannedValues applies the
                              // new camera before DrawQuadChar.
                              float behind = 9000f ;
                             
                             ScrollManager.scroll = new Vector2(1140f, -behind + 200f + 700f);
                             ScrollManager.zoom = -8f;
                             ScrollManager.UpdateCannedValues();
                            
                             DrawQuadChar(i, spotLoc, i , behind);
                         }
                     }
                     else
                     {
                         bool anyBandUnlocked = p.GetAnyBandUnlocked();
                         switch (p.state)
                         {
                             // State 9 shows only the frame-1 sprite at the slot centre, rotated
                             // by fallFrame.
                             case 9:

                                 Game1.drawMgr.GetSpritesTexture().Draw(loc, 1, new Vector2(1f, 1f), this.fallFrame, 1f, 1f, 1f, 1f);

                                 break;

                             // States 2 and 5 show the name and info lines, and state 2 also shows
                             // the arrows. The camera setup from the charOnly pass is repeated
                             // because DrawQuadChar can also run in this pass.
                             case 2:
                             case 5:


                                 float behind = 9000f;
                                 
                                 ScrollManager.scroll = new Vector2(1140f, -behind + 200f + 700f);
                                 ScrollManager.zoom = -8f;
                                 ScrollManager.UpdateCannedValues();
                                 
                                 float v = 180f;
                                 float scl = 0.5f;

                                 // tw is the info text width at scale 0.6, capped at 180. It sets
                                 // how far apart the side arrows are and is passed, minus 20, when
                                 // drawing the info text.
                                 float tw = 0f;

                                 if (this.infoStr[i] != null)
                                 {
                                     tw = Text.GetStringSpace(this.infoStr[i], 0.6f);
                                     if (tw > 180f) tw = 180f;
                                 }

                                 if (i > -1)
                                 {


                                     if (p.state == 2)
                                     {
                                         // Arrow pulse: ff loops ten times per fallFrame cycle,
                                         // and odd slots run half a loop apart from even ones. a
                                         // stays 0 for the first 80% of each loop, rises to 0.1 at
                                         // 0.9 and falls back to 0. For example, ff 0.85 and ff
                                         // 0.95 both give a = 0.05.
                                         float ff = (this.fallFrame / (MathHelper.Pi * 2f)) + ((float)i * 0.25f);
                                         
                                         ff *= 10f;
                                         ff = ff - (int)ff;
                                         float a = 0f;
                                         if (ff > 0.9f)
                                         {
                                             a = 1f - ff;
                                         }
                                         else if (ff > 0.8f)
                                         {
                                             a = ff - 0.8f;
                                         }

                                         // draw arrows
                                         SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(loc.X, loc.Y + (float)i * 100f - 100f - ((i >= 2) ? 150f : 0f)) + new Vector2((float)Math.Cos((double)((float)i + this.fallFrame)) * 10f, (float)Math.Sin((double)((float)i + this.fallFrame)) * 50f + v + a * 50f + 50f), new Rectangle?(new Rectangle(768, 128, 128, 128)), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(64f, 64f), scl + a, SpriteEffects.None, 1f);
                                         // This arrow sits v + a × 50 above the bobbing point,
                                         // while the first sits v + a × 50 + 50 below it. Both
                                         // scale from 0.5 to 0.6 as a peaks.
                                         SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(loc.X, loc.Y + (float)i * 100f - 100f - ((i >= 2) ? 150f : 0f)) + new Vector2((float)Math.Cos((double)((float)i + this.fallFrame)) * 10f, (float)Math.Sin((double)((float)i + this.fallFrame)) * 50f - v - a * 50f), new Rectangle?(new Rectangle(896, 128, 128, 128)), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(64f, 64f), scl + a, SpriteEffects.None, 1f);
                                        
                                            // The side arrows are turned a quarter turn and drawn
                                            // at 70% scale. They flank the info text tw/2 + 8
                                            // units either side and move outward by a × 50. They
                                            // are drawn only when the player has any band
                                            // unlocked.
                                            if(anyBandUnlocked)
                                            { 
                                                SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(loc.X - tw / 2f - 8f, loc.Y + 90f + (float)i * 100f - ((i >= 2) ? 150f : 0f)) + new Vector2((float)Math.Cos((double)((float)i + this.fallFrame)) * 10f - a * 50f, (float)Math.Sin((double)((float)i + this.fallFrame)) * 50f), new Rectangle?(new Rectangle(768, 128, 128, 128)), new Color(1f, 1f, 1f, 1f), MathHelper.PiOver2, new Vector2(64f, 64f), (scl + a) * 0.7f, SpriteEffects.None, 1f);
                                                SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(loc.X + tw / 2f + 8f, loc.Y + 90f + (float)i * 100f - ((i >= 2) ? 150f : 0f)) + new Vector2((float)Math.Cos((double)((float)i + this.fallFrame)) * 10f + a * 50f, (float)Math.Sin((double)((float)i + this.fallFrame)) * 50f), new Rectangle?(new Rectangle(896, 128, 128, 128)), new Color(1f, 1f, 1f, 1f), MathHelper.PiOver2, new Vector2(64f, 64f), (scl + a) * 0.7f, SpriteEffects.None, 1f);

                                            
                                            }
                                     }
                                     if (this.infoStr[i] != null)
                                     {
                                         
                                         // This bob is shared by all of the slot's overlays and by
                                         // its 3D character: ±10 horizontally and ±50 vertically,
                                         // phase-shifted by the slot index. The base y stagger,
                                         // loc.Y + i × 100 − (i ≥ 2 ? 150 : 0), gives offsets of
                                         // 0, 100, 50 and 150 for slots 0–3.
                                         Vector2 off = new Vector2((float)Math.Cos((double)((float)i + this.fallFrame)) * 10f, (float)Math.Sin((double)((float)i + this.fallFrame)) * 50f);
                                         // The text fades with the screen: out2 is 1 − outAlpha.
                                         float out2 = 1f;
                                         if (this.outAlpha > 0f)
                                         {
                                             out2 -= this.outAlpha;
                                         }
                                         // draw band name and bonus
                                         System.Text.StringBuilder bandName =  nameStr[i];
                                         // During an active session, the owner's gamer tag
                                         // replaces the band name.
                                         if( NetSession.IsActive() && Game1.gamerPlayerMap.charID[i].gamerTag != null)
                                         {
                                            bandName = Game1.gamerPlayerMap.charID[i].gamerTag ;
                                         }
                                         
                                         System.Text.StringBuilder s = new System.Text.StringBuilder() ;

                                         // In state 2 the name gets the [a] prefix. The x position
                                         // is always moved left by a third of the [a] width at
                                         // scale 0.6.
                                         if(p.state == 2)
                                         {
                                             s.Append (A_CONFIRM .ToString());
                                         }
                                         s.Append ( bandName .ToString());
                                         Text.DrawText(s, new Vector2(loc.X - melvelinPort.GetInputStringSpace("[a]", 0.6f)/3f, loc.Y + (float)i * 100f - ((i >= 2) ? 150f : 0f) + 55f) + off, new Color(1f, 1f, 1f, out2), 0.6f, 1);
                                         Text.DrawText(this.infoStr[i], new Vector2(loc.X, loc.Y + (float)i * 100f - ((i >= 2) ? 150f : 0f) + 90f) + off, new Color(1f, 1f, 1f, out2), 0.6f, 1, tw - 20f);
                                     }
                                     // Outside host or client sessions the 3D character is drawn
                                     // here, so a single pass still shows it.
                                     if (!NetSession.IsHost() && !NetSession.IsClient())
                                     {
                                         
                                         DrawQuadChar(i, spotLoc, i, behind);
                                     }

                                     // While cantBringupInvFrame is positive, an icon pops in. Its
                                     // scale ramps from 0 to 1 over the first 0.1, holds, then
                                     // shrinks over 0.5–0.6. The sine term overshoots mid-ramp:
                                     // fData 0.5 gives 0.5 + 0.7 = 1.2, so at a frame value of
                                     // 0.05 the icon is drawn at 1.14.
                                     if (p.cantBringupInvFrame > 0f)
                                     {
                                         float fData = 1f;
                                         if (p.cantBringupInvFrame < 0.1f)
                                         {
                                             fData = p.cantBringupInvFrame * 10f;
                                         }
                                         if (p.cantBringupInvFrame > 0.5f)
                                         {
                                             fData = (0.6f - p.cantBringupInvFrame) * 10f;
                                         }
                                         float fData2 = fData + (float)System.Math.Sin((double)(fData * 3.14f)) * 0.7f;
                                         
                                         SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(loc.X, loc.Y + (float)i * 100f - ((i >= 2) ? 150f : 0f) - 100f) + new Vector2((float)Math.Cos((double)((float)i + this.fallFrame)) * 10f, (float)Math.Sin((double)((float)i + this.fallFrame)) * 50f), new Rectangle?(new Rectangle(1024, 0, 128, 128)), Color.White, 0f, new Vector2(64f, 64f), fData2 * 0.95f, SpriteEffects.None, 1f);
                        				    
                                     }
                                 }
                                 break;

                             // In net mode, state 0 shows the press prompt with the owner's gamer
                             // tag above it. Outside net mode, drawing this slot marks the slot's
                             // charID entry inactive.
                             case 0:


                                 
                                 
                                 if (NetSession.IsNetMode())
                                 {

                                    Text.DrawText(PRESSA, loc + new Vector2(0f, 16f), new Color(1f, 1f, 1f, alpha), 0.6f, 1, 200f);
                                     
                                    //owner name
                                     if(Game1.gamerPlayerMap.charID[i].gamerTag != null)
                                        Text.DrawText(Game1.gamerPlayerMap.charID[i].gamerTag , loc + new Vector2(0f, -30f), new Color(1f, 1f, 1f, alpha), 0.6f, 1, 200f);
                                     
                                 }
                                 else
                                 {
                                     Game1.gamerPlayerMap.charID[Game1.gamerPlayerMap.GetCharPlayerID(i)].active = false;
                                 }
                                 break;

                         }
                     }
                 }
                 else
                 {
                     // draw text for empty spot
                    Text.DrawText(PRESSA, loc + new Vector2(0f, -22.5f), new Color(1f, 1f, 1f, alpha), 0.6f, 1, 200f);
                     // Slots with no player show the two-line prompt, 22.5 units above and below
                     // the slot centre.
                     Text.DrawText(JOININ, loc + new Vector2(0f, 22.5f), new Color(1f, 1f, 1f, alpha), 0.6f, 1, 200f);
                 }
             }

         }

         /// <summary>
         /// Places character cIdx in 3D and draws it at full alpha. With i = 1 and spotLoc (512,
         /// 360): x is 1012, y is 360 + 100 − 100 + 700 = 1060, and z is zOff. The same bob as the
         /// overlays is added, plus a fresh random jitter of up to 1 on each axis every draw.
         /// </summary>
         private void DrawQuadChar(int cIdx, Vector2 loc, int i, float zOff)
         {
             Game1.character[cIdx].loc = new Vector3(loc.X + 500f, loc.Y + i * 100f - ((i >= 2) ? 150f : 0f) - 100f + 700f, zOff) + new Vector3((float)Math.Cos((double)((float)i + this.fallFrame)) * 10f, (float)Math.Sin((double)((float)i + this.fallFrame)) * 50f, 0f) + Rand.GetRandomVec3(-1f, 1f, -1f, 1f, -1f, 1f);
             Game1.character[cIdx].Draw(1f);
         }

         /// <summary>
         /// Draws a slot's name at loc and its info 28 units lower, both at scale 0.45. The info is
         /// drawn only when the name exists.
         /// </summary>
         public void DrawText(Vector2 loc, int i)
         {
             if (this.nameStr[i] != null)
             {
                 Text.DrawText(this.nameStr[i], new Vector2(loc.X, loc.Y), new Color(1f, 1f, 1f, 1f), 0.45f, 0);
                 if (this.infoStr[i] != null)
                 {
                     Text.DrawText(this.infoStr[i], new Vector2(loc.X, loc.Y  + 28f), new Color(1f, 1f, 1f, 1f), 0.45f, 0);
                 }
             }
         }
		
		public override void Cancel(int o)
		{
			base.Cancel(o);
			
		}
        /// <summary>
        /// Returns true when a local gamer in the current session has PlayerIndex pIdx, and false
        /// when there is no session. Every gamer-card input checks this first.
        /// </summary>
        public static bool CanViewGamercard(int pIdx)
        {
            if (NetSession.session != null)
                foreach (LocalNetworkGamer l in NetSession.session.LocalGamers)
                {
                    if ((int)l.SignedInGamer.PlayerIndex == pIdx)
                    {
                        return true;
                    }
                }
            return false;
        }
        /// <summary>
        /// Handles LT, RT and Y for the gamer-card selector. A result of −1 from a getter means
        /// that input is not acted on; any other value is used as the pressing player index.
        /// </summary>
        internal void UpdateViewGamercardUI()
        {
            int xtButton = Game1.menu.keys.GetLeftTrigger(-1);
            int ytButton = Game1.menu.keys.GetRightTrigger(-1);
            int gamercard = Game1.menu.keys.GetY(-1);

            // If the selected slot has no tag, steps forward up to four times to the next slot
            // that has one. If no slot has a tag, the four steps bring the selection back to where
            // it started.
            if (Game1.gamerPlayerMap.charID[selGamerCard].gamerTag == null)
            {
                for (int i = 0; i < 4; i++)
                {

                    selGamerCard = (selGamerCard + 1) % 4;
                    if (Game1.gamerPlayerMap.charID[selGamerCard].gamerTag != null) break;
                }
            }
            // LT steps backward: adding 3 modulo 4 subtracts 1, so slot 0 goes to 3. Slots without
            // a tag are skipped.
            if (xtButton > -1 && CanViewGamercard(xtButton))
            { 

                CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "swing");
                for (int i = 0; i < 4; i++)
                {

                    selGamerCard = (selGamerCard + 3) % 4;
                    if (Game1.gamerPlayerMap.charID[selGamerCard].gamerTag != null) break;
                }
            }
            // RT steps forward, skipping slots without a tag in the same way.
            if (ytButton > -1 && CanViewGamercard(ytButton))
            {
                CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "throw"); 
                for (int i = 0; i < 4; i++)
                {

                    selGamerCard = (selGamerCard + 1) % 4;
                    if (Game1.gamerPlayerMap.charID[selGamerCard].gamerTag != null) break;
                }
            }
            // Y opens the card of the non-guest gamer whose Gamertag matches the selected slot,
            // unless the guide is already visible. Exceptions from the guide are swallowed.
            if (gamercard > -1 && CanViewGamercard(gamercard))
            {
                foreach (NetworkGamer n in CharlieWin.netplay.NetSession.session.AllGamers)
                {
                    string s = Game1.gamerPlayerMap.charID[selGamerCard].gamerTag.ToString();
                    if (n.Gamertag != s || n.IsGuest)
                        continue;
                    try
                    {
                        if (!Guide.IsVisible)
                            Guide.ShowGamerCard((PlayerIndex)gamercard, n);
                    }
                    catch 
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Fills nameStr and infoStr for slot cIdx from the character's band (0–3) and defIdx
        /// (0–4). The info string is the level text, the player's squiddlus level and a bonus name.
        /// Any other combination leaves the slot's strings unchanged, and a negative index returns
        /// at once.
        /// </summary>
        internal void UpdateCharSelect(int cIdx)
        {
            if (cIdx < 0) return;
            

            CharlieWin.character.Character c = Game1.character[cIdx];
            Player player =  Game1.gamerPlayerMap.GetPlayer(c);

            // The ini file is read again on every call, so changes to it appear on the next call.
            FileIniDataParser ffp = new FileIniDataParser();
            IniData ix = ffp.ReadFile("Revamp_Configuration.ini");
            // defIdx picks the character's key in the BandNames section and its BonusBandNames_
            // section; band picks which bonus key in that section is used.
            switch (c.band)
            {
                case 0:

                    switch (c.defIdx)
                    {
                        case 0:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Charlie"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Charlie"]["Berserker"]);

                            break;
                        case 1:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Lester"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Lester"]["Mage"]);


                            break;
                        case 2:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Tommy"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Tommy"]["Shaman"]);

                            break;
                        case 3:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Rex"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Rex"]["Tank"]);

                            break;
                        case 4:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Kelly"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Kelly"]["Mesmer"]);

                            break;

                    }
                    break;
                case 1:

                    switch (c.defIdx)
                    {
                        case 0:


                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Charlie"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Charlie"]["Frostwraith"]);

                            break;
                        case 1:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Lester"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Lester"]["Lich"]);

                            break;
                        case 2:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Tommy"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Tommy"]["Icemonk"]);

                            break;
                        case 3:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Rex"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Rex"]["HalfYeti"]);

                            break;

                        case 4:
                            // For this combination the name comes from CharlieText instead of the
                            // ini file.
                            nameStr[cIdx] = new System.Text.StringBuilder(CharlieText.selectkelly);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Kelly"]["Enchantress"]);

                            break;

                    }
                    break;
                case 2:

                    switch (c.defIdx)
                    {
                        case 0:

                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Charlie"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Charlie"]["BloodMage"]);

                            break;
                        case 1:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Lester"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Lester"]["Warlock"]);

                            break;
                        case 2:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Tommy"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Tommy"]["Paladin"]);
                            break;
                        case 3:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Rex"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Rex"]["Necromancer"]);

                            break;
                        case 4:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Kelly"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Kelly"]["Siren"]);

                            break;

                    }
                    break;
                case 3:

                    switch (c.defIdx)
                    {
                        case 0:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Charlie"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Charlie"]["Bat"]);

                            break;
                        case 1:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Lester"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Lester"]["Scarecrow"]);

                            break;
                        case 2:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Tommy"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Tommy"]["Skeleton"]);

                            break;
                        case 3:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Rex"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Rex"]["Corpse"]);

                            break;
                        case 4:
                            nameStr[cIdx] = new System.Text.StringBuilder(ix["BandNames"]["Kelly"]);
                            infoStr[cIdx] = new System.Text.StringBuilder(CharlieText.lvl + " " + player.squiddlus.level.ToString() + " " + ix["BonusBandNames_Kelly"]["WhiteWolf"]);

                            break;

                    }
                    break;
            }
        }

		#endregion
		
	}
}
