/*
 * Runs a scripted band-performance scene. Init loads a map, places the performers with looping
 * animations and starts in the fade-in phase. The mode field then moves from fade-in (3) to the
 * track phase (2) through GoNormal, and then to the aftermath phase (4) through SetAux, which ends
 * by loading another map; frame counts time since the last switch. Update advances frame and fires
 * one-shot cues by checking whether a threshold was crossed (pFrame < t && frame >= t), so a cue
 * still fires once when a large step skips past t. UpdateScroll aims the main camera, AuxPrepare
 * renders a second camera into a render target that AuxDraw pastes into the scene, and DrawMarkers
 * draws fades, captions, colour grading and the track display.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

using MapEdit;

using CharlieWin.sfx;

using CharlieWin.draw;
using CharlieWin.map;
using CharlieWin.text;
using CharlieWin.character;
using CharlieWin.map.specialModes.guitar;

namespace CharlieWin.map.specialModes.mode {
public class TrackGuest : SpecialMode {
	/// <summary>
	/// Slots in Game1.character; Update parks slots 0–3 off screen each frame, so the scene's
	/// actors use slot 4 and up.
	/// </summary>
	const int CHAR_CHARLIE = 4;
	const int CHAR_LESTER = 5;
	const int CHAR_TOMMY = 6;
	const int CHAR_REX = 7;
	const int CHAR_KELLY = 8;
	const int CHAR_PAUL = 9;
	const int CHAR_DAVE = 10;
	const int CHAR_TV = 11;
	const int CHAR_SIGN = 12;
	
	/// <summary>
	/// Caption lines; DrawMarkers only draws entries 0, 1 and 5.
	/// </summary>
	StringBuilder[] text;
	
	public override void Init() {
		text = new StringBuilder[] {
			new StringBuilder(CharlieText.guestline1),
			new StringBuilder(CharlieText.guestline2),
			new StringBuilder(CharlieText.guestline3),
			new StringBuilder(CharlieText.guestline4),
			new StringBuilder(CharlieText.guestline5),
			new StringBuilder(CharlieText.guestline6),
		};
		
		// The map is cleared and reloaded before the characters are placed, so their Init calls
		// land on the guest map, and base.Init runs last.
		mode = MODE_FADEIN;
		frame = 0;
		
		// Reset so the first beat comparison in UpdateScroll starts from beat zero.
		pBeat = 0;
		
		Game1.Clear();
		Game1.map.Read("map/data/guest.zax");
		Game1.player.LeftMapInit();
		Game1.map.transMgr.Clear();
		
		Music.SetMusic(-1);
		Game1.character[CHAR_CHARLIE].Init(new Vector3(2432,708,0), 
				-1, "aptcharlie", Character.Team.GoodGuys);
		Game1.character[CHAR_CHARLIE].face = 1;
		Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("svox1", true);
		Game1.character[CHAR_KELLY].Init(new Vector3(2282,658,0), -1, "aptkelly", 
				Character.Team.GoodGuys);
		Game1.character[CHAR_KELLY].face = 1;
		Game1.character[CHAR_KELLY].cAnim.SetAnimation("tambo", true);
		
		Game1.character[CHAR_LESTER].Init(new Vector3(2346,546,0), -1, "aptlester", 
				Character.Team.GoodGuys);
		Game1.character[CHAR_LESTER].face = 1;
		Game1.character[CHAR_LESTER].cAnim.SetAnimation("estrum", true);
		
		Game1.character[CHAR_TOMMY].Init(new Vector3(2052,748,0), -1, "apttommy", 
				Character.Team.GoodGuys);
		Game1.character[CHAR_TOMMY].face = 1;
		Game1.character[CHAR_TOMMY].cAnim.SetAnimation("bass", true);
		
		Game1.character[CHAR_REX].Init(new Vector3(1883,559,0), -1, "aptrex", 
				Character.Team.GoodGuys);	
		Game1.character[CHAR_REX].face = 1;
		Game1.character[CHAR_REX].cAnim.SetAnimation("crash", true);
		
		Game1.character[CHAR_PAUL].Init(new Vector3(364,655,0), -1, "aptpaul", 
				Character.Team.GoodGuys);
		Game1.character[CHAR_PAUL].face = 1;
		Game1.character[CHAR_PAUL].cAnim.SetAnimation("gitidle", true);
		
		Game1.character[CHAR_DAVE].Init(new Vector3(4142,734,0), -1, "dave", 
				Character.Team.GoodGuys);
		Game1.character[CHAR_DAVE].face = 1;
		Game1.character[CHAR_DAVE].cAnim.SetAnimation("talk", true);
		
		// The TV slot reuses the "dave" model with the "tvmove" animation; before frame 7.25 the
		// fade-in camera in AuxPrepare points 100 units above it.
		Game1.character[CHAR_TV].Init(new Vector3(6000,500,0), -1, "dave", 
				Character.Team.GoodGuys);
		Game1.character[CHAR_TV].face = 0;
		Game1.character[CHAR_TV].cAnim.SetAnimation("tvmove", true);
		
		Game1.character[CHAR_SIGN].Init(new Vector3(773,672,0), -1, "aptpaul", 
				Character.Team.GoodGuys);
		Game1.character[CHAR_SIGN].face = 0;
		Game1.character[CHAR_SIGN].cAnim.SetAnimation("sign", true);
		
		// Zeroing these, together with GetBlockAI returning true and Update clearing Dave's keys
		// each frame, keeps both characters standing still.
		Game1.character[CHAR_TV].charAI.aiDef = 0;
		Game1.character[CHAR_DAVE].charAI.aiDef = 0;
		Game1.character[CHAR_TV].charAI.job = 0;
		Game1.character[CHAR_DAVE].charAI.job = 0;
		
		base.Init();
	}
	
	public override bool CanShowInv(int ID) {
		return false; //special mannnn
	}
	
	#region Network sendReceive
	
	internal override bool HostNetSend(PacketWriter writer) {			
		bool ret = base.HostNetSend(writer);
	
		return ret;
	}
		
	/// <summary>
	/// pMode is taken before the base reads the host's state, so each reaction below runs only on
	/// the frame where the mode actually changes.
	/// </summary>
	internal override void ClientNetReceive(PacketReader reader) {
		int pMode = mode;
	
		base.ClientNetReceive(reader);
		
		// GoNormal sets mode again and resets frame to 0, so the client starts the track and its
		// camera timing from zero, as the host did.
		if (mode == MODE_TRACK2 && pMode != MODE_TRACK2) 
			GoNormal();
		if (mode == MODE_AUX && pMode != MODE_AUX) 
			Game1.map.specialModeMgr.trackMgr.End();
	}
	
	/// <summary>
	/// Starts the shared track manager with argument 2 and resets frame, which drives the camera
	/// eases in UpdateScroll and AuxPrepare and the delayed track display in DrawMarkers.
	/// </summary>
	void GoNormal() {
		Game1.map.specialModeMgr.trackMgr.Init(2);	
		mode = MODE_TRACK2;
		frame = 0;
	}
	
	#endregion
	
	internal override bool GetHideHUD() { return true; }
	
	public override void Pause() {
		// Forwarded only while the track manager is active, so pausing during the fade-in or
		// aftermath does not touch it.
		if (Game1.map.specialModeMgr.trackMgr.active)
			Game1.map.specialModeMgr.trackMgr.Pause();
		base.Pause();
	}
	public override void Unpause() {
		if (Game1.map.specialModeMgr.trackMgr.active)
			Game1.map.specialModeMgr.trackMgr.Resume();
		base.Unpause();
	}
	
	/// <summary>
	/// Linear fade over the last five units of the aftermath: frame 27.5 gives (30 - 27.5) / 5 =
	/// 0.5, and frame 30 gives 0.
	/// </summary>
	public override float GetMusicVol() { 
		if (mode == MODE_AUX && frame > 25)
			return (30 - frame)/5f;
	
		return 1.0f;
	}
	
	public override void EarlyEnd() {
		if (Game1.map.specialModeMgr.trackMgr.active)
			Game1.map.specialModeMgr.trackMgr.guitarMgr.Stop();
		// Calls the base EarlyEnd once the guitar is stopped.
		base.EarlyEnd();
	}
	
	/// <summary>
	/// Phases run FADEIN, then TRACK2, then AUX; DrawMarkers also has branches for MODE_TRACK and
	/// MODE_FADEOUT.
	/// </summary>
	const int MODE_FADEIN = 3;
	const int MODE_TRACK = 0;
	const int MODE_TRACK2 = 2;
	const int MODE_FADEOUT = 1;
	const int MODE_AUX = 4;
	
	public override bool GetAuxDraw() { return true; }
	/// <summary>
	/// Switches the sprite batch to opaque while it pastes the second-camera image, then goes back
	/// to alpha blending for the draws that follow.
	/// </summary>
	public override void AuxDraw(RenderTarget2D rTarg, GraphicsDevice gd) {
		SpriteTools.End();
		SpriteTools.BeginOpaque();
		
		int shift = 0;
		
		// Beats from 112 on are grouped in blocks of 16, cycling every 10 blocks; blocks 0, 2, 4
		// and 6 are mirrored. For example, beat 150 gives (150 - 112) / 16 = 2, so it flips, while
		// beat 200 gives 5 and does not. AuxPrepare picks close-ups on these same blocks.
		if (Game1.map.specialModeMgr.trackMgr.curBeat >= 112) {
			int dif = Game1.map.specialModeMgr.trackMgr.curBeat - 112;
			dif /= 16;
			
			switch (dif%10) {
				case 0: case 2: case 4: case 6:
					shift = 1;
					break;
			}
		}
		
		// No mirroring while the track is inactive, during the fade-in, or in the first 10 units
		// of the aftermath.
		if (!Game1.map.specialModeMgr.trackMgr.active || mode == MODE_FADEIN)
			shift = 0;
		
		if (mode == MODE_AUX && frame < 10)
			shift = 0;
		
		// The destination is anchored at the screen position of world point (564, 222) and sized
		// 1080x720 scaled by depth 0 times 0.22; the source skips 100 pixels on the left and is
		// 200 pixels narrower than the screen.
		Vector2 nvec = ScrollManager.GetScreenLoc(new Vector2(564, 222), 0);
		Vector2 vec = new Vector2(1080, 720) * ScrollManager.cannedDepth[0] * 0.22f;
		SpriteTools.sprite.Draw(rTarg, 
			new Rectangle((int)nvec.X, (int)nvec.Y, 
						(int)vec.X, (int)vec.Y),
			new Rectangle(200/2, 0/2, 
						(int)ScrollManager.screenSize.X - 200, (int)ScrollManager.screenSize.Y),
			new Color(1f,1f,1f,1f), 
			0, new Vector2((rTarg.Width - 200) / 2 , rTarg.Height / 2),
			shift == 1 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
		SpriteTools.End();
		SpriteTools.BeginAlpha();
	}
	
	/// <summary>
	/// Saves the main camera, points it at this scene's second view, renders the game into rTarg,
	/// then restores the camera and its derived values so the main view is unchanged.
	/// </summary>
	public override void AuxPrepare(RenderTarget2D rTarg, GraphicsDevice gd) {
		Vector2 pVec = ScrollManager.scroll;
		float pZoom = ScrollManager.zoom;
		
		// frame is used as an angle. The wide-shot zoom swings between -12 and -10 (-10 minus 1 +
		// cos), and the target circles an ellipse of 100 by 50 units at 0.55 of that rate.
		float time = frame;
		
		origVec = new Vector2(4173, 503); origZoom = -9;
		destVec = new Vector2(2245, 542); destZoom = -10;
		
		destZoom -= (1 + (float)Math.Cos(time)) * 1;
		destVec += new Vector2((float)Math.Cos(time*0.55f), (float)Math.Sin(time*0.55f)) * new Vector2(100, 50);
		
		float pTimeLeft = Game1.map.specialModeMgr.trackMgr.GetTimeLeft();
		
		// On the same beat blocks that AuxDraw mirrors, the camera aims 80 units above Charlie
		// (shifted 20 right), Lester, Tommy or Rex. These shots use a smaller wobble: zoom -5 to
		// -6 (-4 to -5 for Rex) on a 40 by 20 ellipse.
		if (Game1.map.specialModeMgr.trackMgr.curBeat >= 112) {
			int dif = Game1.map.specialModeMgr.trackMgr.curBeat - 112;
			dif /= 16;
			
			switch (dif%10) {
				case 0: //charlie
					destVec = new Vector2(Game1.character[4].loc.X+20, Game1.character[4].loc.Y - 80);
					destZoom = -5;
					destZoom -= (1 + (float)Math.Cos(time)) * 0.5f;
					destVec += new Vector2((float)Math.Cos(time*0.55f), (float)Math.Sin(time*0.55f)) * new Vector2(40, 20);
					break;
				case 2: //lesterrr
					destVec = new Vector2(Game1.character[5].loc.X-0, Game1.character[5].loc.Y - 80);
					destZoom = -5;
					destZoom -= (1 + (float)Math.Cos(time)) * 0.5f;
					destVec += new Vector2((float)Math.Cos(time*0.55f), (float)Math.Sin(time*0.55f)) * new Vector2(40, 20);
					break;
				case 4: //tommy
					destVec = new Vector2(Game1.character[6].loc.X-0, Game1.character[6].loc.Y - 80);
					destZoom = -5;
					destZoom -= (1 + (float)Math.Cos(time)) * 0.5f;
					destVec += new Vector2((float)Math.Cos(time*0.55f), (float)Math.Sin(time*0.55f)) * new Vector2(40, 20);
					break;
				case 6: //rex
					destVec = new Vector2(Game1.character[7].loc.X-0, Game1.character[7].loc.Y - 80);
					destZoom = -4;
					destZoom -= (1 + (float)Math.Cos(time)) * 0.5f;
					destVec += new Vector2((float)Math.Cos(time*0.55f), (float)Math.Sin(time*0.55f)) * new Vector2(40, 20);
					break;
			}
		}
		
		ScrollManager.scroll = origVec;
		ScrollManager.zoom = origZoom;
		switch (mode) {
			case MODE_FADEIN:
				ScrollManager.scroll = origVec;
				ScrollManager.zoom = origZoom;
				
				// For the first 7.25 units of the fade-in, the second view looks just above the TV
				// instead of the wide position.
				if (frame < 7.25f) {
					ScrollManager.scroll = new Vector2(Game1.character[CHAR_TV].loc.X, Game1.character[CHAR_TV].loc.Y) + new Vector2(0,-100);
					ScrollManager.zoom = -1.5f;
				}
				
				break;
			case MODE_TRACK2:
				// Holds the wide view for 6 units, then eases to the target over 2. For example,
				// frame 7 gives progress (7 - 6) / 2 = 0.5.
				if (frame < 6) {
					ScrollManager.scroll = origVec;
					ScrollManager.zoom = origZoom;
				}	
				else if (frame < 6+2) {
					ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((frame-6)/2);
					ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((frame-6)/2);
				}
				else {
					ScrollManager.scroll = destVec;
					ScrollManager.zoom = destZoom;
				}
				break;
			default:
				ScrollManager.scroll = destVec;
				ScrollManager.zoom = destZoom;
				break;
		}
		
		// Recomputed after scroll and zoom change so DrawAuxGame uses the new camera; it is called
		// again after the restore below.
		ScrollManager.UpdateCannedValues();
		
		gd.SetRenderTarget(rTarg);
		gd.Clear(new Color(0f,0f,0f,1f));
		
		Game1.DrawAuxGame();
		
		ScrollManager.zoom = pZoom;
		ScrollManager.scroll = pVec;
		ScrollManager.UpdateCannedValues();
	}
	
	/// <summary>
	/// Last beat seen by UpdateScroll, so a quake starts at most once per new beat.
	/// </summary>
	int pBeat;
	
	internal override bool GetBlockAI() {
		return true;
	}
	
	public override void Update() {
		// Moves slots 0–3 to Y 2000 with the "jmid" animation every frame, keeping them out of
		// every shot.
		for (int i = 0; i < 4; i++) {
			if (Game1.character[i].exists) {
				Game1.character[i].loc.Y = 2000;
				Game1.character[i].cAnim.SetAnimation("jmid");
			}
		}
		
		float pFrame = frame;
		
		switch (mode) {
			case MODE_FADEIN:
				frame += Game1.frameTime;
				
				// Fade-in cues: "oldjail" plays at 1 and 2, and at 1 "derpsong" starts with Paul's
				// "gitstart"; "guestshow" plays at 6. Past 9 the track begins, so the 8.25 cue
				// fires shortly before that.
				if (pFrame < 1 && frame >= 1) 
					Sound.PlaySnd(Sound.Category.FX, "oldjail");
				if (pFrame < 2 && frame >= 2) 
					Sound.PlaySnd(Sound.Category.FX, "oldjail");

				if (pFrame < 1 && frame >= 1) {
					Sound.PlaySnd(Sound.Category.FX, "derpsong");
					Game1.character[CHAR_PAUL].cAnim.SetAnimation("gitstart", true);
				}
				
				if (pFrame < 8.25f && frame >= 8.25f) 
					Game1.character[CHAR_DAVE].cAnim.SetAnimation("talk", true);
				if (pFrame < 6 && frame >= 6) {
					Sound.PlaySnd(Sound.Category.FX, "guestshow");
				}
				
				if (frame > 9) 
					GoNormal();
				
				break;
			case MODE_AUX:
				float pFrameA = frame;
				
				frame += Game1.frameTime;
				
				if (pFrameA < 10 && frame >= 10) {
					Game1.character[CHAR_PAUL].cAnim.SetAnimation("sadstand");
				}
				
				if (pFrameA < 15 && frame >= 15) {
					Game1.character[CHAR_SIGN].cAnim.SetAnimation("signfall");
				}
				
				// Plays "bass" each time the whole part of frame changes between 15 and 25, which
				// is up to ten hits at unit steps.
				if (frame >= 15 && frame < 25 && (int)pFrameA != (int)frame) 
					Sound.PlaySnd(Sound.Category.FX, "bass");
				
				// Doubling frame fires this twice per unit between 17 and 20. A dir of 1 spawns a
				// runner at the right screen edge, and any other value spawns one at the left
				// edge, at a random height of 600–700.
				if (frame >= 17 && frame < 20 && 
					(int)(pFrameA*2) != (int)(frame*2)) {
					int dir = Rand.GetRandomInt(1,3);
					float x = ScrollManager.GetRealLoc(dir == 1 ? ScrollManager.screenSize : Vector2.Zero, 0).X;
					if (Rand.CoinToss(0.5f))
						Sound.PlaySnd(Sound.Category.Vox, "dudescream");
					else 
						Sound.PlaySnd(Sound.Category.Vox, "dudehelp");
					
					Game1.foreCharMgr.AddChar(new Vector3(x, Rand.GetRandomFloat(600,700), 0), "run", dir, dir-1, Rand.GetRandomFloat(-1,-6), 
						Rand.CoinToss(0.5f) ? "runningman" : "runningbro", 500);
				}
				
				// Past 30 the mode ends and the castle shop map loads, with transition 4 restarted
				// at frame 0.
				if (frame > 30) {
					Kill();
					Game1.Clear();
					Game1.map.Read("map/data/castleshops.zax");
					Game1.player.LeftMapInit();
					Game1.map.transMgr.trans = 4;
					Game1.map.transMgr.transFrame = 0;
				}
				
				break;
			default:
				frame += Game1.frameTime;
				
				if (pFrame < 1 && frame >= 1) 
					Game1.character[CHAR_PAUL].cAnim.SetAnimation("git", true);
				
				// The track manager is updated first so the beat signals read below belong to this
				// frame.
				Game1.map.specialModeMgr.trackMgr.Update();
				
				TrackMgr tM = Game1.map.specialModeMgr.trackMgr;
				
				UpdatePoses(tM);
				
				// A value above -1 marks a hit for that part this frame. Assuming CoinToss(p)
				// succeeds with chance p, Charlie's three vocal poses each come up about a third
				// of the time: 0.33, 0.67 × 0.5 and 0.67 × 0.5.
				if (tM.charBeatSignal[2] > -1) {
					if (Rand.CoinToss(0.33f))
						Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("svox1", true);
					else if (Rand.CoinToss(0.5f))
						Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("svox2", true);
					else
						Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("svox3", true);
				}
				if (tM.charBeatSignal[3] > -1) {
					Game1.character[CHAR_LESTER].cAnim.SetAnimation("estrum", true);
				}
				if (tM.charBeatSignal[4] > -1) {
					Game1.character[CHAR_TOMMY].cAnim.SetAnimation("bass", true);
				}
				if (tM.charBeatSignal[5] > -1) {
					Game1.character[CHAR_KELLY].cAnim.SetAnimation("tambohit", true);
				}
				// Rex's signal value picks the drum: 0 is crash, 2 is snare, and anything else is
				// tom.
				if (tM.charBeatSignal[1] > -1) {
					switch (tM.charBeatSignal[1]) {
						case 0:
							Game1.character[CHAR_REX].cAnim.SetAnimation("crash", true);
							break;
						case 2:
							Game1.character[CHAR_REX].cAnim.SetAnimation("snare", true);
							break;
						default:
							Game1.character[CHAR_REX].cAnim.SetAnimation("tom", true);
							break;
					}
				}
				
				// The track is ended before SetAux switches to the aftermath, so the track manager
				// is inactive from then on.
				if (tM.GetTimeLeft() <= 0) {
					tM.End();
					
					SetAux();
				}
				break;
		}
		
		// Runs in every mode, after the mode's own logic and before base.Update.
		Game1.character[CHAR_DAVE].charKeys.Clear();
		Game1.character[CHAR_DAVE].face = 1;
		base.Update();
	}
	
	void UpdatePoses(TrackMgr trackMgr) {
		Game1.character[CHAR_PAUL].face = 1;
		Game1.character[CHAR_DAVE].face = 1;
		Game1.character[CHAR_TV].face = 0;
	}
	
	/// <summary>
	/// Sets the player flag "trackguest", restarts frame for the aftermath timings, swaps Paul's
	/// animation and the music, and records the current camera in origVec and origZoom.
	/// </summary>
	void SetAux() {
		Game1.player.SetFlags("trackguest");
		
		mode = MODE_AUX;
		frame = 0;
		Game1.character[CHAR_PAUL].cAnim.SetAnimation("clouds");
		
		Music.SetMusic(16);
		
		origVec = ScrollManager.scroll;
		origZoom = ScrollManager.zoom;
	}
	
	/// <summary>
	/// Returns 0 for every ID, so no character is given movement during the scene.
	/// </summary>
	public override int GetCharMove(int ID) {
		return 0;
	}
	
	/// <summary>
	/// The wide shot is (574, 441) at zoom -7 and the close shot is (566, 228) at zoom -1.5. After
	/// beat 112, each new even beat starts a quake of strength 0.1–0.3.
	/// </summary>
	internal override void UpdateScroll() {
		origVec = new Vector2(574, 441); origZoom = -7;
		destVec = new Vector2(566, 228); destZoom = -1.5f;
		
		if (Game1.map.specialModeMgr.trackMgr.curBeat > pBeat && 
			Game1.map.specialModeMgr.trackMgr.curBeat > 112 &&
			Game1.map.specialModeMgr.trackMgr.curBeat%2 == 0) {
			QuakeManager.SetQuake(Rand.GetRandomFloat(0.1f,0.3f));
		}
		pBeat = Game1.map.specialModeMgr.trackMgr.curBeat;
		
		switch (mode) {
			case MODE_TRACK2:
				// Holds wide for 2 units, then eases in over 5. For example, frame 4.5 gives time
				// 2.5 and progress 0.5; a random offset scaled by the quake is then added.
				float time = frame - 2;
				if (time < 0) {
					ScrollManager.scroll = origVec;
					ScrollManager.zoom = origZoom;
				}	
				else if (time < 0+5) {
					ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(time/5);
					ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(time/5);
				}
				else {
					ScrollManager.scroll = destVec;
					ScrollManager.zoom = destZoom;
				}
				
				ScrollManager.scroll += QuakeManager.quake*Rand.GetRandomVec2(-5,5,-5,5);
				
				break;
			case MODE_AUX:
				if (frame < 5) {
					// Progress runs from 1 at frame 0 to 0 at frame 5, so the camera plays the
					// track-phase zoom-in backwards.
					ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((5-frame)/5);
					ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((5-frame)/5);
				}
				else {
					ScrollManager.scroll = origVec;
					ScrollManager.zoom = origZoom;
					
					// Quakes below 0.05 are cut to zero so only strong shakes move the camera.
					if (QuakeManager.quake < 0.05f)
						QuakeManager.quake = 0;
					
					ScrollManager.scroll += QuakeManager.GetQuakeVec();
					
					if (frame > 15) {
						// Intensity ramps from 0 to 1 over the unit after frame 15 and drives the
						// zoom jitter (up to ±0.1) and the burst effect.
						float inten = frame - 15;
						if (inten > 1)
							inten = 1;
					
						ScrollManager.zoom += Rand.GetRandomFloat(-1.0f,1.0f)*inten*0.1f;
						FXDraw.SetBurst(new Vector2(0.5f,0.5f), 0.1f*inten);
					}
				}
				break;
			default:
				ScrollManager.scroll = origVec;
				ScrollManager.zoom = origZoom;
				break;
		}
		
		base.UpdateScroll();
	}
	
	/// <summary>
	/// Sets the glow layer's alpha to 0.1 each time the foreground is drawn.
	/// </summary>
	internal override void DrawFore() {
		Game1.Map().weatherMgr.glowsMgr.alpha = 0.1f;
	}
	
	public override void DrawMarkers() {
		if (mode == MODE_FADEIN) {
			// A white flash fades out over the first unit. Each caption fades in over 0.1 after it
			// starts and out over the 0.1 before 8; for example, frame 1.05 gives alpha (1.05 - 1)
			// × 10 = 0.5.
			if (frame < 1) 
				SpriteTools.sprite.Draw(Game1.nullTex, 
					new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), 
					new Color(1, 1, 1, 1-frame));
					
			if (frame > 1 && frame < 8) {
				Color c = new Color(1f,1f,1f,1f);
				if (frame < 1.1f) 
					c = new Color(1,1,1,(frame-1)*10);
				if (frame > 7.9f)
					c = new Color(1,1,1,(8-frame)*10);
				
				Text.DrawText(text[0], 
					ScrollManager.screenSize/2 + new Vector2(0,200), c, 
					1, 1);
			}
			if (frame > 2 && frame < 8) {
				Color c = new Color(1f,1f,1f,1f);
				if (frame < 2.1f) 
					c = new Color(1,1,1,(frame-2)*10);
				if (frame > 7.9f)
					c = new Color(1,1,1,(8-frame)*10);
				
				// The second caption sits 40 pixels below the first, which is 200 pixels below the
				// screen centre.
				Text.DrawText(text[1], 
					ScrollManager.screenSize/2 + new Vector2(0,200+40), c, 
					1, 1);
			}
		}
		else if (mode == MODE_TRACK) {
			SpriteTools.sprite.Draw(Game1.nullTex, 
				new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), 
				new Color(1, 1, 1, frame*4));
		}
		else if (mode == MODE_FADEOUT) {
			SpriteTools.sprite.Draw(Game1.nullTex, 
				new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), 
				new Color(1, 1, 1, (0.5f-frame)*4));
		}
		else if (mode == MODE_AUX) {
			if (frame < 1) 
				SpriteTools.sprite.Draw(Game1.nullTex, 
					new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), 
					new Color(1, 1, 1, 1-frame));
			
			// A black overlay grows after frame 20: frame 25 gives 0.5 and frame 30 gives full
			// black.
			if (frame > 20) 
				SpriteTools.sprite.Draw(Game1.nullTex, 
					new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), 
					new Color(0, 0, 0, (frame-20)/10));
		}
		
		TrackMgr tM = Game1.map.specialModeMgr.trackMgr;
		if (mode == MODE_TRACK2) {
			float timeLeft = tM.GetTimeLeft();
			// The screen whitens over the track's final unit of time left.
			if (timeLeft < 1) {
				SpriteTools.sprite.Draw(Game1.nullTex, 
					new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), 
					new Color(1, 1, 1, 1-timeLeft));
			}
			// From pose 14 on, the picture dims to 0.7 brightness on every beat not divisible by
			// 4.
			if (tM.curPose >= 14 && tM.curBeat%4 != 0) 
				Game1.Map().brite = 0.7f;
		}
		
		if (mode == MODE_AUX) {
			Game1.Map().brite = 0.55f;
			
			// Grading intensity grows 0.2 per unit from frame 15 and caps at 1 by frame 20.
			// Saturation drops from 0.34 by up to about 1, gamma creeps up, and each burn channel
			// falls 0.525 per unit, so frame 25 gives -5.25.
			if (frame > 15) {
				float inten = frame - 15;
				inten *= 0.2f;
				
				if (inten > 1)
					inten = 1;
				
				Game1.Map().brite = 0.55f;
				Game1.Map().brite -= Rand.GetRandomFloat(0.9f,1) * inten * 0.025f;
				Game1.Map().sat = 0.34f - Rand.GetRandomFloat(0.9f,1) * inten;
				Game1.Map().gamma = 0.32f + Rand.GetRandomFloat(0.9f,1) * (frame - 15) * 0.001f;
				
				Game1.Map().burnR = (frame - 15) * -0.525f;
				Game1.Map().burnG = (frame - 15) * -0.525f;
				Game1.Map().burnB = (frame - 15) * -0.525f;
			}
			
			// The closing caption fades in over frames 20–21 and out over 29–30, ending just as
			// Update leaves the scene.
			if (frame > 20) {
				float alpha = 1;
				if (frame < 21)
					alpha = frame - 20;
				if (frame > 30-1)
					alpha = 30-frame;
				
				Text.DrawText(text[5], ScrollManager.screenSize/2, 
					new Color(1, 1, 1, alpha), 
					1, 1);
			}
		}
		else if (mode != MODE_FADEIN && frame > 8) {
			tM.Draw();
		}
		
		base.DrawMarkers();
	}
}}
