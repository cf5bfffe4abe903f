/*
 * Runs a four-player shooting gallery. The characters in slots 0–3 fly to fixed perches, then each
 * steers an on-screen crosshair and fires at anything in the world under it, while enemies in
 * slots 4 and up attack them. The inherited mode field drives the sequence: Init sets it to 0 for
 * a two-second fly-in, Update moves it to 2 for play, and Outit sets 1 for the fly-out. The draw
 * methods fade in with the same frame timer. Crosshair positions and fire flags travel in both
 * directions over the network, and the host also sends pod state for enemy characters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

using CharlieWin.character;
using CharlieWin.netplay;
using CharlieWin.sfx;
using CharlieWin.map.bucket;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
	public class SharkShooter : SpecialMode
	{
		/// <summary>
		/// Start location of each player slot, captured by Init and again by Outit. It is the
		/// origin that the fly-in and fly-out interpolate from.
		/// </summary>
		Vector3[] charOrigVec = new Vector3[4];
		/// <summary>
		/// Destination of each slot. Update rewrites it every frame in modes 0 and 2, and Outit
		/// replaces it with the fly-out target.
		/// </summary>
		Vector3[] dLoc = new Vector3[4];
		private SheetEdit.TextureSheet.XTexture mTex;
		private SheetEdit.TextureSheet.XSprite mCell;

		/// <summary>
		/// Crosshair position of each slot in screen coordinates. SetKeys moves and clamps it,
		/// DrawFore draws it, and the net code mirrors it for remote slots.
		/// </summary>
		private Vector2[] shootVec = new Vector2[4];
		/// <summary>
		/// Seconds left on a fire request received from the network. ReceiveShootVecs sets it to 2
		/// and Update counts it down in mode 2. SetKeys treats any positive value like a held fire
		/// key.
		/// </summary>
		private float[] netShoot = new float[4];
		/// <summary>
		/// Set when a shot fires during a net session. SendShootVecs writes it once and clears it,
		/// so each shot rides in a single packet.
		/// </summary>
		private bool[] netShootWrite = new bool[4];

		/// <summary>
		/// Tentacle spawn timer. It starts at -5, so the first spawn needs six seconds of
		/// qualifying boss state to pass 1.
		/// </summary>
		private float tentacleFrame;
		private float outFrame;
		/// <summary>
		/// Boss darkness from 0 to 1. It rises at 0.5 per second while a godzilla character lives
		/// and falls at 0.25 per second otherwise.
		/// </summary>
		private float bossAlpha;

		internal override bool GetFriendlyFireBlock()
		{
			return true;
		}

		/// <summary>
		/// The packet holds the crosshair block, then index, pod bit, pod frame and pod HP for each
		/// existing pod-capable character from slot 4 up. A -1 sentinel ends the list, which
		/// ClientNetReceive loops on, and base data follows it, so the write order must match the
		/// read order there.
		/// </summary>
		internal override bool HostNetSend(PacketWriter writer)
		{
			SendShootVecs(writer);
			for (int i=4; i<Game1.character.Length; i++) {
				if (!Game1.character[i].exists || !Game1.character[i].canPods) continue;
				NetPacker.WriteSByte(writer, i);
				NetPacker.WriteByte(writer, Game1.character[i].charTrigs.podBit);
				NetPacker.WriteSmallFloat(writer, Game1.character[i].charTrigs.podFrame);
				NetPacker.WriteSmallInt(writer, (int)Game1.character[i].charTrigs.podHP);
			}
			NetPacker.WriteSByte(writer, -1);
			return base.HostNetSend(writer);
		}

		/// <summary>
		/// Always writes four entries, each led by a presence flag. A client writes false for
		/// remote slots, so it only reports the slots it controls. The host writes every existing
		/// slot, which relays each client's crosshair to the others.
		/// </summary>
		private void SendShootVecs(PacketWriter writer)
		{
			for (int i = 0; i < 4; i++) {
				if (Game1.character[i].exists) {
					if (NetSession.IsClient() && Game1.character[i].charUpdate.IsRemoteCharacter()) {
						NetPacker.WriteBoolean(writer, false);
					} else {
						NetPacker.WriteBoolean(writer, true);
						NetPacker.WriteSByte(writer, i);
						NetPacker.WriteVec2(writer, shootVec[i]);
						// Written with the writer directly, and ReceiveShootVecs reads it the same
						// way with reader.ReadBoolean.
						writer.Write(netShootWrite[i]);
						// Cleared after sending so one shot is not repeated in later packets.
						netShootWrite[i] = false;
					}
				} else {
					NetPacker.WriteBoolean(writer, false);
				}
			}
		}
		
		/// <summary>
		/// Mirrors SendShootVecs. Data is applied only to slots that are remote on this machine, so
		/// relayed data never overwrites the local player's crosshair.
		/// </summary>
		private void ReceiveShootVecs(PacketReader reader)
		{
			for (int i = 0; i < 4; i++) {
				if (!NetPacker.ReadBoolean(reader)) continue;
				int ii = NetPacker.ReadSByte(reader);
				// Bounds are checked against both arrays before indexing with a sender-supplied
				// slot.
				if (ii >= 0 && ii < shootVec.Length && ii < Game1.character.Length && Game1.character[ii].charUpdate.IsRemoteCharacter()) {
					shootVec[ii] = NetPacker.ReadVec2(reader);
					if (reader.ReadBoolean()) {
						// A fire flag becomes a two-second pending window, so the shot can still
						// go off if the character is cooling down or not in state 0 when the
						// packet arrives.
						netShoot[ii] = 2f;
					} else {
						netShoot[ii] = 0f;
					}
				} else {
					// A rejected entry is still read and discarded to keep the stream aligned for
					// the entries that follow.
					NetPacker.ReadVec2(reader);
					reader.ReadBoolean();
				}
			}
		}

		internal override void ClientNetReceive(PacketReader reader)
		{
			ReceiveShootVecs(reader);
			while (true) {
				int ii = NetPacker.ReadSByte(reader);
				if (ii == -1) {
					break;
				}
				// All three pod fields are read before the index check, so an out-of-range entry
				// still consumes its bytes.
				var podBit = NetPacker.ReadByte(reader);
				var podFrame = NetPacker.ReadSmallFloat(reader);
				var podHP = NetPacker.ReadSmallInt(reader);
				if (ii < 0 || ii >= Game1.character.Length) {
					continue;
				}
				Game1.character[ii].charTrigs.podBit = podBit;
				Game1.character[ii].charTrigs.podFrame = podFrame;
				Game1.character[ii].charTrigs.podHP = podHP;
			}
			base.ClientNetReceive(reader);
		}
		
		/// <summary>
		/// Clients send only crosshair data; pod state flows only from host to client.
		/// </summary>
		internal override void HostNetReceive(PacketReader reader)
		{
			ReceiveShootVecs(reader);
			base.HostNetReceive(reader);
		}

		internal override void ClientNetSend(PacketWriter writer)
		{
			SendShootVecs(writer);
			base.ClientNetSend(writer);
		}

		/// <summary>
		/// Loads the moat sprite cell that DrawBack stretches across the screen. For each existing
		/// slot it records the fly-in origin, puts the character in the flying state 1 and equips a
		/// flintlock with 50 ammo. Resetting frame and mode to 0 starts the fly-in in Update.
		/// </summary>
		public override void Init()
		{
			mTex = Game1.textures["moat"];
			mCell = mTex.cell[2];
			tentacleFrame = -5f;
			bossAlpha = 0f;

			for (int i=0; i<4; i++) {
				if (Game1.character[i].exists) {
					charOrigVec[i] = Game1.character[i].loc;
					Game1.character[i].cAnim.SetAnimation("fly", true);
					Game1.character[i].weapon = -1;
					Game1.character[i].weapon2 = -1;
					Game1.character[i].face = 1;
					Game1.character[i].state = 1;
					// The crosshair starts at least 100 px inside every screen edge. SetKeys later
					// clamps the top to 190.
					shootVec[i] = Rand.GetRandomVec2(100f, MapEdit.ScrollManager.screenSize.X - 100f, 100f, MapEdit.ScrollManager.screenSize.Y - 100f);
					Game1.character[i].SetWeapon(Game1.weapons.GetWeapon("flintlock"), -1, -1, -1);
					Game1.character[i].weapammo = 50;
				}
			}
			frame = 0f;
			mode = 0;
			base.Init();
		}

		public override bool CanShowInv(int ID)
		{
			return false;
		}

		/// <summary>
		/// Starts the fly-out. Current positions become the new origins and each destination is
		/// pushed away by a fixed offset plus a random amount. Update then interpolates over two
		/// seconds of outFrame.
		/// </summary>
		public override void Outit()
		{
			mode = 1;
			outFrame = 0f;
			for (int i=0; i<4; i++) {
				if (Game1.character[i].exists) {
					charOrigVec[i] = Game1.character[i].loc;
					Game1.character[i].cAnim.SetAnimation("fly", true);
					Game1.character[i].weapon = -1;
					Game1.character[i].face = 1;
					Game1.character[i].state = 1;
					dLoc[i] = charOrigVec[i] + new Vector3(100f, 500f, -100f) + Rand.GetRandomVec3(0f, 500f, 0f, 500f, 0f, 0f);
				}
			}
		}

		internal override bool CanJoin()
		{
			return false;
		}

		/// <summary>
		/// The ternary alpha fades elements in over the two seconds of the fly-in and then holds at
		/// 1.
		/// </summary>
		internal override void DrawFore()
		{
			SpriteTools.BeginAlpha();
			Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(MapEdit.ScrollManager.screenSize.X / 2f, MapEdit.ScrollManager.screenSize.Y), 46, new Vector2(20f, 3f), (float)Math.Sin(frame) * 0.1f, 1f, 1f, 1f, frame < 2f ? frame/2f : 1f);
			if (mode == 2) {
				// flashFrame is the fractional part of frame*5, so the arms pulse five times a
				// second. For example, at flashFrame 0 the arm offset t is 52 px, and it shrinks
				// toward 32 px.
				float flashFrame = frame * 5f;
				flashFrame -= (int)flashFrame;
				float t = 32f + (1f-flashFrame) * 20f;
				float scaleX = 1.8f;
				for (int i=0; i<4; i++) {
					if (Game1.character[i].exists) {
						float r = 1f;
						float g = 1f;
						float b = 1f;
						// Tint chosen by character definition index. Any other index draws white.
						switch (Game1.character[i].defIdx) {
						case 0: r = 0.2f; g = 1f; b = 0.2f; break;
						case 4: r = 1f; g = 0.9f; b = 0.9f; break;
						case 1: r = 1f; g = 0.2f; b = 0.3f; break;
						case 2: r = 1f; g = 1f; b = 0f; break;
						case 3: r = 1f; g = 0.5f; b = 0f; break;
						}
						// The two quarter-turn crosses form the crosshair centre. The four faint
						// arms sit t px out on each side, rotated to face inward.
						Game1.drawMgr.GetSpritesTexture().Draw(shootVec[i], 25, new Vector2(1f, 1f) * 0.2f, 0f, r, g, b, 1f);
						Game1.drawMgr.GetSpritesTexture().Draw(shootVec[i], 25, new Vector2(1f, 1f) * 0.2f, 1.5707964f, r, g, b, 1f);
						Game1.drawMgr.GetSpritesTexture().Draw(shootVec[i] + new Vector2(0, -t), 25, new Vector2(scaleX, 1f) * 0.2f, 0f, r, g, b, 0.4f);
						Game1.drawMgr.GetSpritesTexture().Draw(shootVec[i] + new Vector2(0, t), 25, new Vector2(scaleX, 1f) * 0.2f, MathHelper.Pi, r, g, b, 0.4f);
						Game1.drawMgr.GetSpritesTexture().Draw(shootVec[i] + new Vector2(-t, 0), 25, new Vector2(scaleX, 1f) * 0.2f, 1.5707964f, r, g, b, 0.4f);
						Game1.drawMgr.GetSpritesTexture().Draw(shootVec[i] + new Vector2(t, 0), 25, new Vector2(scaleX, 1f) * 0.2f, -1.5707964f, r, g, b, 0.4f);
					}
				}
			}
			SpriteTools.End();

			SpriteTools.BeginAdditive();
			// Glow rises from y 160 to y 0 at 80 px per second during the fly-in.
			Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(240f, (frame < 2f ? frame : 2f) * -80f + 160f), 46, new Vector2(10f, 10f), frame * 0.1f, 1f, 0.4f, 0.1f, (frame < 2f ? frame/2f : 1f) * 0.5f);
			SpriteTools.End();
		}

		public override int GetCamSpecial()
		{
			return 2;
		}

		internal override bool GetBlackTrans()
		{
			return true;
		}

		internal override bool GetNoDamageNumbers()
		{
			return true;
		}

		internal override bool GetNoHealthBars()
		{
			return true;
		}

		internal override void DrawBack()
		{
			// Boss darkness dims the background, for example bossAlpha 1 gives brightness 0.3.
			float brite = 1f;
			if (bossAlpha > 0f) {
				brite -= bossAlpha * 0.7f;
			}
			// The background image is rendered on demand when its catalog slot is still empty.
			if (Game1.map.mapBack.catalog[1] == null) Game1.map.mapBack.Draw(1, 0f);
			// The background scrolls up 80 px per second until it reaches -160 at frame 2.
			SpriteTools.sprite.Draw(Game1.map.mapBack.catalog[1],
			                        new Rectangle (0, frame < 2f ? (int)(frame * -80f) : -160, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y),
			                        new Color(brite, brite, brite, 1f));
			Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(MapEdit.ScrollManager.screenSize.X / 2f, MapEdit.ScrollManager.screenSize.Y - 100f), 46, new Vector2(50f, 2f), (float)Math.Cos(frame) * 0.1f, 0f, 0f, 0f, frame < 2f ? frame/2f : 1f);
			// The moat strip's horizontal scale swings between 3.3 and 5.1 with sin(frame).
			SpriteTools.sprite.Draw(mTex.GetTexture(), MapEdit.ScrollManager.screenSize / 2f + new Vector2(0, 230f), new Rectangle? (mCell.srcRect), new Color(1f, 1f, 1f, (frame<2f ? frame / 2f : 1f) * 0.9f), 0f,
			                        mCell.origin - new Vector2(mCell.srcRect.X, mCell.srcRect.Y), new Vector2(4.2f + (float)Math.Sin(frame) * 0.9f, 0.6f), SpriteEffects.None, 1f);
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.screenSize / 2f, 46, new Vector2(50f, 0.5f), 0f, 0.15f, 0.15f, 0.15f, (frame < 2f ? frame/2f : 1f) * 0.85f);
			Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(0, MapEdit.ScrollManager.screenSize.Y/2f), 46, new Vector2(5f, 0.95f), 0f, 0.5f, 0.3f, 0.2f, (frame < 2f ? frame/2f : 1f) * 0.5f);
		}

		public override int GetCharMove(int ID)
		{
			return 5;
		}

		internal override float GetLayerBrite(int l)
		{
			return 1f;
		}

		/// <summary>
		/// Only acts in mode 2. The crosshair moves at 750 px per second of keyMove and is clamped
		/// to 100..width-100 by 190..height-100.
		/// </summary>
		internal void SetKeys(int i, CharKeys charKeys)
		{
			if (mode != 2) return;
			shootVec[i] += charKeys.keyMove * Game1.frameTime * 750f;
			const float topC = 190f;
			float botC = MapEdit.ScrollManager.screenSize.Y - 100f;
			float rightC = MapEdit.ScrollManager.screenSize.X - 100f;
			const float leftC = 100f;
			if (shootVec[i].Y > botC) shootVec[i].Y = botC;
			if (shootVec[i].Y < topC) shootVec[i].Y = topC;
			if (shootVec[i].X > rightC) shootVec[i].X = rightC;
			if (shootVec[i].X < leftC) shootVec[i].X = leftC;

			// Firing needs the shot cooldown at or below 0, a fire key held or a pending network
			// shot, and state 0. The fly-in and the death handling in HitCharacter set state 1, so
			// they block firing.
			if ((Game1.character[i].shottyFrame <= 0f && (charKeys.keyHoldX || charKeys.keyHoldY || netShoot[i] > 0f)) && Game1.character[i].state == 0) {
				Game1.character[i].shottyFrame = 0.5f;
				Game1.character[i].cAnim.SetAnimation("shoot", true);
				Game1.character[i].cAnim.frame = 1.9f;
				Game1.character[i].cAnim.key = 1;

				// Flagged only in a net session so SendShootVecs reports the shot once.
				if (NetSession.IsHost() || NetSession.IsClient()) {
					netShootWrite[i] = true;
				}

				if (Game1.character[i].weapon == -1) {
					Game1.character[i].SetWeapon(Game1.weapons.GetWeapon("flintlock"), -1, -1, -1);
				}
				Game1.character[i].weapammo = 50;
				Game1.character[i].weaphealth = 50;
				Game1.character[i].face = 1;
				// Converts the crosshair to a world point. Screen Y becomes depth via 1200 minus
				// the real Y, at a fixed height of 1200 for the effects.
				Vector2 realLoc = MapEdit.ScrollManager.GetRealLoc(shootVec[i], 0f);
				Vector3 vLoc = new Vector3(realLoc.X, 1200f, 1200f-realLoc.Y);
				for (int j=0; j<10; j++) {
					Game1.pMan.AddParticle(ParticleCatalog.WOOSH, vLoc, Rand.GetRandomVec3(-1f, 1f, 0f, 0f, -1f, 1f) * 700f + new Vector3(shootVec[i].X-80f, 0f, 600f-shootVec[i].Y) * 0.5f, Rand.GetRandomFloat(1f, 2f), 0f, 0, 0);
				}
				for (int j=0; j<2; j++) {
					Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, vLoc + Rand.GetRandomVec3(-1f, 1f, 0f, 0f, -1f, 1f) * 20f, Rand.GetRandomVec3(-1f, 1f, 0f, 0f, -1f, 1f) * 50f + new Vector3(shootVec[i].X-80f, 0f, 600f-shootVec[i].Y) * 0.1f, Rand.GetRandomFloat(0.1f, 2f), 0f, 0, 0);
				}
				Game1.pMan.AddParticle(ParticleCatalog.HIT, vLoc, new Vector3(1f, 0f, 0f), 0f, 0f, 1, i);

				// Weapon particles of type 5 near the shot are destroyed. The hit area is ±90 on X
				// and -90..150 on the difference of (Y - Z) values.
				for (int j = 0; j < Game1.pMan.particle.Length; j++) {
					if (!Game1.pMan.particle[j].exists) continue;
					int type = Game1.pMan.particle[j].type;
					const int weaponType = 5;
					if (type == weaponType) {
						bool inRangeX = Game1.pMan.particle[j].loc.X > vLoc.X - 90f && Game1.pMan.particle[j].loc.X < vLoc.X + 90f;
						if (inRangeX) {
							bool inRangeY = Game1.pMan.particle[j].loc.Y - Game1.pMan.particle[j].loc.Z - (vLoc.Y - vLoc.Z) > -90f && Game1.pMan.particle[j].loc.Y - Game1.pMan.particle[j].loc.Z - (vLoc.Y - vLoc.Z) < 150f;
							if (inRangeY) {
								SmashWeapon(j);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The particle's flags select its weapon catalog entry. Each positive break bit spawns a
		/// fragment using that value minus 1, credited to the particle's owner, then smoke is added
		/// and the particle is removed.
		/// </summary>
		private void SmashWeapon(int w)
		{
			for (int i=0; i<Game1.weapons.catalog[Game1.pMan.particle[w].flags].breakBit.Length; i++) {
				if (Game1.weapons.catalog[Game1.pMan.particle[w].flags].breakBit[i] > 0) {
					Game1.pMan.AddParticle(ParticleCatalog.SMASH_BIT, Game1.pMan.particle[w].loc, Rand.GetRandomVec3(-500f, 200f, -200f, 200f, 100f, 1100f), 0f, Rand.GetRandomFloat(0f, 6.28f), Game1.weapons.catalog[Game1.pMan.particle[w].flags].breakBit[i] - 1, Game1.pMan.particle[w].owner);
				}
			}
			Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, Game1.pMan.particle[w].loc, default(Vector3), 5f, Rand.GetRandomFloat(0f, 6.28f), 0, Game1.pMan.particle[w].owner);
			Game1.pMan.particle[w].exists = false;
		}
		
		internal override bool GetNoBarriers()
		{
			return true;
		}

		internal override void SetTints()
		{
			// Background tint scales by 1 - bossAlpha, reaching black when the boss darkness is
			// full.
			Game1.Map().bgR *= 1f - bossAlpha;
			Game1.Map().bgG *= 1f - bossAlpha;
			Game1.Map().bgB *= 1f - bossAlpha;
		}

		internal override float GetCeilingHeight()
		{
			// During the fly-in the ceiling rises from 0 to 200 at frame 2, meeting the fixed 200
			// used afterwards.
			if (this.mode == 0) {
				return frame * 100f;
			}
			return 200f;
		}

		public override void Update()
		{
			switch (mode) {
			case 0:
			case 2:
				for (int j=0; j<4; j++) {
					// Fixed perches in a diagonal line: slot 0 gets (3590, 680, 0) and slot 3 gets
					// (3740, 596, 0).
					dLoc[j] = new Vector3((float)(3750 + j * 50), (float)(600 - j * 28), 0f);
					dLoc[j] += new Vector3(-160f, 80f, 0f);
				}
				break;
			}

			// Only a living character with definition 42 counts as the boss here. It gates shark
			// spawning below.
			bool bossAlive = false;
			for (int i = 4; i < Game1.character.Length; i++) {
				if (Game1.character[i].exists && Game1.character[i].hp > 0f && Game1.character[i].defIdx == 42) {
					bossAlive = true;
					break;
				}
			}
			// Transition 3 or 10 starts the fly-out. The mode check keeps Outit from re-capturing
			// origins on every later frame.
			if ((Game1.map.transMgr.trans == 3 || Game1.map.transMgr.trans == 10) && this.mode != 1) {
				if (Game1.map.transMgr.trans == 10) Game1.map.ClearClear();
				Outit();
			}
			switch (this.mode) {
			case 0:
				this.frame += Game1.frameTime;
				for (int i = 0; i < 4; i++) {
					if (Game1.character[i].exists) {
						// Linear move from origin to perch over two seconds, plus a sine arc on Z
						// that peaks at 600 when frame is 1.
						Game1.character[i].loc = (dLoc[i] - this.charOrigVec[i]) * (this.frame / 2f) + this.charOrigVec[i];
						Game1.character[i].loc.Z = Game1.character[i].loc.Z + ((float)Math.Sin((double)(frame / 2f * MathHelper.Pi)) * 600f);
					}
				}
				// Landing sets state 0, which SetKeys requires before a character may shoot.
				if (this.frame > 2f) {
					this.mode = 2;
					for (int i = 0; i < 4; i++) {
						if (Game1.character[i].exists) {
							Game1.character[i].cAnim.SetAnimation("land", true);
							Game1.character[i].state = 0;
						}
					}
				}
				break;
			case 2:
				this.frame += Game1.frameTime;
				bool godzillaAlive = false;
				// Checks every slot, players included, for a living godzilla-flagged character.
				// Music, weather and bossAlpha follow it.
				for (int j = 0; j < Game1.character.Length; j++) {
					if (Game1.character[j].exists && Game1.character[j].godzilla && Game1.character[j].hp > 0f) {
						godzillaAlive = true;
					}
				}
				if (godzillaAlive) {
					sfx.Music.SetMusic(5);
				}
				if (godzillaAlive) {
					Game1.Map().weatherMgr.rainMgr.active = true;
					Game1.Map().weatherMgr.thunderMgr.active = true;
					if (bossAlpha < 1f) {
						bossAlpha += Game1.frameTime * 0.5f;
						if (bossAlpha > 1f) bossAlpha = 1f;
					}
				} else {
					Game1.Map().weatherMgr.rainMgr.active = false;
					Game1.Map().weatherMgr.thunderMgr.active = false;
					if (bossAlpha > 0f) {
						bossAlpha -= Game1.frameTime * 0.25f;
						if (bossAlpha < 0f) bossAlpha = 0f;
					}
				}
				for (int k = 0; k < 4; k++) {
					if (Game1.character[k].exists) {
						// Play pins X and Y to the perch and leaves Z free, so hits that change
						// trajectory or height still move the character.
						Game1.character[k].loc.X = dLoc[k].X;
						Game1.character[k].loc.Y = dLoc[k].Y;
					}
					if (netShoot[k] > 0f) {
						netShoot[k] -= Game1.frameTime;
					}
				}
				for (int j = 4; j < Game1.character.Length; j++) {
					// An enemy using the spring animation inside X 3400–3700 and Z 100–700 has
					// reached the players and hits every slot. The damage is 25, or 50 if it can
					// be sploded. HitCharacter skips slots that do not exist.
					if (Game1.character[j].exists && Game1.character[j].loc.X > 3400f && Game1.character[j].loc.X < 3700f && Game1.character[j].loc.Z > 100f && Game1.character[j].loc.Z < 700f && Game1.character[j].cAnim.animName == "spring") {
						float dmg = 25f;
						if (Game1.character[j].cAnim.canFSplode) {
							dmg = 50f;
							Character character = Game1.character[j];
							character.cAnim.SetAnimation("fsploded");
							if (Game1.map.specialModeMgr.IsReverseBrooms()) {
								character.face = 1;
							} else {
								character.face = 0;
							}
							// Runs the current key's triggers and script immediately after
							// switching animation, then moves the key past the one just run.
							character.charTrigs.UpdateTrigs(character.loc, 0.8f, character.face, Game1.charDef[character.defIdx].GetAnimation(character.cAnim.anim).keyFrame[character.cAnim.key].frameRef, character, character.ID);
							character.charScript.DoScript(Game1.charDef[character.defIdx].GetAnimation(character.cAnim.anim).keyFrame[character.cAnim.key], character);
							character.cAnim.key++;
							character.ethereal = true;
						} else {
							Game1.character[j].cAnim.SetAnimation("bite", true);
							Game1.character[j].traj.X = 0f;
						}
						QuakeManager.SetQuake(0.5f);
						Game1.character[j].slow = 0.1f;
						for (int k = 0; k < 4; k++) {
							this.HitCharacter(k, j, dmg);
						}
						Sound.PlaySnd(Sound.Category.FX, "hit");
					}
				}
				for (int j = 4; j < Game1.pMan.particle.Length; j++) {
					// Thrown weapon particles with an owner inside X 3500–3700 and Z 100–700 deal
					// 25 to each slot, credited to the owner, and are then smashed.
					if ((Game1.pMan.particle[j].exists && Game1.pMan.particle[j].loc.X > 3500f && Game1.pMan.particle[j].loc.X < 3700f && Game1.pMan.particle[j].loc.Z > 100f && Game1.pMan.particle[j].loc.Z < 700f) && Game1.pMan.particle[j].type == ParticleCatalog.WEAPON && Game1.pMan.particle[j].owner > -1) {
						QuakeManager.SetQuake(0.5f);
						for (int k = 0; k < 4; k++) {
							if (Game1.character[k].exists) {
								this.HitCharacter(k, Game1.pMan.particle[j].owner, 25f);
							}
						}
						Sound.PlaySnd(Sound.Category.FX, "hit");
						this.SmashWeapon(j);
					}
				}
				bool bossFound = false;
				// Starts at 1 so that, with no boss found, the health test below fails.
				float bossHealth = 1f;
				int minionCount = 0;
				for (int k = 4; k < Game1.character.Length; k++) {
					if (Game1.character[k].exists && Game1.character[k].godzilla) {
						if (Game1.character[k].defIdx == 42) {
							bossFound = true;
							bossHealth = Game1.character[k].hp / Game1.character[k].GetMaxHP();
						} else {
							minionCount++;
						}
					}
				}
				// Tentacles spawn only while the boss is between 0 and 75% health and other
				// godzilla characters are fewer than twice softHeroCount. For example,
				// softHeroCount 2 allows spawning while there are up to 3 of them.
				if (bossFound && bossHealth < 0.75f && bossHealth > 0f && (float)minionCount < Game1.player.softHeroCount * 2f) {
					this.tentacleFrame += Game1.frameTime;
					if (this.tentacleFrame > 1f) {
						// The next spawn normally comes 1–2 s later. A 10% chance, or an extra 30%
						// chance below half health, sets the timer to 0.9 for a follow-up 0.1 s
						// later.
						this.tentacleFrame -= Rand.GetRandomFloat(1f, 2f);
						if (Rand.CoinToss(0.1f)) {
							this.tentacleFrame = 0.9f;
						}
						if (bossHealth < 0.5f && Rand.CoinToss(0.3f)) {
							this.tentacleFrame = 0.9f;
						}
						Sound.PlaySnd(Sound.Category.FX, "splash");
						int tentacleIdx = Bucket.MakeMonster("tentacle", new Vector3(Rand.GetRandomFloat(4000f, 4500f), 1100f, 0f), null);
						if (tentacleIdx > -1) {
							Game1.character[tentacleIdx].cAnim.SetAnimation("idle");
							Game1.character[tentacleIdx].face = 0;
							// Godzilla-flagged with 1 HP, so each tentacle counts as a minion in
							// the cap above.
							Game1.character[tentacleIdx].godzilla = true;
							Game1.character[tentacleIdx].godzillaInFrame = 0f;
							Game1.character[tentacleIdx].godzillaDieFrame = 0f;
							Game1.character[tentacleIdx].hp = 1f;
						}
					}
				}
				break;
			case 1:
				this.outFrame += Game1.frameTime;
				this.frame += Game1.frameTime;
				float outProgress = this.outFrame;
				// outFrame is capped at 2 so characters stay at the fly-out target. frame keeps
				// running for the draw fades.
				if (outProgress > 2f) {
					outProgress = 2f;
				}
				for (int j = 0; j < 4; j++) {
					if (Game1.character[j].exists) {
						Game1.character[j].loc = (dLoc[j] - this.charOrigVec[j]) * (outProgress / 2f) + this.charOrigVec[j];
						Game1.character[j].loc.Z = Game1.character[j].loc.Z + ((float)Math.Sin((double)(outProgress / 2f * MathHelper.Pi)) * 600f);
					}
				}
				break;
			}
			// Actors with bIdx above -1 scroll left at 90 px per second and wrap by +8000 once
			// they pass -1000.
			for (int j = 0; j < Game1.actorMgr.actor.Length; j++) {
				if (Game1.actorMgr.actor[j].exists && Game1.actorMgr.actor[j].bIdx > -1) {
					Game1.actorMgr.actor[j].loc.X = Game1.actorMgr.actor[j].loc.X - Game1.frameTime * 90f;
					if (Game1.actorMgr.actor[j].loc.X < -1000f) {
						Game1.actorMgr.actor[j].loc.X = Game1.actorMgr.actor[j].loc.X + 8000f;
					}
				}
			}
			for (int j = 0; j < 3; j++) {
				// Layers 0 and 2 scroll the same way, and layer 1 stays still. With the boss
				// alive, the wrap of segment 0 in each scrolled layer spawns a shark, up to two
				// per wrap cycle of about 89 seconds (8000 / 90).
				if (j != 1) {
					MapEdit.map.Layer layer = Game1.Map().layer[j];
					for (int k = 0; k < layer.seg.Length; k++) {
						MapEdit.map.Seg seg = layer.seg[k];
						if (seg != null) {
							seg.loc.X = seg.loc.X - Game1.frameTime * 90f;
							if (seg.loc.X < -1000f) {
								seg.loc.X = seg.loc.X + 8000f;
								if (bossAlive && k == 0) {
									Bucket.MakeMonster("nurseshark");
								}
							}
						}
					}
				}
			}
			base.Update();
		}

		/// <summary>
		/// t is the target slot and i the attacker. Targets already below 0 HP are ignored. The 0.5
		/// shot cooldown delays the target's next shot in SetKeys. A kill switches to the death
		/// animation and state 1 and launches the character upward with a Z trajectory of 300.
		/// </summary>
		private void HitCharacter(int t, int i, float dmg)
		{
			if (Game1.character[t].exists && Game1.character[t].hp >= 0f) {
				Game1.character[t].cAnim.SetAnimation("hit", true);
				Game1.character[t].slow = 0.1f;
				Game1.character[t].Damage(dmg, Game1.character[i], 50f);
				Game1.character[t].shottyFrame = 0.5f;
				if (Game1.character[t].hp < 0f) {
					Game1.character[t].charVox.Die();
					Game1.character[t].cAnim.SetAnimation("jhit");
					Game1.character[t].state = 1;
					Game1.character[t].traj = new Vector3(0f, 0f, 300f);
				}
			}
		}

		internal override bool CanPotato()
		{
			return false;
		}

		/// <summary>
		/// Deals 35 to each existing player slot, credited to the given owner.
		/// </summary>
		internal void TentacleWhip(int owner)
		{
			for (int i = 0; i < 4; i++) {
				if (Game1.character[i].exists) {
					this.HitCharacter(i, owner, 35f);
				}
			}
		}
	}
}
