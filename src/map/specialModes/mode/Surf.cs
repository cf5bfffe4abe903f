/*
 * Runs a surfing sequence in which the map slides diagonally past the characters. Update ramps
 * surfSpeed toward surfSpeedGoal and moves segments, particles and lights by the matching vector.
 * It also launches characters off ramps and smashes enemies right of the scroll-limit segment.
 * Once the map has the "bucketdone" flag, that segment moves too. When its X reaches 0, Outit
 * switches to MODE_OUT, the scenery sinks, the screen fades to white and EndMap moves to "ship0".
 * From frame 3 to 10 a van in slot 4 crosses while UpdateScroll pans to it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using CharlieWin.netplay;
using CharlieWin.character;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode {
	public class Surf : SpecialMode {
		public const float CART_ANGLE = (float)(Math.PI / 8);
		public float surfSpeed, surfSpeedGoal, surfFrame;
		/// <summary>
		/// X of the scroll-limit segment. Init does not reset it, so while it is 0 or less (as on a
		/// new instance) Update takes the non-scrolling branch, which reads it from the segment;
		/// while positive the world scrolls.
		/// </summary>
		float scrollLimX;
		internal override bool GetFriendlyFireBlock() { return true; }
		public override void Init() {
			mode = MODE_NORMAL;
			frame = 0;
			surfFrame = 0;
			surfSpeed = 0;
			surfSpeedGoal = 500;
			for (int i = 0; i < 4; i++) if (Game1.character[i].exists) { Game1.character[i].weapon = -1; Game1.character[i].weapon2 = -1; }
			base.Init();
		}
		internal override bool GetClientCanSmash() { return true; }
		/// <summary>
		/// HUD hiding and cinema bars share the same spans: the first 10 of MODE_NORMAL, covering
		/// the van pass, and all of MODE_OUT.
		/// </summary>
		internal override bool GetHideHUD() { if (mode == MODE_OUT) return true; else if (mode == MODE_NORMAL && frame < 10) return true; return false; }
		internal override bool GetCinemaBars() { if (mode == MODE_NORMAL && frame < 10) return true; else if (mode == MODE_OUT) return true; return false; }
		internal override void DrawBack() { Game1.map.mapBack.Draw(1, 1); }
		public override void Outit() { mode = MODE_OUT; frame = 0; base.Outit(); }
		internal override bool CanJoin() { return false; }
		public override int GetCharMove(int ID) { if (mode == MODE_IN || mode == MODE_OUT) return CHAR_MOVE_RIGHT; return CHAR_MOVE_NONE; }
		internal override void UpdateScroll() {
			// Before frame 3 the current camera is sampled as the pan start. From 3 to 5 it eases
			// to (800, -1000) at zoom -13, weighted by Trig.GetCosProg of the 0–1 progress. From 5
			// to 8 it holds, and from 8 to 10 it eases back.
			if (frame < 3) {
				origVec = MapEdit.ScrollManager.scroll;
				origZoom = MapEdit.ScrollManager.zoom;
				destVec = new Vector2(800, -1000);
				destZoom = -13;
			}
			if (frame > 3 && frame < 10) {
				if (frame < 5) {
					MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((frame - 3) / 2);
					MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((frame - 3) / 2);
				} else if (frame < 8) {
					MapEdit.ScrollManager.scroll = destVec;
					MapEdit.ScrollManager.zoom = destZoom;
				} else {
					MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((10 - frame) / 2);
					MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((10 - frame) / 2);
				}
			}
			// Each flung enemy shifts scroll.Y by 0.8 of its height, and several flung at once add
			// up.
			for (int i = 4; i < Game1.character.Length; i++) {
				if (Game1.character[i].exists && Game1.character[i].cAnim.animName == "flung") {
					MapEdit.ScrollManager.scroll.Y -= Game1.character[i].loc.Z * 0.8f;
				}
			}
		}
		/// <summary>
		/// ClientNetReceive reads this boolean before the base data, so both sides must keep this
		/// order.
		/// </summary>
		internal override bool HostNetSend(PacketWriter writer) {
			NetPacker.WriteBoolean(writer, Game1.map.mapScript.scrollFlag);
			return base.HostNetSend(writer);
		}
		internal override void ClientNetReceive(PacketReader reader) {
			Game1.map.mapScript.scrollFlag = NetPacker.ReadBoolean(reader);
			base.ClientNetReceive(reader);
		}
		internal override void DrawFore() {
			if (mode == MODE_OUT && frame > 1) {
				SpriteTools.BeginAdditive();
				// Alpha (frame - 1) / 2 reaches 1 at frame 3, where Update calls EndMap; frame 2
				// gives 0.5.
				SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1, 1, 1, (frame - 1) / 2));
				SpriteTools.End();
			}
			base.DrawFore();
		}
		internal override bool GetBlackTrans() { return true; }
		internal override bool GetNoDamageNumbers() { return true; }
		internal override bool GetNoHealthBars() { return true; }
		internal override bool LootDropOk() { return false; }
		internal override bool NoBreakdowns() { return true; }
		internal override bool CanPotato() { return false; }
		public override void Update() {
			float prevFrame = frame;
			frame += Game1.frameTime;
			float prevScrollLimX = scrollLimX;
			if (frame > 3 && prevFrame <= 3) {
				Game1.character[4].Init(new Vector3(0, 1000, 2000), -1, "monstervan", Character.Team.BadGuys);
			}
			// From 3 to 10 the van is pinned at (1000, 1000, 1800) with full hp. Before 6 it is
			// offset by up to -1400 X and +800 Z, and after 7 by the mirrored offset, so it holds
			// still from 6 to 7.
			if (frame > 3 && frame < 10) {
				Game1.character[4].loc = new Vector3(1000, 1000, 1800);
				Game1.character[4].face = 1;
				Game1.character[4].cAnim.SetAnimation("idle");
				Game1.character[4].hp = Game1.character[4].GetMaxHP();
				if (frame < 6) { Game1.character[4].loc.X += Trig.GetCosProg((6 - frame) / 3) * -1400; Game1.character[4].loc.Z += Trig.GetCosProg((6 - frame) / 3) * 800; }
				else if (frame > 7) { Game1.character[4].loc.X += Trig.GetCosProg((frame - 7) / 3) * 1400; Game1.character[4].loc.Z += Trig.GetCosProg((frame - 7) / 3) * 800; }
				Game1.character[4].traj.Z = 0;
				Game1.character[4].state = 1;
			}
			if (frame > 10 && prevFrame <= 10) Game1.character[4].exists = false;
			bool bucketDone = false;
			if (Game1.map.mapScript.flags.Contains("bucketdone")) bucketDone = true;
			float backSpeed; Vector2 vel, vecG;
			// surfFrame stops at 1. During its first 0.2, every grounded character (state 0) is
			// launched into surffly.
			if (surfFrame < 1) {
				if (surfFrame < 0.2f) for(int i=0; i<Game1.character.Length; i++) if (Game1.character[i].exists && Game1.character[i].state == 0) {
					Game1.character[i].loc.Z = 100;
					Game1.character[i].state = 1;
					Game1.character[i].cAnim.SetAnimation("surffly");
					Game1.character[i].traj = new Vector3(500, 0, 2000);
				}
				surfFrame += Game1.frameTime;
				if (surfFrame > 1) surfFrame = 1;
			}
			// Rises at 300 and falls at 700 per unit of frameTime, clamped at the goal; from 0 it
			// reaches 500 after about 1.67.
			if (surfSpeed < surfSpeedGoal) {
				surfSpeed += Game1.frameTime * 300;
				if (surfSpeed > surfSpeedGoal) surfSpeed = surfSpeedGoal;
			}
			if (surfSpeed > surfSpeedGoal) {
				surfSpeed -= Game1.frameTime * 700;
				if (surfSpeed < surfSpeedGoal) surfSpeed = surfSpeedGoal;
			}
			// backSpeed is the part of a fixed 800 total speed that is not being scrolled; rocks and signs
			// move by it in the opposite direction.
			backSpeed = 800 - surfSpeed;
			// E.g. surfSpeed 500 with frameTime 0.02 gives vel (24.1, 10), and backSpeed 300 gives
			// vecG (-14.46, -6).
			vel = Game1.frameTime * surfSpeed * new Vector2(2.41f, 1);
			vecG = Game1.frameTime * backSpeed * new Vector2(2.41f, 1) * -1;
			if (bucketDone) for (int i = 0; i < Game1.sMan.smashable.Length; i++) {
				if (Game1.sMan.smashable[i].exists) Game1.sMan.smashable[i].loc -= new Vector3(vel.X, vel.Y, 0);
			}
			for (int i = 0; i < Game1.character.Length; i++) { //keep characters at left side of screen
				if (!Game1.character[i].exists) continue;
				// A landed character bounces back up with half its trajectory and a random 500–800
				// upward speed.
				if (Game1.character[i].state == 0) {
					Game1.character[i].state = 1;
					Game1.character[i].traj /= 2;
					Game1.character[i].traj.Z = Rand.GetRandomFloat(500, 800);
				}
				if (Game1.character[i].state == 1 && Game1.character[i].traj.Z > 700 && (int)(prevFrame * 60) != (int)(frame * 60)) {
					Game1.pMan.AddParticle(ParticleCatalog.SPLASH, Game1.character[i].loc, Rand.GetRandomVec3(-300, 0, -50, 50, 0, 0), Rand.GetRandomFloat(0.1f, 2), 0, 0, i);
				}
				// diff is the distance past scrollLimX + 800. Below 400 the full vel.X applies,
				// from 400 to 800 it scales down (diff 600 gives half), and at 800 or more it is
				// zero.
				if (scrollLimX <= 0) { //push player back
					float speed = vel.X;
					float diff = Game1.character[i].loc.X - (scrollLimX + 800);
					if (diff >= 800) speed = 0;
					else if (diff >= 400) speed *= (800 - diff) / 400;
					Game1.character[i].loc.X += speed;
				}
				if (i >= 4) {
					// Setting hp to -1 makes this smash run once per enemy.
					if (Game1.character[i].hp >= 0 && Game1.character[i].loc.X > scrollLimX) {
						Character c = Game1.character[i];
						c.hp = -1;
						Game1.pMan.AddParticle(ParticleCatalog.SMASH_BIT, c.loc + new Vector3(0, Game1.map.specialModeMgr.InclineDifY(c.loc.X), 50), Rand.GetRandomVec3(0, 2000, 0, 0, 500, 2000), 5, 1, 152, -1);
						c.cAnim.SetAnimation("jmid");
						c.traj.Z = Rand.GetRandomFloat(700, 1000);
						c.state = 1;
						c.loc.Z = 100;
					}
				} else {
					if (Game1.character[i].loc.X > scrollLimX + 800) {
						Game1.character[i].state = 1;
						Game1.character[i].traj = new Vector3();
						Game1.character[i].cAnim.SetAnimation("surfhit");
					}
				}
			}
			Game1.map.Map().MoveLights(surfSpeed * Game1.frameTime * 1.4f, -2000, 8000);
			// A character that is grounded, or below Z 200 with traj.Z under 2000, is launched on
			// layer 1 ramps. The box is the segment shifted by InclineDifY. Setting traj.Z to
			// exactly 2000 stops an immediate re-match.
			for (int iLaySeg = 0; iLaySeg < Game1.Map().layer[1].seg.Length; iLaySeg++) {
				MapEdit.map.Seg seg = Game1.Map().layer[1].seg[iLaySeg];
				if (seg == null || Game1.textures[seg.texture].cell[seg.idx].flags != SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_RAMP) continue;
				for (int iChar = 0; iChar < Game1.character.Length; iChar++) {
					Character c = Game1.character[iChar];
					if (c.exists && (c.state == 0 || (c.loc.Z < 200 && c.traj.Z < 2000))) {
						Vector2 compVec = seg.loc;
						compVec.Y -= Game1.map.specialModeMgr.InclineDifY(compVec.X);
						if (c.loc.X > compVec.X && c.loc.Y > compVec.Y && c.loc.X < compVec.X + seg.cVec.X && c.loc.Y < compVec.Y + seg.cVec.Y) {
							c.cAnim.SetAnimation("surffly");
							c.state = 1;
							c.traj.Z = 2000;
						}
					}
				}
			}
			// Scrolling phase: everything moves against vel except weapon particles, and body
			// parts past X -100 are removed.
			if (scrollLimX > 0) {
				for (int i = 0; i < Game1.pMan.particle.Length; i++) {
					if (Game1.pMan.particle[i].exists) {
						switch (Game1.pMan.particle[i].type) {
							case ParticleCatalog.WEAPON:
								break;
							default:
								Game1.pMan.particle[i].loc -= new Vector3(vel.X, vel.Y, 0);
								break;
						}
					}
				}
				for (int i = 0; i < Game1.pMan.bodyPartMgr.bodyPart.Length; i++) {
					if (Game1.pMan.bodyPartMgr.bodyPart[i].exists) {
						Game1.pMan.bodyPartMgr.bodyPart[i].loc -= new Vector3(vel.X, vel.Y, 0);
						if (Game1.pMan.bodyPartMgr.bodyPart[i].loc.X < -100) {
							Game1.pMan.bodyPartMgr.bodyPart[i].exists = false;
						}
					}
				}
				// deadZone turns on at a layer's first scroll-flag segment. On layer 1 before
				// "bucketdone", later segments and ramps stay put.
				for (int iLayer = 0; iLayer < 3; iLayer++) {
					bool linkedToPrev = false;
					bool deadZone = false;
					MapEdit.map.Layer layer = Game1.Map().layer[iLayer];
					for (int iLayerSeg = 0; iLayerSeg < layer.seg.Length; iLayerSeg++) {
						MapEdit.map.Seg seg = layer.seg[iLayerSeg];
						if (seg == null) continue;
						SheetEdit.TextureSheet.XTexture tex = Game1.textures[seg.texture];
						switch (tex.cell[seg.idx].flags) { //segAction
							case SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_FLAG_SCROLL:
								deadZone = true;
								continue;
							case SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_SCROLL_LIM: //zone
								if (bucketDone) {
									seg.loc -= vel;
									scrollLimX = seg.loc.X;
									if (scrollLimX <= 0) Outit();
								}
								continue;
							// Signs move by -vecG at 1.5 times and rocks at 1 times, both wrapping
							// back by (3615, 1500) past X 3000.
							case 62: //sign
								seg.loc -= vecG * 1.5f;
								if (seg.loc.X > 3000) seg.loc -= 1500 * new Vector2(2.41f, 1);
								continue;
							case 59: //low rock
							case 60: //high rock
								seg.loc -= vecG;
								if (seg.loc.X > 3000) seg.loc -= 1500 * new Vector2(2.41f, 1);
								continue;
							default:
								if (iLayer == 1 && !bucketDone && (deadZone || tex.cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_RAMP)) break;
								seg.loc -= vel;
								break;
						}
						// Wrapping covers segments from a scrolling marker through the next
						// no-scrolling marker inclusive. A non-ramp one left of -1000 jumps ahead
						// by (4820, 2000) on layer 0, or (3615, 1500) otherwise.
						if (!linkedToPrev && tex.cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_SCROLLING) linkedToPrev = true; //clsLink
						if (!linkedToPrev) continue;
						if (tex.cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_NOSCROLLING) linkedToPrev = false; //clsNoLink
						if (seg.loc.X < -1000 && tex.cell[seg.idx].flags != SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_RAMP) {
							if (iLayer == 0) seg.loc += 2000 * new Vector2(2.41f, 1);
							else seg.loc += 1500 * new Vector2(2.41f, 1);
						}
					}
				}
			} else {
				// After frame 1, every segment sinks faster as frame grows, while signs and rocks
				// keep moving.
				for (int i = 0; i < 3; i++) {
					MapEdit.map.Layer layer = Game1.Map().layer[i];
					for (int j = 0; j < Game1.Map().layer[i].seg.Length; j++) {
						MapEdit.map.Seg seg = Game1.Map().layer[i].seg[j];
						if (seg == null) continue;
						if (frame > 1) seg.loc.Y -= (frame - 1) * Game1.frameTime * 200;
						SheetEdit.TextureSheet.XTexture tex = Game1.textures[seg.texture];
						int flags = tex.cell[seg.idx].flags;
						switch (flags) {
							case SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_SCROLL_LIM: //zone
								scrollLimX = seg.loc.X;
								break;
							case 62: //sign
								seg.loc -= vecG * 1.5f;
								if (seg.loc.X > 3000) seg.loc -= 1500 * new Vector2(2.41f, 1);
								break;
							case 59: //low rock
							case 60: //high rock
								seg.loc -= vecG;
								if (seg.loc.X > 3000) seg.loc -= 1500 * new Vector2(2.41f, 1);
								break;
						}
					}
				}
			}
			if (scrollLimX < 0 && prevScrollLimX >= 0) Game1.map.mapScript.SetFlag("surfwin");
			switch (mode) {
				case MODE_OUT:
					// Outit reset frame to 0, so slowTime is set at 1 and EndMap runs after 3.
					if (frame > 1 && prevFrame <= 1) Game1.slowTime = 1f;
					if (frame > 3) {
						frame = 3;
						EndMap();
					}
					break;
			}
			base.Update();
		}
		void EndMap() {
			Game1.map.transMgr.InstantWhiteTrans("ship0");
			Kill();
		}
		public override bool IsAnimatedInvUse() { return false; }
		public override bool CanShowInv(int ID) { return false; }
	}
}
