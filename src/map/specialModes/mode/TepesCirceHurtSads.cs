/*
 * Scripts a fight scene between the characters defined as circe and tepes, stepping through modes
 * 0, 2, 1, 4. In mode 0 it watches hp: circe below a quarter starts the scene, and tepes below
 * half is set back to 55% while circe idles or runs. In mode 2 tepes walks to circe as the camera
 * eases to her. In mode 1 the camera follows tepes until a grab links the two. When the view
 * passes Y -500, UpdateScroll switches to mode 4, which eases back and removes both.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CharlieWin.netplay;
using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode {
	//fight scene
	public class TepesCirceHurtSads : SpecialMode {
		/// <summary>
		/// Slots of the last existing matches; Init leaves them unchanged if none match.
		/// </summary>
		int circeIdx, tepesIdx;
		Vector3 tepesStartVec, tepesEndVec;
		Vector2 trueOrigVec; float trueOrigZoom;
		public override void Init() {
			for (int i = 0; i < Game1.character.Length; i++) {
				if (Game1.character[i].exists) switch (Game1.character[i].monsterDef) {
					case "circe":
					case "circe2":
						circeIdx = i;
						break;
					case "tepes":
					case "tepes2":
						tepesIdx = i;
						break;
				}
			}
			mode = 0;
			base.Init();
		}
		/// <summary>
		/// ClientNetReceive reads these in the same order before the base data, so both must stay
		/// in step.
		/// </summary>
		internal override bool HostNetSend(PacketWriter writer) { NetPacker.WriteVec3(writer, tepesStartVec); NetPacker.WriteVec3(writer, tepesEndVec);
			NetPacker.WriteVec2(writer, trueOrigVec); writer.Write(trueOrigZoom); NetPacker.WriteVec2(writer, origVec); NetPacker.WriteVec2(writer, destVec);
			writer.Write(origZoom); writer.Write(destZoom);
			return base.HostNetSend(writer); }
		internal override void ClientNetReceive(PacketReader reader) { tepesStartVec = NetPacker.ReadVec3(reader); tepesEndVec = NetPacker.ReadVec3(reader);
			trueOrigVec = NetPacker.ReadVec2(reader); trueOrigZoom = reader.ReadSingle(); origVec = NetPacker.ReadVec2(reader); destVec = NetPacker.ReadVec2(reader);
			origZoom = reader.ReadSingle(); destZoom = reader.ReadSingle();
			base.ClientNetReceive(reader); }
		public override int GetCharMove(int ID) { if (mode == 2 || mode == 1 || mode == 4) return 3; return 0; }
		internal override void UpdateScroll() {
			if (mode == 2) {
				// Eases to 100 above circe at zoom -8 over 5, weighted by Trig.GetCosProg(frame /
				// 5), then holds.
				destVec.X = Game1.character[circeIdx].loc.X; destVec.Y = Game1.character[circeIdx].loc.Y - 100; destZoom = -8;
				if (frame < 5) {
					MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg(frame / 5);
					MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg(frame / 5);
					MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 5);
				} else { MapEdit.ScrollManager.scroll = destVec; MapEdit.ScrollManager.zoom = destZoom; }
			}
			if (mode == 1) {
				// Follows tepes including his height Z, at zoom -10, easing over 2.
				destVec.X = Game1.character[tepesIdx].loc.X; destVec.Y = Game1.character[tepesIdx].loc.Y - 100 - Game1.character[tepesIdx].loc.Z; destZoom = -10;
				//dirty hack!
				if (destVec.X < 700) destVec.X = 700;
				if (frame < 2) {
					MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg(frame / 2);
					MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg(frame / 2);
					MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2);
				} else { MapEdit.ScrollManager.scroll = destVec; MapEdit.ScrollManager.zoom = destZoom; }
				// Mode 1 ends here rather than in Update: the scene flags "tepes" and the pan is
				// turned to run from the current target back to trueOrigVec.
				if (MapEdit.ScrollManager.scroll.Y < -500) {
					Game1.map.mapScript.KillBucket();
					Game1.map.mapScript.SetFlag("tepes");
					mode = 4; frame = 0; origVec = destVec; origZoom = destZoom; destVec = trueOrigVec; destZoom = trueOrigZoom;
				}
			}
			if (mode == 4 && frame < 3) {
				MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg(frame / 3);
				MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg(frame / 3);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 3);
			}
			base.UpdateScroll();
		}
		internal override bool GetBlockAI() { if (mode == 2 || mode == 1) return true; return false; }
		internal override bool GetCinemaBars() { if (mode == 2 || mode == 1) return true; return false; }
		internal override bool GetHideHUD() { if (mode == 2 || mode == 1) return true; return false; }
		public override void Update() {
			switch (mode) {
				case 0:
					// The camera start is saved twice: as the pan origin and in
					// trueOrigVec/trueOrigZoom for the final return.
					if (Game1.character[circeIdx].hp < Game1.character[circeIdx].GetMaxHP() / 4) {
						mode = 2;
						frame = 0;
						origVec = MapEdit.ScrollManager.scroll;
						origZoom = MapEdit.ScrollManager.zoom;
						trueOrigVec = origVec;
						trueOrigZoom = origZoom;
						tepesStartVec = Game1.character[tepesIdx].loc;
						tepesEndVec = Game1.character[circeIdx].loc + new Vector3((Game1.character[circeIdx].face == 1 ? 1 : -1) * 300, 0, 0);
						tepesStartVec.Z = 0; tepesEndVec.Z = 0;
						Music.SetMusic(-1);
					}
					if (Game1.character[tepesIdx].hp < Game1.character[tepesIdx].GetMaxHP() / 2) {
						//block tepes death animation
						if (Game1.character[tepesIdx].hp < Game1.character[tepesIdx].GetMaxHP() / 4) Game1.character[tepesIdx].hp = Game1.character[tepesIdx].GetMaxHP() / 4;
						// The heal animation keeps this from repeating until circe is back in idle
						// or run.
						switch (Game1.character[circeIdx].cAnim.animName) { case "idle": case "run":
							Game1.character[circeIdx].cAnim.SetAnimation("heal");
							Game1.character[tepesIdx].hp = Game1.character[tepesIdx].GetMaxHP() * 0.55f;
							Game1.pMan.AddParticle(ParticleCatalog.EVIL_HEAL_AURA, new Vector3(), new Vector3(), 20, 0, -1, tepesIdx);
							break;
						}
					}
					break;
				case 2:
					frame += Game1.frameTime;
					//gently nudge
					tepesEndVec = Game1.character[circeIdx].loc + new Vector3((Game1.character[circeIdx].face == 1 ? 1 : -1) * 200, 2, 0);
					tepesEndVec.Z = 0;
					string animName;
					switch (animName = Game1.character[circeIdx].cAnim.animName) { case "hurt": break;
						default: Game1.character[circeIdx].cAnim.SetAnimation("hurt"); break;
					}
					// speed is the travel time at 200 units per frame. A distance of 600 gives 3,
					// so at frame 1.5 mlip is 0.5; a zero distance gives infinity, clamped to 1.
					Vector3 diff = tepesEndVec - tepesStartVec;
					float length = diff.Length();
					float speed = length / 200;
					float mlip = frame / speed;
					if (mlip > 1) mlip = 1;
					Game1.character[tepesIdx].loc = tepesStartVec + (tepesEndVec - tepesStartVec) * mlip;
					if (tepesEndVec.X > tepesStartVec.X) Game1.character[tepesIdx].charKeys.keyRight = true;
					else Game1.character[tepesIdx].charKeys.keyLeft = true;
					// Mode 1 starts only after both frame 5 (the camera ease) and arrival; origVec
					// takes mode 2's target.
					if (frame >= 5 && mlip == 1) {
						origVec = destVec;
						origZoom = destZoom;
						mode = 1;
						if (Game1.character[tepesIdx].loc.X > Game1.character[circeIdx].loc.X) Game1.character[tepesIdx].face = 0;
						else Game1.character[tepesIdx].face = 1;
						frame = 0;
						Game1.character[tepesIdx].cAnim.SetAnimation("sads");
					}
					Game1.character[tepesIdx].ethereal = true;
					Game1.character[circeIdx].ethereal = true; //don't go inside her!
					break;
				case 1:
					frame += Game1.frameTime;
					//grab (for that brief moment before she kills him haha)
					if (Game1.character[tepesIdx].grabbing != circeIdx && Game1.character[circeIdx].grabbedBy != tepesIdx) { //run once per grab state, or at the killing frame only--basically once!
						// Scans the part list of tepes's current keyframe and links the grab once
						// a part has index 1009.
						xCharEdit.Character.Animation anim = Game1.charDef[Game1.character[tepesIdx].defIdx].GetAnimation(Game1.character[tepesIdx].cAnim.anim);
						int frameRef = anim.keyFrame[Game1.character[tepesIdx].cAnim.key].frameRef;
						xCharEdit.Character.Frame fra = Game1.charDef[Game1.character[tepesIdx].defIdx].GetFrame(frameRef);
						for (int i = 0; i < fra.GetPartArray().Length; i++) { //cool grab check hehe
							if (fra.part[i].idx == 1009) { //hand?
								Game1.character[tepesIdx].grabbing = circeIdx;
								Game1.character[circeIdx].grabbedBy = tepesIdx;
							}
						}
					}
					Game1.character[tepesIdx].ethereal = true;
					Game1.character[circeIdx].ethereal = true; //don't go inside her!
					break;
				case 4:
					Game1.character[tepesIdx].ethereal = true;
					Game1.character[circeIdx].ethereal = true; //don't go inside her!
					frame += Game1.frameTime;
					// After 3, matching the return pan, both characters are removed.
					if (frame > 3) {
						Game1.character[circeIdx].exists = false;
						Game1.character[tepesIdx].exists = false;
						Kill();
					}
					break;
			}
			//hack
			if (Game1.character[tepesIdx].hp < Game1.character[tepesIdx].GetMaxHP() / 4) Game1.character[tepesIdx].hp = Game1.character[tepesIdx].GetMaxHP() / 4;
			// Neither character ends any Update below a quarter of max hp.
			if (Game1.character[circeIdx].hp < Game1.character[circeIdx].GetMaxHP() / 4) Game1.character[circeIdx].hp = Game1.character[circeIdx].GetMaxHP() / 4;
			base.Update();
		}
	}
}
