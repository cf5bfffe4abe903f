/*
 * Runs the broom-riding sequence: players board brooms, the map scrolls and rises or sinks beneath
 * them, and then they land. Player slots 0–3 are paired with slots 4–7, which hold each player's
 * parked broom until they board. The mode field drives Update. 3 waits for boarding; 2 flies; 0
 * slides players onto their brooms; 1 lands and ends the mode. While broomActive, Update shares
 * broomSpeed and elev with the map layers, lights, other characters and particles. When the
 * PaxDemoMode setting in Revamp_Configuration.ini is true, a timed fade-out overlay is added. The
 * host sends its flight state to clients each tick.
 */
using CharlieWin.draw;
using CharlieWin.sfx;
using CharlieWin.text;
using CharlieWin.character;
using CharlieWin.map;
using CharlieWin.particles;
using System;
using System.Text;
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using IniParser;
using IniParser.Model;

namespace CharlieWin.map.specialModes.mode{
public class Brooms : SpecialMode{

	/// <summary>
	/// Animation names used on the parked brooms and riders.
	/// </summary>
	const string BROOM = "broom";
	const string BROOM_IDLE = "broomidle";
	const string BROOM_ATK = "broomatk";
	const string BROOM_HIT = "broomhit";

	public float broomSpeed;
	public float broomSpeedGoal;
	public bool broomDown;
	public bool broomActive;
	/// <summary>
	/// Phase of the rise or fall, from 0 to π. The per-frame height change follows its sine, so
	/// motion eases in and out.
	/// </summary>
	float elevFrame;
	/// <summary>
	/// Current height offset. One full rise or fall moves it by about 1333. Upward at 0.3 phase/s:
	/// 200·2/0.3 ≈ 1333. Downward, phase speed and step are both doubled, so the distance is the
	/// same.
	/// </summary>
	public float elev;
	public bool reverse;
	private float smokeFrame;

	internal override void DrawBack(){
		Game1.map.mapBack.Draw(Game1.map.background, 1.0f);
	}

	public override bool GetBlockBucketEndBurst(){
		return true;
	}

	/// <summary>
	/// Reads the data a client writes in ClientNetSend.
	/// </summary>
	internal override void HostNetReceive(PacketReader reader){
		base.HostNetReceive(reader);
		this.RecvInPre(reader);
		ClearPlusFours();
	}

	/// <summary>
	/// Write order must match the reads in ClientNetReceive: speed, goal, down, active, elevFrame,
	/// elev, reverse, the pre-data, then scrollFlag.
	/// </summary>
	internal override bool HostNetSend(PacketWriter writer){
		base.HostNetSend(writer);
		writer.Write(broomSpeed);
		writer.Write(broomSpeedGoal);
		writer.Write(broomDown);
		writer.Write(broomActive);
		writer.Write(elevFrame);
		writer.Write(elev);
		writer.Write(this.reverse);
		this.SendInPre(writer);
		writer.Write(Game1.map.mapScript.scrollFlag);
		return false;
	}

	internal override void ClientNetReceive(PacketReader reader){
		base.ClientNetReceive(reader);
		broomSpeed = reader.ReadSingle();
		broomSpeedGoal = reader.ReadSingle();
		broomDown = reader.ReadBoolean();
		broomActive = reader.ReadBoolean();
		elevFrame = reader.ReadSingle();
		elev = reader.ReadSingle();
		bool prevReverse = this.reverse;
		this.reverse = reader.ReadBoolean();
		// Reverse handling is started only on a false-to-true change, not on every packet that
		// repeats true.
		if (this.reverse && ! prevReverse){
			Game1.map.specialModeMgr.SetReverseBrooms();
		}
		this.RecvInPre(reader);
		Game1.map.mapScript.scrollFlag = reader.ReadBoolean();
		ClearPlusFours();
	}

	internal override void ClientNetSend(PacketWriter writer){
		base.ClientNetSend(writer);
		this.SendInPre(writer);
	}

	/// <summary>
	/// Demo fade-out starts once paxDemoOutFrame passes 2, giving frameUse above 1. The black
	/// overlay reaches full alpha at frameUse 5. Text line i starts fading in at frameUse 5+2i and
	/// is opaque 0.2 s later. Lines sit 60 px apart, starting 100 px above screen centre.
	/// </summary>
	internal override void DrawFore(){
		FileIniDataParser parser = new FileIniDataParser();
		IniData data = parser.ReadFile(@"Revamp_Configuration.ini");
		if (Boolean.Parse((data["Gameplay"]["PaxDemoMode"]))){
			float frameUse = this.paxDemoOutFrame - 1.0f;
			if (frameUse > 1.0f){
				SpriteTools.BeginAlpha();
				SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y),	new Color(0, 0, 0, (frameUse - 1.0f) * 0.25f));
				for (int i = 0; i < this.stuff.Length; i++){
					float frameThing = frameUse - 5.0f - (i * 2.0f);
					if (frameThing > 0.0f){
						Text.DrawText(this.stuff[i], ScrollManager.screenSize / 2.0f + new Vector2(0, -100) + new Vector2(0, i * 60), new Color(1.0f, 1.0f, 1.0f, frameThing * 5), 1.0f, 1);
					}
				}
				SpriteTools.End();
			}
		}
		base.DrawFore();
	}

	/// <summary>
	/// Starts in mode 3 and parks a broom for every existing player. For players 0–3 the brooms go
	/// to (800,690), (900,990), (1400,790) and (1500,1090).
	/// </summary>
	public override void Init(){
		this.broomActive = false;
		this.reverse = false;
		this.broomDown = false;
		this.frame = 3.0f;
		this.mode = 3;
		this.elevFrame = 0.0f;
		this.elev = 0.0f;
		this.scrollLimLocX = 5000.0f;
		this.paxDemoOutFrame = 0.0f;
		this.stuff = new StringBuilder[] {
			new StringBuilder("Thanks for playing!"), 
			new StringBuilder("We're getting there..."), 
			new StringBuilder("www.game-homepage.example")
		};
		for (int i = 0; i < 4; i++){
			if (Game1.character[i].exists){
				Game1.character[i + 4].Init(new Vector3(500 + (i / 2 * 600) + ((i % 2) * 100),
					700 + ((i % 2) * 300) + ((i / 2) * 100),
					0) + new Vector3(300, -10, 0), -1, Game1.character[i].monsterDef, Character.Team.GoodGuys);
				Game1.character[i + 4].cAnim.SetAnimation(BROOM, true);
				Game1.character[i + 4].face = 1;
			}
		}
		base.Init();
	}

	/// <summary>
	/// Moves the action prompt onto the player's parked broom while they stand within ±100 X and
	/// ±50 Y of it and haven't boarded.
	/// </summary>
	internal override Vector2 GetXActionVec(Character c){
		if (Game1.map.transMgr.trans != 0){
			return base.GetXActionVec(c);
		}
		if (Game1.character[c.ID + 4].exists && this.inReady[c.ID] <= 0.0f){
			Vector3 diff = c.loc - Game1.character[c.ID + 4].loc;
			if (diff.X > -100 && diff.X < 100 && diff.Y < 50 && diff.Y > -50){
				return ScrollManager.GetScreenLoc(Game1.character[c.ID + 4].loc, 0);
			}
		}
		return base.GetXActionVec(c);
	}

	internal override bool GetHideCharMarkers(){
		return this.paxDemoOutFrame > 1.0f;
	}

	public override void DrawMarkers(){
		if (Game1.map.transMgr.trans != 0 || CharlieWin.debug.DebugMgr.vidRecordMode || CharlieWin.debug.DebugCam.hideHud){
			return;
		}
		// Screen tint peaks at mid-climb. For elev 200–1000, x = elev−200 ramps 0→1 up to x=400,
		// then back to 0 at x=800. For example, elev 400 gives 0.5·0.1 = 0.05 alpha.
		if (this.broomActive && this.elev < 1000 && this.elev > 200){
			float ctAlpha = this.elev - 200;
			if (ctAlpha < 400){
				ctAlpha = ctAlpha / 400;
			}
			else{
				ctAlpha = (800 - ctAlpha) / 400;
			}
			ctAlpha *= 0.1f;
			SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1.0f, 1.0f, 1.0f, ctAlpha));
		}
		for (int i = 0; i < 4; i++){
			if (Game1.character[i + 4].exists && Game1.character[i].exists && this.inReady[i] <= 0.0f){
				DrawCharMarker(i + 4, i);
			}
		}
		base.DrawMarkers();
	}

	/// <summary>
	/// Starts the landing: mode 1 counts frame down from 3 at 2 per second, so brooms are dropped
	/// after 1.5 s.
	/// </summary>
	public override void Outit(){
		this.frame = 3.0f;
		this.mode = 1;
		this.broomActive = true;
		this.broomSpeed = 0.0f;
		this.broomSpeedGoal = 0.0f;
		base.Outit();
	}

	public override int GetCharMove(int ID){
		if (this.mode == 0 || this.mode == 1){
			return 1;
		}
		return 0;
	}

	internal override float GetCeilingHeight(){
		// The 360 ceiling applies once the ride has climbed past 300, or while it is descending.
		if (this.elev > 300 || this.broomDown){
			return 360;
		}else{
			return 0;
		}
	}

	public override bool IsAnimatedInvUse(){
		if (this.mode == 3){
			return true;
		}
		return false;
	}

	public override bool CanShowInv(int ID){
		if (this.mode == 3 && this.inReady[ID] <= 0.0f){
			return true;
		}
		return false;
	}

	public override bool GetNoGroundBlood(){
		return true;
	}

	public void BroomDown(){
		this.broomDown = true;
		this.elevFrame = 0.0f;
	}

	/// <summary>
	/// Reverses the elevation phase. Grounded non-player characters that can't ride a broom are
	/// thrown into the air with a hit animation.
	/// </summary>
	public void BroomUp(){
		this.broomDown = false;
		this.elevFrame = 0.0f;
		for (int i = 4; i < Game1.character.Length; i++){
			if (Game1.character[i].exists && Game1.character[i].state == 0 && ! Game1.character[i].canBroom){
				Game1.character[i].state = 1;
				Game1.character[i].traj.Z = 10.0f;
				Game1.character[i].cAnim.SetAnimation("jhit", true);
			}
		}
	}

	internal override bool CanJoin(){
		return false;
	}

	internal override bool GetNoDamageNumbers(){
		return true;
	}

	internal override bool GetNoHealthBars(){
		return true;
	}

	internal override bool GetBlackTrans(){
		return true;
	}

	internal override bool GetHideHUD(){
		return this.paxDemoOutFrame > 1.0f;
	}

	internal override bool GetCinemaBars(){
		if (Game1.map.transMgr.trans == 3){
			return true;
		}
		return false;
	}

	internal override bool CanPotato(){
		return false;
	}

	public override void Update(){
		if (this.broomActive){
			// While flying, every smashable is removed each frame.
			for (int i = 0; i < Game1.sMan.smashable.Length; i++){
				if (Game1.sMan.smashable[i].exists){
					Game1.sMan.smashable[i].exists = false;
				}
			}
			// Set when any living character from slot 4 up has defIdx 18. It gates the ninja
			// spawns further down.
			bool ninjaFlag = false;
			for (int i = 4; i < Game1.character.Length; i++){
				if (Game1.character[i].exists &&
					Game1.character[i].hp > 0.0f &&
					Game1.character[i].defIdx == 18){
					ninjaFlag = true;
					break;
				}
			}
			if (this.elevFrame < (float)Math.PI){
				this.elevFrame += Game1.frameTime * 0.3f;
				if (this.broomDown){
					this.elevFrame += Game1.frameTime * 0.3f;
				}
				if (this.elevFrame > (float)Math.PI){
					this.elevFrame = (float)Math.PI;
				}
			}
			// Speed moves toward the goal at 700 per second. From 0 to the usual 1800 goal takes
			// about 2.6 s.
			if (this.broomSpeed < this.broomSpeedGoal){
				this.broomSpeed += Game1.frameTime * 700.0f;
				if (this.broomSpeed > this.broomSpeedGoal){
					this.broomSpeed = this.broomSpeedGoal;
				}
			}
			if (this.broomSpeed > this.broomSpeedGoal){
				this.broomSpeed -= Game1.frameTime * 700.0f;
				if (this.broomSpeed < this.broomSpeedGoal){
					this.broomSpeed = this.broomSpeedGoal;
				}
			}
			float elevDiff = (float)Math.Sin(this.elevFrame) * Game1.frameTime * 200.0f;
			if (this.broomDown){
				elevDiff *= 2.0f;
			}
			if (this.elevFrame >= (float)Math.PI){
				elevDiff = 0.0f;
			}
			if (this.broomDown){
				this.elev -= elevDiff;
			}else{
				this.elev += elevDiff;
			}
			bool oldScrollFlag = Game1.map.mapScript.scrollFlag;
			// Same bell curve as in DrawMarkers, at half the strength, feeding the burst effect.
			if (this.elev < 1000 && this.elev > 200)
			{
				float ctAlpha = this.elev - 200;
				if (ctAlpha < 400){
					ctAlpha = ctAlpha / 400;
				}
				else{
					ctAlpha = (800 - ctAlpha) / 400;
				}
				ctAlpha *= 0.05f;
				FXDraw.SetBurst(new Vector2(Rand.GetRandomFloat(4.5f, 5.0f), Rand.GetRandomFloat(0.2f, 0.8f)), ctAlpha);
			}
			// Scrolling runs until the segment whose cell flag is 47 has moved to X ≤ 3600. Init
			// starts the limit at 5000.
			if (this.scrollLimLocX > 3600.0f){
				Game1.map.Map().MoveLights(this.broomSpeed * Game1.frameTime * 1.4f, -2000.0f, 8000.0f);
				if (this.broomDown){
					// While descending, characters above Y 700 sink at 100 per second. Non-riders
					// are carried left with the ground and wrap 3000 to the right past X −200.
					// Riders move only while dying.
					for (int i = 4; i < Game1.character.Length; i++){
						if (! Game1.character[i].exists){
							continue;
						}
						if (Game1.character[i].loc.Y < 700){
							Game1.character[i].loc.Y += 100.0f * Game1.frameTime;
						}
						if (Game1.character[i].canBroom){
							if (Game1.character[i].dyingFrame > 0.0f){
								Game1.character[i].loc.X -= this.broomSpeed * Game1.frameTime;
							}
							continue;
						}
						Game1.character[i].loc.X -= this.broomSpeed * Game1.frameTime;
						if (Game1.character[i].loc.X < -200){
							Game1.character[i].loc.X += 3000;
						}
					}
				}
				// Layers 0–2 are handled each frame. In layer 0, segments move at 0.6 of broom
				// speed for parallax until a cell with flag 58 is reached. Later segments of that
				// layer move at full speed.
				for (int i = 0; i < 3; i++){
					bool pillarFlag = false;
					bool scrollFlag = true;
					bool bgFlag = (i == 0);
					MapEdit.map.Layer layer = Game1.Map().layer[i];
					for (int j = 0; j < layer.seg.Length; j++){
						MapEdit.map.Seg curSeg = layer.seg[j];
						float broomSpeedUse = this.broomSpeed;
						if (curSeg == null){
							continue;
						}
						SheetEdit.TextureSheet.XTexture tex = Game1.textures[curSeg.texture];
						if (tex.cell[curSeg.idx].flags == 47){
							this.scrollLimLocX = curSeg.loc.X;
						}
						if (tex.cell[curSeg.idx].flags == 58){
							bgFlag = false;
						}
						if (scrollFlag){
							if (bgFlag){
								curSeg.loc.X -= Game1.frameTime * broomSpeedUse * 0.6f;
							}else{
								curSeg.loc.X -= Game1.frameTime * broomSpeedUse;
							}
							// Uses the scroll flag as it was at the start of the frame. Once a
							// flag-46 cell is passed, later segments of this layer stop moving
							// sideways.
							if (tex.cell[curSeg.idx].flags == 46 && ! oldScrollFlag){
								scrollFlag = false;
							}
							// A span from a flag-25 cell to a flag-26 cell wraps around. A segment
							// past X −1000 jumps right by 4800. Segments deeper than 5 use −2000
							// and 6800 instead.
							if (! pillarFlag && tex.cell[curSeg.idx].flags == 25){
								pillarFlag = true;
							}
							if (pillarFlag){
								if (tex.cell[curSeg.idx].flags == 26){
									pillarFlag = false;
								}
								float locDelta = -1000;
								float locDeltaAdd = 4800;
								if (curSeg.depth > 5.0f){
									locDelta = -2000;
									locDeltaAdd = 6800;
								}
								if (curSeg.loc.X < locDelta){
									curSeg.loc.X += locDeltaAdd;
									if (! oldScrollFlag){
										// A ninja spawns on a wrap only when all of these hold:
										// reverse mode, layer 0, segment 20 past X −600, a live
										// defIdx-18 character, and a 50% coin toss.
										if (this.reverse && i == 0 && layer.seg[20].loc.X < -600 && ninjaFlag && Rand.CoinToss(0.5f)){
											CharlieWin.map.bucket.Bucket.MakeMonster("ninja");
										}
									}
								}
							}
						}
						// Segments shift vertically only while the phase is still below π,
						// opposite to elev.
						if (this.elevFrame < (float)Math.PI){
							if (this.broomDown){
								curSeg.loc.Y -= elevDiff;
							}else{
								curSeg.loc.Y += elevDiff;
							}
						}
					}
				}
				// The outgoing map's foreground layer scrolls along with the current map during
				// transitions.
				if (Game1.map.transMgr.pForeMap != null){
					MapEdit.map.Layer layer = Game1.map.transMgr.pForeMap.layer[2];
					for (int j = 0; j < layer.seg.Length; j++){
						MapEdit.map.Seg curSeg = layer.seg[j];
						float broomSpeedUse = this.broomSpeed;
						if (curSeg == null){
							continue;
						}
						curSeg.loc.X -= Game1.frameTime * broomSpeedUse;
						if (curSeg.loc.X < -1000){
							curSeg = null;
							continue;
						}
						if (this.elevFrame < (float)Math.PI){
							curSeg.loc.Y += elevDiff;
						}
					}
				}
				// Counts distance travelled and emits one spray particle per 150 units, which is
				// 12 per second at speed 1800. Lower elev places the spray at a higher Z.
				this.smokeFrame += this.broomSpeed * Game1.frameTime;
				if (this.smokeFrame > 150){
					this.smokeFrame -= 150;
					Game1.pMan.AddParticle(ParticleCatalog.SHIPSPRAY, new Vector3(ScrollManager.scroll.X, 1100, (1300 - this.elev) / 3.0f) + Rand.GetRandomVec3(-2000, 2000, -50, 50, 0, 0), Rand.GetRandomVec3(-100, 100, 0, 100, -100, 200) + new Vector3(-this.broomSpeed, 0, 0), 5.0f, 0.0f, 0, 0);
				}
			}
		}
		FileIniDataParser parser = new FileIniDataParser();
		IniData data = parser.ReadFile(@"Revamp_Configuration.ini");
		// Once a godzilla character appears, paxDemoOutFrame is set to 1 and then counts seconds.
		// At 3 a sound plays, and past 15 the exit transition starts. Throughout, players are
		// ethereal at full health.
		if (Boolean.Parse((data["Gameplay"]["PaxDemoMode"]))){
			if (this.paxDemoOutFrame >= 1.0f){
				float oldFrame = this.paxDemoOutFrame;
				this.paxDemoOutFrame += Game1.frameTime;
				if (oldFrame < 3.0f && this.paxDemoOutFrame >= 3.0f){
					Sound.PlaySnd(Sound.Category.FX, "hellvox");
				}
				if (this.paxDemoOutFrame > 15.0f){
					Game1.map.transMgr.DoExitTrans();
				}
				for (int i = 0; i < 4; i++){
					if (Game1.character[i].exists){
						Game1.character[i].ethereal = true;
						Game1.character[i].hp = Game1.character[i].GetMaxHP();
					}
				}
				if (this.paxDemoOutFrame < 6.0f){
					for (int i = 4; i < Game1.character.Length; i++){
						if (Game1.character[i].exists && Game1.character[i].godzilla){
							Vector2 jellVec = ScrollManager.GetScreenLoc(Game1.character[i].loc, 0);
							// Burst alpha ramps as 0.1 per second. After 5 s it is scaled by
							// (6−frame) and then capped at 0.3. For example, frame 5.5 gives
							// 0.45·0.5 = 0.225.
							float alpha = (this.paxDemoOutFrame - 1.0f) * 0.1f;
							if (this.paxDemoOutFrame > 5.0f){
								alpha *= (6.0f - this.paxDemoOutFrame);
							}
							if (alpha > 0.3f){
								alpha = 0.3f;
							}
							alpha *= Rand.GetRandomFloat(0.9f, 1.1f);
							FXDraw.SetBurst(jellVec / ScrollManager.screenSize, alpha);
							QuakeManager.SetQuake(0.2f);
						}
					}
				}
			}else{
				for (int i = 4; i < Game1.character.Length; i++){
					if (Game1.character[i].exists && Game1.character[i].godzilla){
						this.paxDemoOutFrame = 1.0f;
						break;
					}
				}
			}
		}
		switch(this.mode){
			case 3:
				this.FixDeadChars();
				this.broomSpeed = 0.0f;
				this.frame += Game1.frameTime;
				if (this.frame > 1.0f){
					this.frame = 0.0f;
				}
				// Stays true only if every existing player has been seated for at least 1 s. With
				// no players, the ride starts at once.
				bool playerFlag = true;
				for (int i = 0; i < 4; i++){
					if (Game1.character[i].exists && ! Game1.character[i].teamupEndSelfDestructMode){
						// Players waiting to board can't walk past X 1750.
						if (Game1.character[i].loc.X > 1750.0f){
							Game1.character[i].loc.X = 1750.0f;
						}
						Game1.character[i + 4].ethereal = true;
						if (this.inReady[i] <= 0.0f && ! Game1.character[i + 4].exists){
							Game1.character[i + 4].Init(new Vector3(500 + (i / 2 * 600) + ((i % 2) * 100),
								700 + ((i % 2) * 300) + ((i / 2) * 100),
								0) + new Vector3(300, -10, 0), -1, Game1.character[i].monsterDef, Character.Team.GoodGuys);
							Game1.character[i + 4].cAnim.SetAnimation(BROOM, true);
							Game1.character[i + 4].face = 1;
						}
					}
				}
				if (Game1.map.transMgr.trans != 0){
					break;
				}
				for (int i = 0; i < 4; i++){
					if (! Game1.character[i].exists){
						continue;
					}
					Game1.character[i + 4].ethereal = true;
					if (this.inReady[i] <= 0.0f){
						playerFlag = false;
						Vector3 diff = Game1.character[i].loc - Game1.character[i + 4].loc;
						// Pressing attack next to one's own broom while idle boards it.
						if (diff.X > -100 && diff.X < 100 && diff.Y < 50 && diff.Y > -50 && Game1.character[i].charKeys.keyAttack && Game1.character[i].charTeamup.state == 0 && Game1.character[i].state == 0){
							this.SitCharacter(i);
						}
					}else{
						// inReady starts at 0.5 when a player sits, so the 1.0 threshold gives the
						// get-in animation about half a second.
						this.inReady[i] += Game1.frameTime;
						if (this.inReady[i] < 1.0f){
							playerFlag = false;
						}
					}
				}
				if (CharlieWin.debug.DebugMgr.vidRecordMode){
					playerFlag = true;
				}
				if (! playerFlag){
					break;
				}
				Game1.map.mapScript.SetFlag("active");
				this.mode = 2;
				this.broomSpeedGoal = 1800.0f;
				this.broomSpeed = 0.0f;
				this.broomActive = true;
				for (int i = 0; i < 4; i++){
					Game1.character[i + 4].exists = false;
					if (Game1.character[i].exists){
						Game1.character[i].cAnim.SetAnimation(BROOM_IDLE, true);
					}
				}
				break;
			case 0:
				// The player is placed locBonus = frame·150 left of the broom, sliding onto it as
				// frame falls. At frame 3 that offset is 450.
				this.frame -= Game1.frameTime * 2.0f;
				float locBonus = this.frame * 150.0f;
				for (int i = 0; i < 4; i++){
					if (Game1.character[i].exists){
						if (! Game1.character[i + 4].exists || ! (Game1.character[i + 4].defIdx == Game1.character[i].defIdx)){
							Game1.character[i + 4].Init(new Vector3(500 + (i * 100),
								700 + (i * 90),
								0) + new Vector3(300, -10, 0), -1, Game1.character[i].monsterDef, Character.Team.GoodGuys);
							Game1.character[i + 4].cAnim.SetAnimation(BROOM, true);
							Game1.character[i + 4].face = 1;
						}
						if (Game1.character[i + 4].exists){
							Game1.character[i + 4].cAnim.SetAnimation(BROOM, true);
						}
						Game1.character[i].loc = Game1.character[i + 4].loc - new Vector3(locBonus, -10, 0);
						Game1.character[i].weapon = -1;
					}
				}
				if (this.frame > 0.0f){
					break;
				}
				this.broomActive = true;
				for (int i = 0; i < 4; i++){
					Game1.character[i + 4].exists = false;
					if (Game1.character[i].exists){
						Game1.character[i].cAnim.SetAnimation(BROOM_IDLE, true);
					}
				}
				this.mode = 2;
				this.broomSpeedGoal = 1800.0f;
				this.broomSpeed = 0.0f;
				break;
			case 1:
				this.frame -= Game1.frameTime * 2.0f;
				if (this.frame > 0.0f){
					break;
				}
				this.broomActive = false;
				// Landing drops an empty broom at each player's position, marked as dying, before
				// the mode ends.
				for (int i = 0; i < 4; i++){
					if (Game1.character[i].exists){
						Game1.character[i + 4].Init(Game1.character[i].loc + new Vector3(0, -10, 0), -1, Game1.character[i].monsterDef, Character.Team.GoodGuys);
						Game1.character[i + 4].cAnim.SetAnimation(BROOM);
						Game1.character[i + 4].loc.Z = 0.0f;
						Game1.character[i + 4].state = 0;
						Game1.character[i + 4].face = 1;
						Game1.character[i + 4].dyingFrame = 1.0f;
						Game1.character[i].cAnim.SetAnimation("land");
						Game1.character[i].face = 1;
					}
				}
				this.mode = 2;
				this.Kill();
				break;
		}
		base.Update();
	}

	/// <summary>
	/// Seating removes the parked broom and blocks leftward transitions from then on.
	/// </summary>
	internal override void SitCharacter(int i){
		Game1.character[i].loc = Game1.character[i + 4].loc;
		Game1.character[i].face = 1;
		Game1.character[i + 4].exists = false;
		Game1.character[i].cAnim.SetAnimation("broomgetin", true);
		this.inReady[i] = 0.5f;
		Game1.map.transMgr.canTransLeft = false;
		Game1.character[i].weapon = -1;
	}

	internal override bool GetFriendlyFireBlock(){
		return true;
	}

	/// <summary>
	/// Puts the ride straight into flight with the given speed and goal, skipping boarding.
	/// </summary>
	internal void SetBrooms(float speed, float goal){
		this.broomSpeed = speed;
		this.broomSpeedGoal = goal;
		this.broomActive = true;
		this.reverse = false;
		this.mode = 2;
	}

	public bool GetBroomDown(){
		return this.broomDown;
	}

	internal float GetElev(){
		return this.elev;
	}

	/// <summary>
	/// X of the flag-47 segment. Scrolling in Update stops once it drops to 3600 or below.
	/// </summary>
	public float scrollLimLocX = 5000.0f;

	public System.Text.StringBuilder[] stuff;
	private float paxDemoOutFrame;
}
}
