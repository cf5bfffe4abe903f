/*
 * Turns trigger parts of a character's animation frame into game effects. A frame part with idx
 * 1000 or more acts as a trigger, and idx minus 1000 selects what it does. UpdateGrabbedLoc uses
 * these parts to pin and animate the character held in Game1.character[c.grabbing]. UpdateTrigs
 * uses them to spawn particles, sounds, quakes, thrown items, body parts and damage, and it routes
 * networked triggers through NetSession. Both map a part's frame location to world space by
 * scaling X, turning negated Y into Z, mirroring X for face 1, and first enlarging the scale by
 * any giant buff; UpdatePods runs a separate pod timer in this object's fields.
 */
using System;
using Microsoft.Xna.Framework;
using xCharEdit.Character;
using CharlieWin;
using CharlieWin.draw;
using CharlieWin.map;
using CharlieWin.map.bucket;
using CharlieWin.sfx;
using MapEdit;
using CharlieWin.netplay;
using CharlieWin.particles;
using CharlieWin.map.specialModes.mode;

namespace CharlieWin.character
{
	/// <summary>
	/// Per-character trigger helper holding the throw flag used when a weapon is released and the
	/// pod timer fields that UpdatePods advances.
	/// </summary>
	public class CharTrigs
	{
		/// <summary>
		/// When set, forces the held weapon or body part to be thrown rather than swung in the
		/// trigger-6 release logic. The owner sends it with the queued trigger, and a non-owner
		/// overwrites it from the received trigger.
		/// </summary>
		public bool strongthrow = false;
		
		public Vector2 podLoc = new Vector2();
		/// <summary>
		/// Timer advanced by UpdatePods. It counts down toward the next pod pick while podBit is
		/// negative, counts up after a pick, and counts down from at most 1 to 0 once hp is below
		/// zero.
		/// </summary>
		public float podFrame=0;
		/// <summary>
		/// Set when a pod is picked: zero for defIdx 43, otherwise max HP divided by a random
		/// factor from 10 to 20, e.g. 300 / 15 = 20.
		/// </summary>
		public float podHP = 0;
		/// <summary>
		/// A negative value means no pod is chosen and UpdatePods is counting down. The int default
		/// of 0 means a new instance starts in the counting-up branch.
		/// </summary>
		public int podBit;
		public float podRotation = 0;
		public float podScale;
		
		/// <summary>
		/// Finds where the grabbed character's own anchor part sits in its current keyframe, so the
		/// grabber can subtract it and make that point land on the trigger. It reads part idx 1007
		/// from the frame referenced by the grabbed character's current animation key, scales X,
		/// and negates Y into Z. X is mirrored when face is 0, e.g. X 20 at scale 2 gives +40, or
		/// -40 for face 0. A later matching part overwrites an earlier one, and with no match the
		/// offset stays zero.
		/// </summary>
		private Vector3 GetOffset(Character c, float scale, int face)
		{
			CharDef d = Game1.charDef[Game1.character[c.grabbing].defIdx];
			// Resolves animation, then current keyframe, then frame reference, all for the grabbed
			// character rather than for c.
			Frame f = d.GetFrame(d.GetAnimation(Game1.character[c.grabbing].cAnim.anim).keyFrame[Game1.character[c.grabbing].cAnim.key].frameRef);
			Vector3 offset = new Vector3();
			for (int j=0;j<f.GetPartArray().Length;j++)
			{
				if (f.part[j].idx-1000 == 7)
				{
					offset = new Vector3(f.part[j].location.X*scale, 0,f.part[j].location.Y*-scale);
					if (face==0)
					{
						offset.X-=(f.part[j].location.X*scale)*2;
					}
				}
			}
			return offset;
		}

		/// <summary>
		/// Pins the character held by c to a trigger part of c's frame frameIdx. For each part with
		/// idx 1000 or more it computes the world point, blends it toward the next keyframe when
		/// possible, and for the recognized values sets the held character's animation, facing,
		/// position, air state and a zero trajectory. If no part matched a handled value, the hold
		/// ends and the held character is released. c.grabbing must index a character on entry, and
		/// ID is not read here.
		/// </summary>
		public void UpdateGrabbedLoc(Vector3 loc, float scale, int face, int frameIdx, Character c, int ID)
		{
			// Each giant level adds 0.30 to the scale, e.g. base 1 with giant 2 gives 1.6, so
			// anchor points follow the enlarged character.
			if (c.buffs.giant > 0) {
				scale += c.buffs.giant * 0.30f;
			}
			CharDef d = Game1.charDef[c.defIdx];
			Frame f = d.GetFrame(frameIdx);
			Animation anim = Game1.charDef[c.defIdx].GetAnimation(c.cAnim.anim);
			bool foundValidTrig = false;
			for (int j=0;j<f.GetPartArray().Length;j++)
			{
				// Parts with idx below 1000 carry no grab trigger and are passed over.
				if (f.part[j].idx < 1000)
				{
				} else {
					// X stays X, frame Y becomes negated Z, and world Y is taken from loc. For
					// face 1, subtracting twice the scaled X mirrors it, so X 30 at scale 2 gives
					// -60 relative to loc instead of +60.
					Vector3 newLoc = new Vector3(f.part[j].location.X*scale, 0,f.part[j].location.Y*-scale)+loc;
					if (face==1)
					{
						newLoc.X-=(f.part[j].location.X*scale)*2;
					}
					bool flipped = false;
					// flipped is true when facing and part flip agree (face 0 with flip 0, or face
					// 1 with flip 1); the held character then faces 1, otherwise 0.
					if ((face==0 && f.part[j].flip==0)||(face==1&&f.part[j].flip==1)) { flipped = true; }
					// Blending happens only when a next key exists and neither the character nor
					// the whole game is slowed; otherwise the unblended point is used.
					if (c.cAnim.nextKey > -1 && c.slow <= 0 && Game1.slowTime <= 0)
					{
						Frame nextFrame = Game1.charDef[c.defIdx].GetFrame(anim.keyFrame[c.cAnim.nextKey].frameRef);
						if (Frame.CanLerp( f, nextFrame, j ))
						{
							// Fraction of the current key already played, used as the blend
							// weight; e.g. frame 0.05 of a 0.2 duration gives 0.25.
							float C2 = (c.cAnim.frame)/anim.keyFrame[c.cAnim.key].duration;
							Vector2 newLoc2 = f.part[j].location;
							Vector2 oldLoc2 = nextFrame.part[j].location;
							float o = f.part[j].rotation;
							float o2 = nextFrame.part[j].rotation;
							// Both source locations are mirrored for face 1 before blending, so
							// the blended result follows the same mirroring as the unblended
							// point.
							if (face == 1) { o = -o; o2 = -o2; newLoc2.X -= ( f.part[j].location.X )*2; oldLoc2.X -= (nextFrame.part[j].location.X)*2; }
							Vector2 lerpLoc = Frame.LerpLoc(newLoc2,oldLoc2,C2)*scale;
							// The blended point replaces newLoc outright, using the same
							// negated-Y-into-Z mapping and the same loc origin.
							newLoc = new Vector3(lerpLoc.X,0,-lerpLoc.Y)+loc;
						}
					}

					int bodyPartIdx = f.part[j].idx-1000;
					
					// Every handled case subtracts GetOffset so the held character's anchor part
					// lands on this trigger. Each also sets air state and zeroes the trajectory,
					// so the held character carries no momentum while it follows the grabber.
					switch (bodyPartIdx)
					{
						case 8:
							// The animation is left alone when it is already one of the two
							// grabbed-hit animations, so a running hit reaction is not restarted
							// on every update.
							if (Game1.character[c.grabbing].cAnim.animName != "jhitgrabbed" && Game1.character[c.grabbing].cAnim.animName != "jgrabbedhit")
							{
								Game1.character[c.grabbing].cAnim.SetAnimation("jhitgrabbed");
							}
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							break;
						case 93:
							Game1.character[c.grabbing].cAnim.SetAnimation("heartripped");
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							break;
						case 99:
							Game1.character[c.grabbing].cAnim.SetAnimation("jdecapgrabbed");
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							break;
						case 100:
							Game1.character[c.grabbing].cAnim.SetAnimation("biteride");
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							// Case 100 turns the held character around and inverts the local face
							// before GetOffset. Because face is a parameter read by later
							// iterations, the inverted value stays in effect for the remaining
							// parts of this frame.
							Game1.character[c.grabbing].face = 1-Game1.character[c.grabbing].face;
							face = 1-face;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							break;
						case 104:
							// The weapon-holding variant is chosen when the held character carries
							// a weapon (weapon above -1).
							if (Game1.character[c.grabbing].weapon > -1)
							{
								Game1.character[c.grabbing].cAnim.SetAnimation("grabstompw");
							} else {
								Game1.character[c.grabbing].cAnim.SetAnimation("grabstomp");
							}
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							break;
						case 9:
							Game1.character[c.grabbing].cAnim.SetAnimation("jmidgrabbed");
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							break;
						case 10:
							Game1.character[c.grabbing].cAnim.SetAnimation("jfallgrabbed");
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							break;
						case 60:
							// An attack variant that is already running is kept instead of being
							// reset to the base ride animation.
							if (Game1.character[c.grabbing].cAnim.animName != "rideatk")
							{
								Game1.character[c.grabbing].cAnim.SetAnimation("ride");
							}
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							// Cases 60 to 63 set facing from flipped and invert it only after
							// placement. GetOffset depends only on the face argument, so the
							// inversion does not move the anchor.
							Game1.character[c.grabbing].face = 1-Game1.character[c.grabbing].face;
							break;
						case 61:
							Game1.character[c.grabbing].cAnim.SetAnimation("barrow");
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							Game1.character[c.grabbing].face = 1-Game1.character[c.grabbing].face;
							break;
						case 62:
							Game1.character[c.grabbing].cAnim.SetAnimation("voxride");
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							Game1.character[c.grabbing].face = 1-Game1.character[c.grabbing].face;
							break;
						case 63:
							if (Game1.character[c.grabbing].cAnim.animName != "robotopatk")
							{
								Game1.character[c.grabbing].cAnim.SetAnimation("robotop");
							}
							foundValidTrig = true;
							Game1.character[c.grabbing].face = flipped?1:0;
							Game1.character[c.grabbing].loc = newLoc-GetOffset(c,scale,face);
							Game1.character[c.grabbing].state = Character.STATE_AIR;
							Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
							Game1.character[c.grabbing].face = 1-Game1.character[c.grabbing].face;
							break;
					}
				}
			}
			//if character not holding, release him!
			if (!foundValidTrig)
			{
				// Both sides of the link are cleared: grabbedBy on the held character here and
				// c.grabbing at the end. The c.grabbing reset must come last because every line
				// before it indexes through c.grabbing.
				Game1.character[c.grabbing].grabbedBy = -1;
				Game1.character[c.grabbing].state = Character.STATE_AIR;
				Game1.character[c.grabbing].traj = new Vector3(0, 0, 0);
				// Maps the held animation to a free one. A grabbed hit becomes a plain hit, a
				// grabbed or ongoing fall becomes a fall with Z velocity -3000, and anything else
				// becomes the mid-air animation.
				switch (Game1.character[c.grabbing].cAnim.animName)
				{
					case "jhitgrabbed":
						Game1.character[c.grabbing].cAnim.SetAnimation("jhit");
						break;
					case "jfallgrabbed":
					case "jfall":
						Game1.character[c.grabbing].cAnim.SetAnimation("jfall");
						Game1.character[c.grabbing].traj = new Vector3(0, 0, -3000);
						break;
					default:
						Game1.character[c.grabbing].cAnim.SetAnimation("jmid");
						break;
				}
				c.grabbing = -1;
			}
		}
		
		//Update event triggers
		public void UpdateTrigs(Vector3 loc, float scale, int face, int frameIdx, Character c, int ID)
		{
			// Fires the frame's triggers as a one-shot, locally originated event, with continuous
			// and netInduced both false.
			UpdateTrigs(loc, scale, face, frameIdx, c, ID, false, false);
		}
		/// <summary>
		/// Fires the trigger parts of frame frameIdx for character c at world location loc. Each
		/// part may spawn buff particles, get a network send-or-skip decision, and then switch on
		/// idx minus 1000 to run its effect. continuous limits the pass to a fixed set of repeating
		/// triggers plus two special cases. netInduced marks a replay of a received trigger, which
		/// bypasses the non-owner skip and is not queued again. Several weapon cases return early
		/// on an empty magazine, which also stops any later parts in the frame.
		/// </summary>
		public void UpdateTrigs(Vector3 loc, float scale, int face, int frameIdx, Character c, int ID, bool continuous, bool netInduced)
		{
			if (c.buffs.giant > 0) {
				scale += c.buffs.giant * 0.30f;
			}
			CharDef d = Game1.charDef[c.defIdx];
			// An out-of-range frame index makes the call do nothing instead of failing in
			// GetFrame.
			if (frameIdx >= d.GetFrameArray().Length) return;
			Frame f = d.GetFrame(frameIdx);
			
			// Index of the single part that receives buff particles in this call, or -1 for none.
			int enhancePart = -1;
			if (c.buffs.IsEffect())
			{
				// Any active effect picks a random part, so the particles move around the body
				// from call to call.
				enhancePart = Rand.GetRandomInt(0, f.parts);
			}
			// Drunk or cursed overrides the random pick with the part that has the smallest
			// location.Y. Ties keep the earliest part because the comparison is strict.
			if (c.buffs.drunk || c.buffs.cursed)
			{
				enhancePart = 0;
				for (int j=1;j<f.parts;j++)
				{
					if (f.part[j].location.Y<f.part[enhancePart].location.Y)
					{
						enhancePart = j;
					}
				}
			}
			
			// net marks characters whose triggers this machine does not own: a remote player's
			// character (ID below 4) or, on a client, any character with ID 4 or more. Outside a
			// session both stay false, and nothing is sent or skipped.
			bool net = false;
			// Send-queue index of the most recent trigger queued in this call. It is declared
			// outside the loop so the trigger-6 weapon branch can attach weapon data to it.
			int sendTrig = -1;
			if (NetSession.IsHost() || NetSession.IsClient())
			{
				if (c.ID < 4)
				{
					Player p = Game1.gamerPlayerMap.GetPlayer(c);
					if ((p != null)&&(p.remote)) { net = true; }
				} else {
					if (NetSession.IsClient()) { net = true; }
				}
			}

			for (int j=0;j<f.parts;j++)
			{
				bool updateTrig = true;
				bool specialTrig = false;
				bool autoTrig = false;
				if (continuous)
				{
					// In continuous mode only idx 1005, 1051, 1075, 1079, 1080, 1085, 1112, 1117
					// and 1119 pass. Every other part is suppressed unless one of the two special
					// flags below applies.
					updateTrig = false;
					switch (f.part[j].idx - 1000)
					{
						case 5:
						case 51:
						case 75:
						case 79:
						case 80:
						case 85:
						case 112:
						case 117:
						case 119:
							updateTrig = true;
							break;
					}
					// idx 78 is below 1000 and would normally be skipped; here it becomes a
					// trigger except during the pickupx animation. Its switch label is written as
					// 78 - 1000 because the switch uses idx minus 1000.
					if ( f.part[j].idx == 78 && c.cAnim.animName != "pickupx" )
					{
						specialTrig = true;
					}
					// For creature 5 while alive and not in defeatedEscapingMode 2, parts with idx
					// below 3 become automatic triggers. These only emit soul fire, because
					// bodyPartIdx is later set to -1.
					if ( c.creature == 5 && c.hp > 0 && c.defeatedEscapingMode != 2 && f.part[j].idx < 3 )
					{
						autoTrig = true;
					}
				}
				
				// Buff particles are spawned before the skip check, so they appear even on parts
				// that are not triggers or whose trigger is suppressed.
				if (j == enhancePart)
				{
					Vector3 effectLoc = new Vector3(f.part[j].location.X*scale, 0,f.part[j].location.Y*-scale)+loc;
					if (face==1)
					{
						effectLoc.X-=(f.part[j].location.X*scale)*2;
					}
					// Shifts the spawn point by +10 in Y and -10 in Z relative to the part.
					effectLoc.Y += 10;
					effectLoc.Z -= 10;
					if (c.buffs.sploder)
					{
						Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, effectLoc, Rand.GetRandomVec3(-50,50,0,0,100,800), Rand.GetRandomFloat(0.5f,1), 0, 0, 0);
					}
					if (c.buffs.fire)
					{
						Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, effectLoc, Rand.GetRandomVec3(-50,50,0,0,100,800), Rand.GetRandomFloat(0.5f,1), 0, 0, 0);
					}
					if (c.buffs.eyeDrop)
					{
						Game1.pMan.AddParticle(ParticleCatalog.EYE, effectLoc, Rand.GetRandomVec3(-50,50,0,0,-50,50), Rand.GetRandomFloat(0.5f,1), 0, 0, 0);
					}
					if (c.buffs.darkFire)
					{
						Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, effectLoc, Rand.GetRandomVec3(-50,50,0,0,100,800), Rand.GetRandomFloat(0.5f,1), 0, 0, 0);
					}
					if (c.buffs.lightning)
					{
						Game1.pMan.AddParticle(ParticleCatalog.ZAP, effectLoc+Rand.GetRandomVec3(-50,50,0,0,-50,50), Rand.GetRandomVec3(-250,250,0,0,-250,250), Rand.GetRandomFloat(0.5f,2), 0, 0, 0);
					}
					if (c.buffs.electroShield)
					{
						Game1.pMan.AddParticle(ParticleCatalog.ZAP, effectLoc+Rand.GetRandomVec3(-50,50,0,0,-50,50), Rand.GetRandomVec3(-250,250,0,0,-250,250), Rand.GetRandomFloat(0.5f,2), 0, 0, 0);
						// Electro shield adds a lens flare at the part's screen position and a HIT
						// particle owned by c.ID, on top of the zap.
						Game1.lensFlareDraw.AddLensFlare(ScrollManager.GetScreenLoc(effectLoc,0), 0.7f, 0.7f, 1, 1);
						Game1.pMan.AddParticle(ParticleCatalog.HIT, effectLoc+Rand.GetRandomVec3(-150,150,0,0,0,0), Rand.GetRandomVec3(-500,500,-300,300,0,0), 0, 0, 24, c.ID);
					}
					if (c.buffs.poison)
					{
						Game1.pMan.AddParticle(ParticleCatalog.POISON, effectLoc+Rand.GetRandomVec3(-50,50,0,0,-50,50), Rand.GetRandomVec3(-50,50,0,0,50,350), Rand.GetRandomFloat(0.5f,2), 0, 0, 0);
					}
					if (c.buffs.drunk)
					{
						Game1.pMan.AddParticle(ParticleCatalog.BUBBLE, effectLoc+Rand.GetRandomVec3(-50,50,0,0,50,200), Rand.GetRandomVec3(-50,50,0,0,50,350), Rand.GetRandomFloat(0.5f,2), 0, 0, 0);
					}
					if (c.buffs.jammin)
					{
						Game1.pMan.AddParticle(ParticleCatalog.MUSIC_NOTE, effectLoc+Rand.GetRandomVec3(-50,50,0,0,-50,50), Rand.GetRandomVec3(-150,150,0,50,-150,350), Rand.GetRandomFloat(0.5f,5), 0, 0, 0);
					}
					if (c.buffs.acid)
					{
						Game1.pMan.AddParticle(ParticleCatalog.ACID, effectLoc+Rand.GetRandomVec3(-50,50,0,0,-50,50), Rand.GetRandomVec3(-50,50,0,0,-350,-50), Rand.GetRandomFloat(0.5f,3), 0, 0, 0);
					}
					if (c.buffs.ice)
					{
						Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, effectLoc+Rand.GetRandomVec3(-50,50,0,0,-50,50), Rand.GetRandomVec3(-50,50,0,0,-50,-50), Rand.GetRandomFloat(0.5f,2), 0, 0, 0);
					}
					if (c.buffs.wound)
					{
						// Wound adds a blood spray on about 15% of calls, while the blood bit is
						// added on every call.
						if (Rand.CoinToss(0.15f))
						{
							Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SPRAY, effectLoc, Rand.GetRandomVec3(-50,50,0,0,-100,0), Rand.GetRandomFloat(0.5f,1), 0, c.creature, c.ID);
						}
						Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT, effectLoc, Rand.GetRandomVec3(-50,50,0,0,-100,0), Rand.GetRandomFloat(0.5f,1), 0, c.creature, c.ID);
					}
					if (c.buffs.cursed)
					{
						Game1.pMan.AddParticle(ParticleCatalog.CURSED, effectLoc+Rand.GetRandomVec3(-20,20,0,0,180,220), Rand.GetRandomVec3(-50,50,0,0,-350,-50), Rand.GetRandomFloat(0.5f,2), 0, 0, 0);
					}
				}
				
				// Routing applies only in a session and only to the listed trigger values. Other
				// trigger values run here with no send or skip decision.
				if (updateTrig && (NetSession.IsHost() || NetSession.IsClient()))
				{
					switch (f.part[j].idx)
					{
						case 1000: case 1001: case 1002: case 1003: case 1006:
						case 1013: case 1014: case 1015: case 1016: case 1017:
						case 1021: case 1024: case 1025: case 1026: case 1027:
						case 1029: case 1030: case 1031: case 1032: case 1033:
						case 1035: case 1039: case 1040: case 1047: case 1048:
						case 1050: case 1051: case 1053: case 1056: case 1058:
						case 1059: case 1065: case 1067: case 1072: case 1073:
						case 1075: case 1081: case 1082: case 1084: case 1087:
						case 1088: case 1091: case 1092: case 1094: case 1095:
						case 1096: case 1097: case 1098: case 1103: case 1110:
						case 1111: case 1112: case 1113: case 1114: case 1115:
						case 1116: case 1117: case 1118: case 1121: case 1122:
						case 1123: case 1124: case 1125: case 1126:
							// A non-owner skips these triggers unless the call replays a received
							// one, and the owner queues them and keeps the returned index. A
							// netInduced call on the owner neither skips nor sends again.
							if (net) 
							{
								if (!netInduced) { updateTrig = false; }
							} else {
								if (!netInduced) { sendTrig = NetSession.netGame.AddTrigToSend(loc, scale, face, frameIdx, ID); }
							}
							break;
					}
				}

				// Non-trigger parts and suppressed triggers stop here, but the special and
				// automatic flags let a part through despite both conditions.
				if ((f.part[j].idx < 1000 || !updateTrig) && !specialTrig && !autoTrig) continue; //if not trig, skip
				float partRot = f.part[j].rotation;
				Vector3 newLoc = new Vector3(f.part[j].location.X*scale, 0,f.part[j].location.Y*-scale)+loc;
				// Part scaling times the character scale. Its X later lengthens trajRot and, in
				// the spray cases, sets particle size.
				Vector2 newScale = f.part[j].scaling*scale;
				if (face==1)
				{
					partRot = -partRot;
					newLoc.X-=(f.part[j].location.X*scale)*2;
				}
				
				int bodyPartIdx = f.part[j].idx-1000;
				
				Vector2 trajRot = new Vector2();
				// Direction for throws and sprays, from facing and the part rotation (already
				// negated for face 1), lengthened by the part's X scale.
				trajRot = Game1.pMan.GetTrajFromFaceRot(face, partRot);
				trajRot *= newScale.X;
				if (autoTrig) {
					Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, newLoc+Rand.GetRandomVec3(20)+new Vector3(0,20,50), Rand.GetRandomVec3(-10,10,2,15,110,550), Rand.GetRandomFloat(1,2), 0, 0, ID);
					Game1.camMgr.fxBrite[5].Set();
					// -1 matches no case, so an automatic trigger produces only the soul fire
					// particle and the fxBrite[5] effect above.
					bodyPartIdx = -1;
				}
				switch (bodyPartIdx)
				{
					// idx 78 arrives here as bodyPartIdx -922 and spawns two small smoke
					// particles.
					case 78 - 1000:
					{
						for (int drops=0;drops<2;drops++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, newLoc+Rand.GetRandomVec3(20)+new Vector3(0,20,0), Rand.GetRandomVec3(-10,10,2,15,10,150), Rand.GetRandomFloat(0.1f,0.8f), 0, 0, ID);
						}
						break;
					}
					// Melee group. Most values end with a HIT particle whose type is the part
					// value, while value 6 may release the held item instead.
					case 0: case 1: case 2: case 3: case 6:
					case 22: case 24: case 27: case 39: case 46:
					case 47: case 76: case 83: case 87: case 101:
					case 105: case 108: case 109: case 110:
					{
						bool bulletMass = false;
						// Characters with ID 4 or more that have monsterLightning add a zap along
						// the swing; giants make it five times larger.
						if (c.ID >= 4)
						{
							if (Game1.character[ c.ID ].stats.monsterLightning > 0)
							{
								Game1.pMan.AddParticle(ParticleCatalog.ZAP, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-10,10,0,0,-10,10), new Vector3(trajRot.X*5,0,trajRot.Y*5+Rand.GetRandomFloat(0,200)), Rand.GetRandomFloat(0.2f,1)*(c.giant?5:1), 0, 0, c.ID);
							}
						}
						if (bodyPartIdx == 3 && c.stats.GetDUpper() > 0)
						{
							// DUPPER spawns 200 units to the facing side of c with Z velocity
							// 2500, only for value 3 with that stat.
							Game1.pMan.AddParticle(ParticleCatalog.DUPPER, new Vector3(c.loc.X+(c.face==1?200:-200),c.loc.Y,c.loc.Z), new Vector3(0,0,2500), 1, (float)Math.PI/2, c.face, c.ID );
						}
						if ((bodyPartIdx == 1 || bodyPartIdx == 47) && c.stats.GetDKick() > 0)
						{
							// DKICK spawns 200 units to the facing side of c and 80 up, moving 800
							// in the facing direction with rotation 0 or pi.
							Game1.pMan.AddParticle(ParticleCatalog.DKICK, new Vector3(c.loc.X+(c.face==1?200:-200),c.loc.Y,c.loc.Z+80), new Vector3((c.face==0?-800:800),0,0), 1, (c.face==1?0:(float)Math.PI), c.face, c.ID );
						}
						//elect punch test
						if (bodyPartIdx == 109)
						{
							Sound.PlaySnd(Sound.Category.FX, "crash3");
							
							// Part 109 spends a full overdrive for a larger quake. Without one, it
							// downgrades to value 108 so the HIT particle below changes type. The
							// quake particle's X velocity is 2800*(face-0.5), i.e. +1400 when
							// facing 1 and -1400 when facing 0.
							if (c.charUpdate.overDrive >= 1)
							{
								c.charUpdate.Discharge();
								Game1.pMan.AddParticle(ParticleCatalog.DRUM_QUAKE, c.loc, new Vector3(2800*(face-0.5f),0,0), 0.5f, 0, 0, c.ID );
								QuakeManager.SetQuake(0.2f);
							} else {
								Game1.pMan.AddParticle(ParticleCatalog.DRUM_QUAKE, c.loc, new Vector3(2800*(face-0.5f),0,0), 0.25f, 0, 0, c.ID );
								bodyPartIdx = 108;
							}
						}
						
						
						//GUN LOGIC
						if (bodyPartIdx == 6)
						{
							
							// Chooses the item to release: weapon by default, or weapon2 for
							// akimbo when the primary is a bat or an empty gun. Matrix mode with a
							// gun primary also picks weapon2, and that check runs second.
							int wieldedWeapon = c.weapon;
							if (c.GetCanAkimbo() && c.weapMode == 0 && Game1.weapons.IsBatOrEmptyGun(c) && c.weapon2 > -1)
							{
								wieldedWeapon = c.weapon2;
							}
							
							if (c.GetCanMatrix() && c.weapMode == 0 && Game1.weapons.IsGun(c.weapon) && c.weapon2 > -1)
							{
								wieldedWeapon = c.weapon2;
							}
							
							// The owner attaches the chosen weapon, strongthrow, blood and ammo to
							// the queued trigger. For weapon2 it uses weapBlood2 and half of
							// weapammo.
							if (sendTrig > -1)
							{
								int bloodType = c.weapammo;
								int bloodBluh = c.weapBlood;
								if (wieldedWeapon == c.weapon2)
								{
									bloodBluh = c.weapBlood2;
									bloodType = c.weapammo / 2;
								}
								NetSession.netGame.FlagTrigAsWeapon( sendTrig, wieldedWeapon, strongthrow, bloodBluh, bloodType);
							} else 
							if (net)
							{
								// A non-owner takes the weapon, throw flag, ammo and blood from
								// the last received trigger, so both machines release the same
								// item. The blood is stored in the slot that matches the received
								// weapon.
								wieldedWeapon = NetSession.netGame.trigReceived.wIdx;
								strongthrow = NetSession.netGame.trigReceived.thrown;
								c.weapammo = NetSession.netGame.trigReceived.ammo;
								if (wieldedWeapon == c.weapon2)
								{
									c.weapBlood2 = NetSession.netGame.trigReceived.blood;
								} else {
									c.weapBlood = NetSession.netGame.trigReceived.blood;
								}
							}
							
							// Highway mode with a car-capable animation throws a random WEAPON
							// particle with hp 10 and Z velocity -newLoc.Z instead of the held
							// item. bulletMass stays false, so a HIT particle still follows.
							if (c.cAnim.canCar && Game1.map.specialModeMgr.IsHighway())
							{
								int particleIdx = Rand.GetRandomInt(15,21);
								Sound.PlaySnd(Sound.Category.FX, "throw");
								int car = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, newLoc, new Vector3(trajRot.X*80,0,-newLoc.Z), 0, 0, particleIdx, c.ID);
								if (car > -1) { Game1.pMan.particle[car].hp =10; }
							} else 
							if (wieldedWeapon >= 2176)
							{
								// Weapon values from 2176 index a smashable at value minus 2176.
								// It is detached, marked as thrown by ID and launched from the
								// part, and c's weapon is emptied; a HIT particle still follows.
								int bPart = wieldedWeapon - 2176;
								Game1.sMan.smashable[bPart].carried = -1;
								Game1.sMan.smashable[bPart].thrown = ID;
								
								Game1.sMan.smashable[bPart].loc = newLoc;
								Game1.sMan.smashable[bPart].traj = new Vector3(trajRot.X*70,0,trajRot.Y*3);
								c.weapon = -1;
							} else
							if (wieldedWeapon >= 2048)
							{
								// Values from 2048 to 2175 index a body part at value minus 2048.
								// Types 0 or 2, state 1 or a strong throw launch it; otherwise
								// nothing is released and the trigger acts as a hit.
								int bPart = wieldedWeapon - 2048;
								
								if (Game1.pMan.bodyPartMgr.bodyPart[bPart].type == 0 || Game1.pMan.bodyPartMgr.bodyPart[bPart].type == 2 || c.state == 1 || strongthrow)
								{
									if (NetSession.IsHost())
									{
										// The host flags body parts for network sync because one
										// has just been released.
										Game1.pMan.needsNetSendBodyparts = true;
									}
									Game1.pMan.bodyPartMgr.bodyPart[bPart].carried = false; 
									Game1.pMan.bodyPartMgr.bodyPart[bPart].loc = newLoc;

									Game1.pMan.bodyPartMgr.bodyPart[bPart].traj = new Vector3(trajRot.X*80,0,trajRot.Y*3);
									if (Game1.map.specialModeMgr.mode == 54)
									{
										// Mode 54 throws with full vertical speed, (X*80, 0,
										// Y*80)*0.815, instead of Y*3.
										Game1.pMan.bodyPartMgr.bodyPart[bPart].traj = new Vector3(trajRot.X*80,0,trajRot.Y*80)*0.815f;
									}
									Game1.pMan.bodyPartMgr.bodyPart[bPart].grounded = false;
									Game1.pMan.bodyPartMgr.bodyPart[bPart].rotation = 0;
									Game1.pMan.bodyPartMgr.bodyPart[bPart].rDir = trajRot.X*1;
									Game1.pMan.bodyPartMgr.bodyPart[bPart].owner = c.ID;
									bulletMass = true;
									c.weapon = -1;
									// After a body part is thrown, akimbo characters move weapon2
									// and its health into the main slot.
									if (c.GetCanAkimbo() && c.weapon2 > -1)
									{
										c.weapon = c.weapon2;
										c.weaphealth = c.weaphealth2;
										c.weapon2 = -1;
									}
								}
							} else
							if (Game1.map.specialModeMgr.IsSurf())
							{
								// Surf mode, like highway, throws a random WEAPON particle with hp
								// 10.
								int particleIdx = Rand.GetRandomInt(43,48);
								Sound.PlaySnd(Sound.Category.FX, "throw");
								int car = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, newLoc, new Vector3(trajRot.X*80,0,-newLoc.Z), 0, 0, particleIdx, c.ID);
								if (car > -1) { Game1.pMan.particle[car].hp =10; }
							} else
							if (Game1.map.specialModeMgr.IsBrooms() || Game1.map.specialModeMgr.IsSharkShooter())
							{
								// Broom and shark-shooter modes release nothing here, so the
								// trigger acts as a plain hit.
								bulletMass = false;
							} else 
							{
								// The item is thrown instead of swung when c is in the air, when
								// it is a box on the ground, when it is a thrown type or an empty
								// gun, or on a strong throw.
								if (c.state==Character.STATE_AIR || (c.state==Character.STATE_GROUND && Game1.weapons.IsBox(wieldedWeapon)) || 
									(Game1.weapons.IsThrown(wieldedWeapon) || Game1.weapons.IsEmptyGun(c, wieldedWeapon))
								|| strongthrow)
								{
									bulletMass = true;
								}
								if (bulletMass)
								{
									if (wieldedWeapon > -1)
									{
										// Speed multiplier is 80, or 50 for catalog flags 4 or 7.
										// Z velocity is trajRot.Y*3 minus vy, where vy is -300
										// normally and 300 for boxes, and state 1 uses 800
										// instead; e.g. trajRot.Y 0 gives Z +300, a box gives
										// -300, and state 1 gives -800.
										float spd = 80;
										if (Game1.weapons.catalog[ wieldedWeapon ].flags == 4 || 
										Game1.weapons.catalog[wieldedWeapon].flags == 7)
										{
											spd = 50;
										}
										float vy = -300;
										if (Game1.weapons.IsBox(wieldedWeapon)) { vy = 300; }
										int weap = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, newLoc, new Vector3(trajRot.X*spd,0,trajRot.Y*3-(c.state==1?800:vy)), 0, 0, wieldedWeapon, c.ID);
										if (weap > -1)
										{
											// The thrown particle inherits the weapon's health,
											// ammo and blood. In matrix mode 1 it takes half the
											// ammo and c keeps the rest, e.g. 9 ammo gives the
											// particle 4 and leaves c 5.
											Game1.pMan.particle[weap].hp = c.weaphealth;	
											if (c.GetCanMatrix() && c.weapMode == 1 && Game1.weapons.IsGun(c.weapon) && c.weapon2 > -1)
											{
												Game1.pMan.particle[weap].ammo = c.weapammo/2;
												Game1.pMan.particle[weap].blood = c.weapBlood;
												c.weapammo -= Game1.pMan.particle[weap].ammo;
											} else {
												Game1.pMan.particle[weap].ammo = c.weapammo;
												Game1.pMan.particle[weap].blood = c.weapBlood;
											}
										}
									}
									// Clears the slot that was thrown: akimbo mode 0 drops weapon2
									// and keeps weapon, and akimbo mode 1 moves weapon2 with its
									// health and blood into the main slot. Any other case empties
									// weapon.
									if (c.GetCanAkimbo() && c.weapMode == 0 && c.weapon2 > -1)
									{
										if (c.weapon2 > -1)
										{
											c.weapon2 = -1;
										}
									} else
									if (c.GetCanAkimbo() && c.weapMode == 1 && c.weapon2 > -1)
									{
										c.weapon = c.weapon2;
										c.weaphealth = c.weaphealth2;
										c.weapBlood = c.weapBlood2;		
										c.weapon2 = -1;
									} else
									{
										c.weapon = -1;
									}
								} else {
									// A swing instead pushes the hit point forward by the weapon's
									// reach, toward +X when facing 1 and -X when facing 0.
									float pushScale = Game1.weapons.GetReach(wieldedWeapon);
									if (face==1)
									{
										newLoc.X+=pushScale;
									} else {
										newLoc.X-=pushScale;
									}
								}
							}
						} //End gun
						// A throw ends the trigger here, skipping the bruiser slowdown and the HIT
						// particle.
						if (bulletMass) { break; }

						//big hit
						if (c.stats.GetBruiser() > 0 && c.charTeamup != null && c.charTeamup.state != 2)
						{
							if (!(bodyPartIdx == 22 || bodyPartIdx == 47) && c.slow < 0.2f)
							{
								c.slow = 0.2f;
							}
						}
						
						// The multiplier stat adds a delayed second HIT for part value 0.
						if ( bodyPartIdx == 0 && c.stats.GetMultiplier() > 0 )
						{
							Game1.pMan.AddParticle(ParticleCatalog.HIT_DELAY, newLoc, new Vector3(trajRot.X*3,0,trajRot.Y*3), 1, 1, bodyPartIdx, ID);
						}
						
						// The HIT particle's type is bodyPartIdx, so the 109-to-108 downgrade
						// above decides which hit is spawned.
						Game1.pMan.AddParticle(ParticleCatalog.HIT, newLoc, new Vector3(trajRot.X*3,0,trajRot.Y*3), 1, 1, bodyPartIdx, ID);
						break;
					}
					case 118:
					{
						Game1.pMan.AddParticle(ParticleCatalog.FACE, newLoc, new Vector3(trajRot.X*50,0,trajRot.Y*3+600), 0, 0, 0, c.ID);
						break;
					}
					case 124:
					{
						Game1.pMan.AddParticle(ParticleCatalog.SPINE_SPIKE_FARM, newLoc, new Vector3(trajRot.X*50,0,0), 0, 0, 0, c.ID);
						break;
					}
					case 125:
					{
						// Spawns 900 units right of the part at fixed Y 960 and Z 100, moving left
						// at 1200.
						Game1.pMan.AddParticle(ParticleCatalog.SOUL_SKULL_FARM, new Vector3(newLoc.X+900,960,100), new Vector3(-1200,0,0), 0, 0, 0, c.ID);
						break;
					}
					case 106:
					{
						QuakeManager.SetQuake(0.2f);
						Sound.PlaySnd(Sound.Category.FX, "hit");
						Sound.PlaySnd(Sound.Category.FX, "crunch");
						// Stomps the character grabbing c: sets its stomped animation, makes it
						// ethereal and deals five times c's blunt attack. A held weapon takes that
						// character's creature as its blood.
						if (c.grabbedBy > -1)
						{
							Game1.character[c.grabbedBy].cAnim.SetAnimation("grabbedstomped", true);
							Game1.character[c.grabbedBy].ethereal = true;
							Game1.character[c.grabbedBy].Damage(c.stats.GetBluntAttack()*5, c, c.loc.Z+50 );
							if (c.weapon > -1)
							{
								c.weapBlood = Game1.character[c.grabbedBy].creature;
							}
						}
						// Five smoke puffs, each paired with a blood spray from the grabber when
						// there is one.
						for (int k=0;k<5;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, newLoc, Rand.GetRandomVec3(-180,180,0,0,0,500), Rand.GetRandomFloat(0.5f,1), 0, 0, ID);
							if (c.grabbedBy > -1)
							{
								Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SPRAY, newLoc+Rand.GetRandomVec3(0,0,0,0,0,100), Rand.GetRandomVec3(-180,180,0,0,0,500), Rand.GetRandomFloat(1,3), 0, Game1.character[c.grabbedBy].creature, c.grabbedBy);
							}
						}
						break;
					}
					case 102:
					{
						QuakeManager.SetQuake(0.1f);
						for (int k=0;k<5;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, newLoc, Rand.GetRandomVec3(0,0,0,0,-100,500), Rand.GetRandomFloat(2,4), 0, 0, ID);
						}
						for (int k=0;k<10;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, newLoc+Rand.GetRandomVec3(200), new Vector3(), 0.5f, 0, 0, ID);
						}
						break;
					}
					case 81:
					case 82:
					{
						// Cases 81 and 82 rebuild the point with frame Y going into world Y,
						// without mirroring, so the result does not depend on face.
						newLoc = new Vector3(f.part[j].location.X*scale, f.part[j].location.Y*scale, 0)+loc;
						Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, newLoc, Rand.GetRandomVec3(-100,100,0,0,100,200), 4, 0, 0, ID);
						Game1.pMan.AddParticle(ParticleCatalog.HIT, newLoc+new Vector3(0,0,200), new Vector3(trajRot.X*3,0,trajRot.Y*3), 1, 1, bodyPartIdx, ID);
						break;
					}
					case 107:
					{
						// Breaks free of a grabber. The grabber lets go and is set 10 above the
						// ground under c. It gets Z speed 600, X speed 900 against its own facing
						// (-900 when facing 1), and ten times c's blunt attack as damage.
						if (c.grabbedBy > -1)
						{
							Character grabber = Game1.character[c.grabbedBy];
							grabber.grabbing = -1;
							grabber.cAnim.SetAnimation("jhit", true);
							grabber.loc.Z = Game1.Map().GetGround(c.loc)+10;
							grabber.traj.Z = 600;
							grabber.traj.X = (grabber.face==1?-1:1)*900;
							grabber.traj.Y = 0;
							grabber.state = Character.STATE_AIR;
							grabber.Damage(c.stats.GetBluntAttack()*10, c, grabber.loc.Z+50);
						}
						// These lines run even with no grabber, so c ends on the ground in ground
						// state either way.
						c.grabbedBy = -1;
						c.loc.Z = Game1.Map().GetGround(c.loc);
						c.state = Character.STATE_GROUND;
						QuakeManager.SetQuake(0.2f);
						Sound.PlaySnd(Sound.Category.FX, "hit");
						Sound.PlaySnd(Sound.Category.FX, "crunch");
						break;
					}
					case 114:
					{
						// The pod spawns around loc, the character's position, within ±600 X, ±300
						// Y and 100 to 200 Z, not at the part.
						Game1.pMan.AddParticle(ParticleCatalog.POISON_POD, loc+Rand.GetRandomVec3(-600,600,-300,300,100,200), new Vector3(), 0, 0, 0, c.ID);
						break;
					}
					case 88:
					{
						// The burst centre is the part's screen position divided by the screen
						// size. Explosion damage applies only if the HIT particle was actually
						// created.
						Vector2 screenLoc = ScrollManager.GetScreenLoc(newLoc,0);
						FXDraw.SetBurst(screenLoc/ScrollManager.screenSize , 0.25f);
						QuakeManager.SetQuake(0.5f);
						
						int expl = Game1.pMan.AddParticle(ParticleCatalog.HIT, newLoc+new Vector3(0,0,200), new Vector3(trajRot.X*3,0,trajRot.Y*3), 1, 1, bodyPartIdx, ID);
						if (expl > -1)
						{
							HitManager.MakeExplodeHurt(c, Game1.pMan.particle[ expl ], false, false);
						}
						
						Sound.PlaySnd(Sound.Category.FX, "bomb");
						break;
					}
					case 45:
					{						
						Game1.pMan.AddParticle(ParticleCatalog.GIF_SPLODE, newLoc, new Vector3(trajRot.X*3,0,trajRot.Y*3), 3, 0, bodyPartIdx, ID);
						break;
					}
					case 43:
					{
						for (int k=0;k<3;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.GLASS, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-30,30,0,0,-10,10), new Vector3(trajRot.X*Rand.GetRandomFloat(4,35),Rand.GetRandomFloat(0,250),trajRot.Y*Rand.GetRandomFloat(4,35)), Rand.GetRandomFloat(1.2f,2.5f), partRot, 0, c.ID);
						}
						break;
					}
					case 65:
					{
						// Finishes the target in c.executing, and players also get a combo hit.
						// The leech animation drains or stomps the victim, and others stomp or
						// stomple it. In each branch the victim ends ethereal, executed by c, with
						// downFrame reset and hp -1.
						if (c.executing > -1)
						{
							if (c.ID < 4)
							{
								c.ComboHit();
							}
							Game1.map.recentHitFrame = 0.25f;
							QuakeManager.SetQuake(0.5f);
							Character victim = Game1.character[c.executing];
							if (c.cAnim.animName == "leech")
							{
								Sound.PlaySnd(Sound.Category.FX, "chunk");
								Sound.PlaySnd(Sound.Category.FX, "crush");
								if (victim.cAnim.canDrained)
								{
									victim.cAnim.SetAnimation("drained", true);
									victim.draw.bones = 0;
									Sound.PlaySnd(Sound.Category.FX, "chunk");
									victim.charVox.Scream();
									Game1.pMan.AddFloorBlood(new Vector2(c.loc.X, c.loc.Y), c.creature, 1);
								} else {
									victim.cAnim.SetAnimation("stomped", true);
									Sound.PlaySnd(Sound.Category.FX, "brainsplode");
								}
								// Leech strength is 1 plus any charge, capped at 2. E.g. charge
								// 0.5 gives 1.5; charge 1.7 gives 2.7, which adds the burst
								// effects and clamps to 2.
								float leechMult = 1;
								if (c.charUpdate.charge > 0)
								{
									leechMult += c.charUpdate.charge;
									if (leechMult > 2)
									{
										Sound.PlaySnd(Sound.Category.FX, "flame");
										QuakeManager.SetQuake(0.5f);
										Sound.PlaySnd(Sound.Category.FX, "bass");
										FXDraw.SetBurst(ScrollManager.GetScreenLoc(newLoc,0)/ScrollManager.screenSize, 0.3f);
										leechMult = 2;
									}
								}
								// The DEFERRED particle is sized to 10% of c's max HP times the
								// multiplier, e.g. 200 max HP at 1.5 gives 30.
								Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, c.loc, new Vector3(), c.GetMaxHP()*0.1f*leechMult, 0, 0, c.ID);
								Player leechPlayer = Game1.gamerPlayerMap.GetPlayer(c);
								if (leechPlayer != null)
								{
									// Each spell cooldown above 1 drops by 10 times the
									// multiplier, floored at 1. E.g. 25 at 1.5 becomes 10, and 5
									// becomes 1.
									for (int k=0;k<leechPlayer.magic.coolDown.Length;k++)
									{
										if (leechPlayer.magic.coolDown[k] > 1)
										{
											leechPlayer.magic.coolDown[k] -= 10*leechMult;
											if (leechPlayer.magic.coolDown[k] < 1)
											{
												leechPlayer.magic.coolDown[k] = 1;
											}
										}
									}
								}
								Game1.pMan.AddParticle(ParticleCatalog.BLOOD_MIST, newLoc+new Vector3(0,0,50), new Vector3(), 1, 0, victim.creature, c.ID);
								for (int k=0;k<10;k++)
								{
									Game1.pMan.AddCamSplat(0, victim.creature);
								}
							} else {
								// Outside the leech animation, a stomple-capable victim gets the
								// finishing animation, fxBrite flashes, a burst and extra zoom;
								// others are stomped.
								if (victim.cAnim.canStompled)
								{
									Game1.camMgr.fxBrite[1].Set();
									Game1.camMgr.fxBrite[3].Set();
									FXDraw.SetBurst(ScrollManager.GetScreenLoc(newLoc,0)*new Vector2(1/ScrollManager.screenSize.X, 1/ScrollManager.screenSize.Y), 0.3f);
									victim.cAnim.SetAnimation("stompledend", true);
									ScrollManager.zoom += 0.2f;
								} else {
									victim.cAnim.SetAnimation("stomped", true);
								}
								Sound.PlaySnd(Sound.Category.FX, "brainsplode");
							}
							victim.ethereal = true;
							victim.executed = c.ID;
							victim.downFrame = 0;
							victim.hp = -1;
						}
						break;
					}
					case 68:
					{
						// Stomples the executing target: blood effects, the stompled animation and
						// hp set to 1 rather than below zero. executionThresh counts each one.
						if (c.executing > -1)
						{
							if (c.ID < 4)
							{
								c.ComboHit();
							}
							Game1.pMan.AddFloorBlood(new Vector2(newLoc.X, newLoc.Y), c.creature, 1);
							for (int k=0;k<4;k++)
							{
								Game1.pMan.AddParticle(ParticleCatalog.BRAIN_BLOOD, newLoc, Rand.GetRandomVec3(500), 2, 0, c.creature, ID);
							}
							for (int k=0;k<16;k++)
							{
								Vector3 uu = Rand.GetRandomVec3(1200);
								Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT, newLoc+uu*0.06f, uu, 0, 0, c.creature, ID);
							}
							Game1.character[c.executing].cAnim.SetAnimation("stompled", true);
							Game1.character[c.executing].executed = c.ID;
							Game1.character[c.executing].downFrame = 0;
							Game1.character[c.executing].hp = 1;
							c.executionThresh += 1;
							Sound.PlaySnd(Sound.Category.FX, "crunch");
							Sound.PlaySnd(Sound.Category.FX, "hit");
							Sound.PlaySnd(Sound.Category.FX, "bass");
							QuakeManager.SetQuake(0.05f);
							ScrollManager.zoom += 0.2f;
						}
						break;
					}
					case 41:
					{
						bool rainbow = false;
						// Players with the rainbow relic get rainbow swing particles, and the
						// break skips all clothing effects.
						if (c.ID < 4 && c.stats.relics.GetRainbow())
						{
							rainbow = true;
							Game1.pMan.AddParticle(ParticleCatalog.RAINBOW_BIT, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-10,10,0,0,-10,10), new Vector3(trajRot.X*5,0,trajRot.Y*5+Rand.GetRandomFloat(0,200)), Rand.GetRandomFloat(0.4f,0.5f), 0, 0, c.ID);
							Game1.pMan.AddParticle(ParticleCatalog.RAINBOW, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-30,30,0,0,-10,10), new Vector3(trajRot.X,0,trajRot.Y)*20, Rand.GetRandomFloat(0.4f,0.5f), partRot, 0, c.ID);
						}
						if (rainbow) { break; }
						// Each worn item contributes effects from its four special attribute
						// slots. Types 16, 1, 15, 2, 4 and 3 each map to their own particles, so
						// several items can stack.
						for (int k=0;k<c.stats.clothes.Length;k++)
						{
							if (c.stats.clothes[k] != null)
							{
								for (int s=0;s<4;s++)
								{
									switch (c.stats.clothes[k].attribs.attribSpecial[s].type)
									{
										case 16:
											Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-10,10,0,0,-10,10), new Vector3(trajRot.X*5,0,trajRot.Y*5+Rand.GetRandomFloat(0,200)), Rand.GetRandomFloat(0.1f,0.4f), 0, 0, c.ID);
											Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE_SWING, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-30,30,0,0,-10,10), new Vector3(trajRot.X,0,trajRot.Y)*20, Rand.GetRandomFloat(0.1f,0.4f), partRot, 0, c.ID);
											break;
										case 1:
											Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-10,10,0,0,-10,10), new Vector3(trajRot.X*5,0,trajRot.Y*5+Rand.GetRandomFloat(0,200)), Rand.GetRandomFloat(0.1f,0.4f), 0, 0, c.ID);
											Game1.pMan.AddParticle(ParticleCatalog.FIRE_SWING, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-30,30,0,0,-10,10), new Vector3(trajRot.X,0,trajRot.Y)*20, Rand.GetRandomFloat(0.1f,0.4f), partRot, 0, c.ID);
											break;
										case 15:
											Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-10,10,0,0,-10,10), new Vector3(trajRot.X*5,0,trajRot.Y*5+Rand.GetRandomFloat(0,200)), Rand.GetRandomFloat(1,2), 0, 0, c.ID);
											Game1.pMan.AddParticle(ParticleCatalog.WOOSH, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-30,30,0,0,-10,10), new Vector3(trajRot.X,0,trajRot.Y)*20, Rand.GetRandomFloat(0.1f,2), partRot, 0, c.ID);
											break;
										case 2:
											Game1.pMan.AddParticle(ParticleCatalog.ZAP, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-10,10,0,0,-10,10), new Vector3(trajRot.X*5,0,trajRot.Y*5+Rand.GetRandomFloat(0,200)), Rand.GetRandomFloat(0.2f,1), 0, 0, c.ID);
											break;
										case 4:
											for (int m=0;m<2;m++)
											{
												Game1.pMan.AddParticle(ParticleCatalog.ACID, newLoc+Rand.GetRandomVec3(-30,30,-10,10,-10,10), new Vector3(trajRot.X*5,0,trajRot.Y*5-Rand.GetRandomFloat(400,800)), Rand.GetRandomFloat(0.2f,1.5f), 0, 0, c.ID);
											}
											Game1.pMan.AddParticle(ParticleCatalog.ACID_SWING, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-30,30,0,0,-10,10), new Vector3(trajRot.X*5,0,trajRot.Y*5), Rand.GetRandomFloat(1.2f,2), partRot, 0, c.ID);
											break;
										case 3:
											Game1.pMan.AddParticle(ParticleCatalog.POISON, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-10,10,0,0,-10,10), new Vector3(trajRot.X*5,0,trajRot.Y*5+Rand.GetRandomFloat(0,200)), Rand.GetRandomFloat(0.8f,1), 0, 0, c.ID);
											Game1.pMan.AddParticle(ParticleCatalog.POISON_SWING, newLoc+new Vector3(0,10,10)+Rand.GetRandomVec3(-30,30,0,0,-10,10), new Vector3(trajRot.X*5,0,trajRot.Y*5), Rand.GetRandomFloat(1.2f,2.5f), partRot, 0, c.ID);
											break;
									}
								}
							}
						}
						break;
					}
					case 40:
					{
						// A larvegg spawns only when neither the part point nor the point offset
						// by -15 in Y collides. It flies out with X speed trajRot.X*10 ±100 and Z
						// equal to the part's.
						if (!Game1.Map().TestCol(newLoc) && !Game1.Map().TestCol(newLoc+new Vector3(0,-15,0)))
						{
							int swarmer;
							swarmer = Bucket.MakeMonster("larvegg" , newLoc, "", true );
							if (swarmer > -1)
							{
								Game1.character[ swarmer ].traj.X = trajRot.X*10 + Rand.GetRandomFloat(-100, 100);
								Game1.character[  swarmer ].loc.Y -= 10;
								Game1.character[ swarmer ].loc.Z = newLoc.Z;
								Game1.character[ swarmer ].state = Character.STATE_AIR;
								Game1.character[ swarmer ].cAnim.SetAnimation("fly",true);
							}
						}
						break;
					}
					case 17:
					{
						for (int k=0;k<10;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.WOOSH, newLoc, Rand.GetRandomVec3(face==1?200:-800,face==1?800:-200,-200,200,-400,100), 1, 0, 0, ID);
						}
						QuakeManager.SetQuake(0.2f);
						// Case 17 pushes c back 200 against its facing before running continuous
						// magic.
						c.traj.X = c.face == 1?-200:200;
						c.DoContinuousMagic(newLoc, face);
						break;
					}
					case 48:
					{
						c.DoOneShotMagic(newLoc, face);
						break;
					}
					case 86:
					{
						for (int k=0;k<3;k++)
						{
							// Three spits fanned by Y speeds -400, 0 and +400, from (k-1)*8*50.
							Game1.pMan.AddParticle(ParticleCatalog.BIRD_SPIT, newLoc, new Vector3(trajRot.X, (k-1)*8,0)*50, 1, 0, 0, ID);
						}
						break;
					}
					case 74:
					{
						Sound.PlaySnd(Sound.Category.FX, "flame");
						Sound.PlaySnd(Sound.Category.FX, "bomb");
						QuakeManager.SetQuake(1.0f);
						for (int k=0;k<4;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.FIREBALL, newLoc+Rand.GetRandomVec3(-800,800,-400,400,1000,1500), Rand.GetRandomVec3(-500,500,-100,100,0,-5000), 1, 0, 0, ID);
						}
						for (int k=0;k<30;k++)
						{
							// Thirty fire particles on an ellipse using k as the angle in radians,
							// 500 by 300, scaled 0.6 for position and 2 for velocity.
							Game1.pMan.AddParticle(ParticleCatalog.BAALFIRE, newLoc+new Vector3((float)Math.Cos(k)*500, (float)Math.Sin(k)*300,0)*0.6f, new Vector3((float)Math.Cos(k)*500, (float)Math.Sin(k)*300,0)*2, 1, 0, 0, ID);
						}
						break;
					}
					case 16:
					{
						for (int k=0;k<30;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.WOOSH, newLoc, Rand.GetRandomVec3(face==1?200:-800,face==1?800:-200,-200,200,-400,100), 1, 0, 0, ID);
						}
						c.DoOneShotMagic(newLoc, face);
						break;
					}
					case 91:
					{
						// With a weapon, each flame burst costs one ammo. At zero it dry-fires and
						// returns, so later parts of this frame do not fire. Without a weapon, no
						// ammo is checked.
						if (c.weapon > -1)
						{	
							if (c.weapammo > 0)
							{
								c.weapammo -= 1;
							} else {
								Sound.PlaySnd(Sound.Category.FX, "dryfire");
								return;
							}
						}
						
						Game1.pMan.AddParticle(ParticleCatalog.FLAMETHROWER, newLoc, new Vector3(trajRot.X, 0, trajRot.Y)*80+Rand.GetRandomVec3(50), 1, 0, c.weapon, ID);
						Game1.pMan.AddParticle(ParticleCatalog.FLAMETHROWER, newLoc, new Vector3(trajRot.X, Rand.GetRandomFloat(-5, 5), trajRot.Y)*70+Rand.GetRandomVec3(50), 1, 0, c.weapon, ID);
						break;
					}
					case 21:
					{
						Game1.pMan.AddParticle(ParticleCatalog.BAALFIRE, newLoc, new Vector3(trajRot.X, 0, trajRot.Y)*80+Rand.GetRandomVec3(50), 1, 0, 0, ID);
						break;
					}
					case 95:
					{
						Game1.pMan.AddParticle(ParticleCatalog.WINEGLASS, newLoc, new Vector3(5, 5, 5)*80+Rand.GetRandomVec3(50), 1, 0, 0, ID);
						break;
					}
					case 77:
					{
						Sound.PlaySnd(Sound.Category.FX, "poisongas");
						Game1.pMan.AddParticle(ParticleCatalog.POISON_BARF_FARM, new Vector3(newLoc.X, newLoc.Y, Game1.Map().GetGround(newLoc)), new Vector3(trajRot.X, 0, 0)*10, 1, 0, 0, ID);
						break;
					}
					case 121:
					{
						Sound.PlaySnd(Sound.Category.FX, "poisongas");
						Game1.pMan.AddParticle(ParticleCatalog.EYE_FREEZE_FARM, new Vector3(newLoc.X, newLoc.Y, Game1.Map().GetGround(newLoc)), new Vector3(trajRot.X, 0, 0)*10, 1, 0, 0, ID);
						break;
					}
					case 122:
					{
						Sound.PlaySnd(Sound.Category.FX, "poisongas");
						Game1.pMan.AddParticle(ParticleCatalog.DRUGS_GAS_FARM, new Vector3(newLoc.X, newLoc.Y, Game1.Map().GetGround(newLoc)), new Vector3(trajRot.X, 0, 0)*10, 1, 0, 0, ID);
						break;
					}
					case 120:
					{
						Sound.PlaySnd(Sound.Category.FX, "poisongas");
						Game1.pMan.AddParticle(ParticleCatalog.HIT_SELF_FARM, new Vector3(newLoc.X, newLoc.Y, Game1.Map().GetGround(newLoc)), new Vector3(trajRot.X, 0, 0)*10, 1, 0, 0, ID);
						break;
					}
					case 75:
					{
						Game1.pMan.AddParticle(ParticleCatalog.WEB, newLoc, new Vector3(trajRot.X, 0, trajRot.Y)*30+Rand.GetRandomVec3(50), 1, 0, 0, ID);
						break;
					}
					case 73:
					{
						// Only in shark-shooter mode, the call goes to the mode object at catalog
						// slot 25.
						if (Game1.map.specialModeMgr.IsSharkShooter())
						{
							((SharkShooter)Game1.map.specialModeMgr.catalog.mode[25]).TentacleWhip(ID);
						}
						break;
					}
					case 58:
					{
						// Eight skulls fanned from about 1.57 radians ±0.2, each 0.4 radians
						// lower, e.g. 1.57, 1.17 down to -1.23, at speed 1100.
						float angle = 1.57f + Rand.GetRandomFloat(-0.2f, 0.2f);
						for (int k=0;k<8;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.FIRESKULL, newLoc, new Vector3((float)Math.Cos(angle), 0, (float)Math.Sin(angle))*1100, 1, 0, 0, ID);
							angle -= 0.4f;
						}
						break;
					}
					case 54:
					{
						Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, newLoc, new Vector3(trajRot.X, 0, trajRot.Y)*20+Rand.GetRandomVec3(50), Rand.GetRandomFloat(1,2), 0, 0, ID);
						break;
					}
					case 55:
					{
						// The explosion effects run only while dyingFrame is not positive.
						if (c.dyingFrame <= 0)
						{
							Sound.PlaySnd(Sound.Category.FX, "explode");
							for (int k=0;k<5;k++)
							{
								Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, newLoc, Rand.GetRandomVec3(650), Rand.GetRandomFloat(1,2), 0, 0, ID);
							}
							QuakeManager.SetQuake(0.5f);
						}
						break;
					}
					case 115:
					{
						Sound.PlaySnd(Sound.Category.FX, "explode");
						Sound.PlaySnd(Sound.Category.FX, "zexplode");
						// The blast particle applies explosion damage; twenty long zaps then ring
						// the point at angle k/20 of a turn, flattened to 0.6 in Y.
						int blast = Game1.pMan.AddParticle(ParticleCatalog.ZAP, newLoc, Rand.GetRandomVec3(650), Rand.GetRandomFloat(2,4), 0, 0, ID);
						if (blast > -1)
						{
							HitManager.MakeExplodeHurt(c, Game1.pMan.particle[blast]);
						}
						for (int k=0;k<20;k++)
						{
							float a = k/20f*MathHelper.TwoPi;
							Game1.pMan.AddParticle(ParticleCatalog.LONG_ZAP, newLoc, new Vector3((float)Math.Cos(a)*1, (float)Math.Sin(a)*0.6f, 0)*Rand.GetRandomFloat(500,2500), Rand.GetRandomFloat(1,3), 0, 0, c.ID);
						}
						break;
					}
					case 59:
					{
						Sound.PlaySnd(Sound.Category.FX, "explode");
						Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, newLoc, Rand.GetRandomVec3(650), Rand.GetRandomFloat(2,4), 0, 0, ID);
						Game1.pMan.AddParticle(ParticleCatalog.ZAP, newLoc, Rand.GetRandomVec3(650), Rand.GetRandomFloat(2,4), 0, 0, ID);
						for (int k=0;k<5;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, newLoc, Rand.GetRandomVec3(650), Rand.GetRandomFloat(1,2), 0, 0, ID);
						}
						QuakeManager.SetQuake(0.5f);
						break;
					}
					case 96:
					{
						for (int k=0;k<2;k++)
						{
							// Each velocity is offset by minus the highway speed in X; these
							// fireballs have owner -1.
							Game1.pMan.AddParticle(ParticleCatalog.FIREBALL, newLoc, Rand.GetRandomVec3(-800,800,-100,100,500,1000)+new Vector3(Game1.map.specialModeMgr.HighwaySpeed()*-1,0,0), Rand.GetRandomFloat(1,2), 0, 0, -1);
						}
						for (int k=0;k<4;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, newLoc, Rand.GetRandomVec3(1550)+new Vector3(Game1.map.specialModeMgr.HighwaySpeed()*-1,0,0), Rand.GetRandomFloat(3,6), 0, 0, ID);
						}
						QuakeManager.SetQuake(1);
						Sound.PlaySnd(Sound.Category.FX, "explode");
						FXDraw.SetBurst(ScrollManager.GetScreenLoc(newLoc,0)*new Vector2(1/ScrollManager.screenSize.X, 1/ScrollManager.screenSize.Y), 0.1f);
						break;
					}
					case 56:
					{
						for (int k=0;k<5;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.FIREBALL, newLoc, Rand.GetRandomVec3(-800,800,-100,100,500,1000)+new Vector3(Game1.map.specialModeMgr.HighwaySpeed()*-1,0,0), Rand.GetRandomFloat(1,2), 0, 0, -1);
						}
						for (int k=0;k<8;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, newLoc, Rand.GetRandomVec3(1550)+new Vector3(Game1.map.specialModeMgr.HighwaySpeed()*-1,0,0), Rand.GetRandomFloat(3,6), 0, 0, ID);
						}
						QuakeManager.SetQuake(1);
						// Boats set the global slowTime to 1. The explosion sound is skipped only
						// for a bus whose dyingFrame is positive.
						if (c.isBoat)
						{
							Game1.slowTime = 1;
						}
						if (!c.isBus || !(c.dyingFrame > 0))
						{
							Sound.PlaySnd(Sound.Category.FX, "explode");
						}
						FXDraw.SetBurst(ScrollManager.GetScreenLoc(newLoc,0)*new Vector2(1/ScrollManager.screenSize.X, 1/ScrollManager.screenSize.Y), 0.5f);
						break;
					}
					case 53:
					{
						// Case 53 spawns a zombie body part of a random variant, with spin between
						// -5 and -10.
						Game1.pMan.bodyPartMgr.AddBodyPart("zombie", Rand.GetRandomInt(0,3), 1, newLoc, new Vector3(trajRot.X, 0, trajRot.Y)*Rand.GetRandomFloat(50,70), c.creature, 0, ID, Rand.GetRandomFloat(5,10)*-1, 20);
						break;
					}
					case 51:
					{
						Game1.pMan.AddParticle(ParticleCatalog.ACID_SPIT, newLoc+new Vector3(trajRot.X, 0, trajRot.Y)*1, new Vector3(trajRot.X*Rand.GetRandomFloat(1,2), 0, trajRot.Y)*10, 1, 0, 0, ID);
						Game1.pMan.AddParticle(ParticleCatalog.ACID_MINI_CLOUD, newLoc+new Vector3(trajRot.X, 0, trajRot.Y)*1, new Vector3(trajRot.X, 0, trajRot.Y)*1, 1, 0, 0, ID);
						break;
					}
					case 117:
					{
						Game1.pMan.AddParticle(ParticleCatalog.GAS, newLoc+new Vector3(trajRot.X, 0, trajRot.Y)*1, new Vector3(trajRot.X*Rand.GetRandomFloat(1,2), 0, trajRot.Y)*10, Rand.GetRandomFloat(1,2), 0, 0, ID);
						break;
					}
					case 112:
					{
						Game1.pMan.AddParticle(ParticleCatalog.ICE_SPIT, newLoc+new Vector3(trajRot.X, 0, trajRot.Y)*1, new Vector3(trajRot.X*Rand.GetRandomFloat(1,2), 0, trajRot.Y)*10, 1, 0, 0, ID);
						Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, newLoc+new Vector3(trajRot.X, 0, trajRot.Y)*1, new Vector3(trajRot.X, 0, trajRot.Y)*1, 1, 0, 0, ID);
						break;
					}
					case 119:
					{
						Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, newLoc+new Vector3(trajRot.X, 0, trajRot.Y)*1, new Vector3(trajRot.X, 0, trajRot.Y)*7, 2, 0, 0, ID);
						break;
					}
					case 123:
					{
						// Case 123 creates a particle only to apply explosion damage and then
						// clears it; the visible ice comes from the twenty-particle ring.
						int frost = Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, newLoc, new Vector3(), 1, 0, 0, c.ID);
						if (frost > -1)
						{
							HitManager.MakeExplodeHurt(c, Game1.pMan.particle[frost]);
							Game1.pMan.particle[frost].exists = false;
						}
						for (int k=0;k<20;k++)
						{
							float a = k/20f*MathHelper.TwoPi;
							Vector3 dir = new Vector3((float)Math.Cos(a)*1, (float)Math.Sin(a)*0.6f, 0);
							Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, newLoc+dir*Rand.GetRandomFloat(200,300), dir*Rand.GetRandomFloat(0,500), Rand.GetRandomFloat(1,4), 0, 0, c.ID);
						}
						break;
					}
					case 113:
					{
						Sound.PlaySpre(21);
						for (int k=0;k<3;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.ICE_SPIKE, c.loc+Rand.GetRandomVec3(-200,200,-100,100,0,0), new Vector3(), Rand.GetRandomFloat(1,3), 0, 0, ID);
						}
						break;
					}
					case 52:
					{
						for (int k=0;k<4;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.SPLASH, newLoc+new Vector3(trajRot.X, 0, trajRot.Y)*1, new Vector3(trajRot.X, 0, trajRot.Y)*Rand.GetRandomFloat(1,2)+Rand.GetRandomVec3(-100,100,-100,100,-100,100), 1, 0, 0, ID);
						}
						break;
					}
					case 49:
					{
						Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, newLoc, Rand.GetRandomVec3(250)+new Vector3(0,0,400), Rand.GetRandomFloat(1,2), 0, 0, ID);
						break;
					}
					case 26:
					{
						for (int k=0;k<3;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.SOUL_SKULL, newLoc, new Vector3(trajRot.X, (k-1)*3, 0)*80+Rand.GetRandomVec3(50), 1, 0, 0, ID);
						}
						Sound.PlaySnd(Sound.Category.FX, "flame");
						break;
					}
					case 32:
					{
						// Same ammo rule as the flamethrower. A shot fires twelve pellets at speed
						// 160 with random Y spread ±3.
						if (c.weapon > -1)
						{
							if (c.weapammo > 0)
							{
								c.weapammo -= 1;
							} else {
								Sound.PlaySnd(Sound.Category.FX, "dryfire");
								return;
							}
						}
						
						Game1.pMan.AddParticle(ParticleCatalog.RED_GLOW, newLoc, new Vector3(), 0.7f, 0, 0, 0);
						
						for (int k=0;k<7;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.MUZZLEFLASH, newLoc, new Vector3(trajRot.X*0.05f*k,Rand.GetRandomFloat(-2,2),0)*140+Rand.GetRandomVec3(50), 0.3f+(10-k)*0.04f, 0, 0, ID);
						}
						for (int k=0;k<12;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.SHOTTY_BULLET, newLoc, new Vector3(trajRot.X, Rand.GetRandomFloat(-3,3), 0)*160, 1, 0, c.weapon, ID);
						}
						Sound.PlaySnd(Sound.Category.FX, "shotty");
						c.shottyFrame = 0.35f;
						break;
					}
					case 35:
					{
						Game1.pMan.AddParticle(ParticleCatalog.HOUSE, newLoc, new Vector3(trajRot.X, Rand.GetRandomFloat(-3,3), trajRot.Y*Rand.GetRandomFloat(1,3.5f))*80, 1, 0, 0, ID);
						break;
					}
					case 33:
					{
						// Only a character that is not grabbed and holds a weapon spends ammo.
						// Crossbows and rifles fire their own projectile and return, ending later
						// parts. Crossbows of attackType 8 fire nails only in Agua mode and
						// otherwise dry-fire. Other weapons, no weapon, or being grabbed all fall
						// through to the rocket.
						if (c.grabbedBy <= -1 && c.weapon > -1)
						{
							if (c.weapammo > 0)
							{
								c.weapammo -= 1;
								if (Game1.weapons.IsXbow(c.weapon))
								{
									bool nails = false;
									if (c.weapon > -1 && Game1.weapons.catalog[c.weapon].attackType == 8)
									{
										nails = true;
										if (!Game1.map.specialModeMgr.IsAgua())
										{
											Sound.PlaySnd(Sound.Category.FX, "dryfire");
											return;
										}
									}
									
									if (nails)
									{
										Sound.PlaySnd(Sound.Category.FX, "nail");
										for (int k=0;k<7;k++)
										{
											Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, newLoc, new Vector3(trajRot.X*0.1f*k,Rand.GetRandomFloat(-2,2),0)*10+Rand.GetRandomVec3(50), 0.3f+(10-k)*0.04f, 0, 0, ID);
										}
									} else {
										Sound.PlaySnd(Sound.Category.FX, "cross");
									}
									Game1.pMan.AddParticle(ParticleCatalog.CROSSBOW, newLoc, new Vector3(trajRot.X, 0, 0)*100, 1, 0, c.weapon, ID);
									c.shottyFrame= 0.25f;
									return;
								} else if (c.weapon > -1 && Game1.weapons.IsRifle(c.weapon))
								{
									for (int k=0;k<7;k++)
									{
										Game1.pMan.AddParticle(ParticleCatalog.MUZZLEFLASH, newLoc+new Vector3(face==1?1:-1,0,0)*100, new Vector3(trajRot.X*0.05f*k,Rand.GetRandomFloat(-2,2),0)*80+Rand.GetRandomVec3(50), 0.3f+(10-k)*0.04f, 0, 0, ID);
									}
									Game1.pMan.AddParticle(ParticleCatalog.BULLET, newLoc, new Vector3(trajRot.X, 0, 0)*100, 1, 0, c.weapon, ID);
									c.shottyFrame= 0.25f;
									Sound.PlaySnd(Sound.Category.FX, "rifle");
									return;
								}
							} else {
								Sound.PlaySnd(Sound.Category.FX, "dryfire");
								return;
							}
						}
						
						Game1.pMan.AddParticle(ParticleCatalog.RED_GLOW, newLoc, new Vector3(), 0.7f, 0, 0, 0);
						
						float boom = 0;
						// A grabbed shooter fires with Z component -8 and X cut to 60%, e.g.
						// trajRot.X 10 gives rocket velocity (600, 0, -800).
						if (c.grabbedBy > -1)
						{
							boom = -8;
							trajRot.X*=0.6f;
						}
						
						for (int k=0;k<7;k++)
						{Game1.pMan.AddParticle(ParticleCatalog.MUZZLEFLASH, newLoc, new Vector3(trajRot.X*0.05f*k,Rand.GetRandomFloat(-2,2),boom)*80+Rand.GetRandomVec3(50), 0.3f+(10-k)*0.04f, 0, 0, ID);
						}
						
						Game1.pMan.AddParticle(ParticleCatalog.ROCKET, newLoc, new Vector3(trajRot.X, 0, boom)*100, 1, 0, c.weapon, ID);

						c.shottyFrame= 0.25f;
						Sound.PlaySnd(Sound.Category.FX, "launch");
						break;
					}
					case 94:
					{
						if (c.weapon > -1)
						{	
							if (c.weapammo > 0)
							{
								c.weapammo -= 1;
							} else {
								Sound.PlaySnd(Sound.Category.FX, "dryfire");
								return;
							}
						}
						
						Game1.pMan.AddParticle(ParticleCatalog.RED_GLOW, newLoc, new Vector3(), 0.7f, 0, 0, 0);
						
						for (int k=0;k<7;k++)
						{Game1.pMan.AddParticle(ParticleCatalog.MUZZLEFLASH, newLoc, new Vector3(trajRot.X*0.1f*k,Rand.GetRandomFloat(-2,2),0)*80+Rand.GetRandomVec3(50), 0.3f+(10-k)*0.04f, 0, 0, ID);
						}
						
						Game1.pMan.AddParticle(ParticleCatalog.BULLET, newLoc, new Vector3(trajRot.X, Rand.GetRandomFloat(-2,2), 0)*160, 1, 0, c.weapon, ID);
						Sound.PlaySnd(Sound.Category.FX, "assault");
						c.shottyFrame= 0.1f;
						break;
					}
					case 111:
					{	
						for (int k=0;k<7;k++)
						{Game1.pMan.AddParticle(ParticleCatalog.MUZZLEFLASH, newLoc, new Vector3(trajRot.X*0.05f*k,Rand.GetRandomFloat(-2,2),0)*80+Rand.GetRandomVec3(50), 0.3f+(10-k)*0.04f, 0, 0, ID);
						}
						for (int k=0;k<3;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.BULLET, newLoc, new Vector3(trajRot.X, 0, 0)*100, 1, 0, c.weapon, ID);
						}
						c.shottyFrame = 0.2f;
						Sound.PlaySnd(Sound.Category.FX, "rifle");
						break;
					}
					case 30:
					{
						// In state 1 outside broom mode, shots tilt with zOff -10, and ammo is
						// first raised to at least 5 before one is spent.
						float zOff = 0;
						if (c.state == 1 && !Game1.map.specialModeMgr.IsBrooms())
						{
							zOff = -10;
							if (c.weapammo < 5)
							{
								c.weapammo = 5;
							}
						}
						
						if (c.weapon > -1)
						{	
							if (c.weapammo > 0)
							{
								c.weapammo -= 1;
							} else {
								Sound.PlaySnd(Sound.Category.FX, "dryfire");
								return;
							}
						}
						
						Game1.pMan.AddParticle(ParticleCatalog.RED_GLOW, newLoc, new Vector3(), 0.7f, 0, 0, 0);
						
						bool isNails = false;
						bool isFlares = false;
						// In matrix mode 1 the attack type comes from weapon2, so the two guns can
						// fire different projectiles.
						int w = c.weapon;
						if (c.GetCanMatrix() && c.weapMode == 1 && Game1.weapons.IsGun(c.weapon) && c.weapon2 > -1)
						{
							w = c.weapon2;
						}
						if (w > -1)
						{
							if (Game1.weapons.catalog[w].attackType == 8)
							{
								isNails = true;
							}
							if (Game1.weapons.catalog[w].attackType == 1)
							{
								isFlares = true;
							}
						}
						
						
						if (isNails)
						{	
							Sound.PlaySnd(Sound.Category.FX, "nail");
							for (int k=0;k<7;k++)
							{
								Game1.pMan.AddParticle(ParticleCatalog.SMOKE, newLoc, new Vector3(trajRot.X*0.1f*k,Rand.GetRandomFloat(-2,2),zOff*k*0.1f)*80+Rand.GetRandomVec3(50), 0.3f+(10-k)*0.04f, 0, 0, ID);
							}
							Game1.pMan.AddParticle(ParticleCatalog.NAIL, newLoc, new Vector3(trajRot.X, Rand.GetRandomFloat(-2,2), zOff)*160, 1, 0, c.weapon, ID);
						} else if (isFlares)
						{
							Sound.PlaySnd(Sound.Category.FX, "flare");
							
							Game1.pMan.AddParticle(ParticleCatalog.FLARE, newLoc, new Vector3(trajRot.X, Rand.GetRandomFloat(-2,2), zOff)*80, 1, 0, c.weapon, ID);
						} else {
							for (int k=0;k<7;k++)
							{Game1.pMan.AddParticle(ParticleCatalog.MUZZLEFLASH, newLoc, new Vector3(trajRot.X*0.1f*k,Rand.GetRandomFloat(-2,2),zOff*k*0.1f)*80+Rand.GetRandomVec3(50), 0.3f+(10-k)*0.04f, 0, 0, ID);
							}
							
							// Bad-guy shooters in mode 6 fire EVILBULLETs at speed 50 instead of
							// 160. Mode 25 spawns no bullet at all, though flash and sound remain.
							bool isBlue = (c.team == Character.Team.BadGuys && Game1.map.specialModeMgr.mode == 6);
							if (Game1.map.specialModeMgr.mode != 25)
							{
							Game1.pMan.AddParticle(((!isBlue) ? ParticleCatalog.BULLET : ParticleCatalog.EVILBULLET), newLoc, new Vector3(trajRot.X, Rand.GetRandomFloat(-2,2), zOff)*((!isBlue) ? 160 : 50), 1, 0, c.weapon, ID);
							}
							Sound.PlaySnd(Sound.Category.FX, "pistol");
						}
						
						
						
						// With a second weapon, weapMode toggles 0, 1, 0 on each shot, alternating
						// the gun chosen by the matrix checks.
						if (c.weapon2 > -1)
						{
							c.weapMode = (c.weapMode + 1) % 2;
						}
						
						c.shottyFrame = 0.1f;
						break;
					}
					case 98:
					{
						bool firePost = true;
						if (Game1.map.specialModeMgr.IsHighway())
						{
							firePost = false;
						}
						
						// Outside highway mode, k runs 0 to 2 for three blades fanned by Y -100, 0
						// and +100; the first keeps full X speed and the others 0.8. On the
						// highway only the k=1 blade, with Y 0, is thrown.
						for (int k=(firePost?0:1);k<(firePost?3:2);k++)
						{ 
							int l = Game1.pMan.AddParticle(ParticleCatalog.BLADE_GARBAGE, newLoc, new Vector3(trajRot.X*(k==0?1.0f:0.8f),k-1,2)*100, 1, 0, 0, ID);
							if (l > -1)
							{
								Game1.pMan.particle[l].flags = 147;
							}
						}
						break;
					}
					case 126:
					{
						for (int k=0;k<3;k++)
						{ 
							int l = Game1.pMan.AddParticle(ParticleCatalog.BLADE_GARBAGE, newLoc, new Vector3(trajRot.X*(k==0?1.0f:0.8f),k-1,2)*100, 1, 0, 0, ID);
							if (l > -1)
							{
								Game1.pMan.particle[l].flags = 166;
							}
						}
						break;
					}
					case 103:
					{
						Game1.pMan.AddParticle(ParticleCatalog.POISON_BLADE, newLoc, new Vector3(trajRot.X, 0, trajRot.Y)*50, 1, 0, 0, ID);
						break;
					}
					case 31:
					{
						if (c.weapon > -1)
						{
							if (c.weapammo > 0)
							{
								c.weapammo -= 1;
							} else {
								Sound.PlaySnd(Sound.Category.FX, "dryfire");
								return;
							}
						}
						
						Game1.pMan.AddParticle(ParticleCatalog.RED_GLOW, newLoc, new Vector3(), 0.7f, 0, 0, 0);
						
						for (int k=0;k<7;k++)
						{Game1.pMan.AddParticle(ParticleCatalog.MUZZLEFLASH, newLoc, new Vector3(trajRot.X*0.1f*k,Rand.GetRandomFloat(-2,2),0)*80+Rand.GetRandomVec3(50), 0.3f+(10-k)*0.04f, 0, 0, ID);
						}
						Game1.pMan.AddParticle(ParticleCatalog.MINIBULLET, newLoc, new Vector3(trajRot.X, Rand.GetRandomFloat(-2,2), 0)*160, 1, 0, c.weapon, ID);
						Sound.PlaySnd(Sound.Category.FX, "auto");
						break;
					}
					case 15:
					{
						for (int k=0;k<30;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.WOOSH, newLoc, Rand.GetRandomVec3(face==1?200:-800,face==1?800:-200,-200,200,-400,100), 1, 0, 0, ID);
						}
						c.DoOneShotMagic(newLoc, face);
						break;
					}
					case 14:
					{
						c.DoContinuousMagic(newLoc, face);
						// Continuous magic runs first. A grabbed caster gets twenty woosh
						// particles with Z from -1000 to 0; otherwise it gets thirty with Z from
						// 400 to 1400.
						if (c.grabbedBy > -1)
						{
							for (int k=0;k<20;k++)
							{
								Game1.pMan.AddParticle(ParticleCatalog.WOOSH, newLoc, Rand.GetRandomVec3(face==1?200:-800,face==1?800:-200,-200,200,-1000,0), 1, 0, 0, ID);
							}
						} else {
							for (int k=0;k<30;k++)
							{
								Game1.pMan.AddParticle(ParticleCatalog.WOOSH, newLoc, Rand.GetRandomVec3(face==1?200:-800,face==1?800:-200,-200,200,400,1400), 1, 0, 0, ID);
							}
						}
						break;
					}
					
					case 69:
					{
						float scaleUp = Rand.GetRandomFloat(500,600);
						// In highway mode, about 10% of these body parts get up to 2000 extra Z
						// speed.
						if (Game1.map.specialModeMgr.IsHighway() && Rand.CoinToss(0.1f)) { scaleUp += Rand.GetRandomFloat(0,2000); }
						
						// X push is 0 to 1600, positive when facing 0 and negative when facing 1,
						// and the part is credited to c.lastHitBy.
						Game1.pMan.bodyPartMgr.AddBodyPart(c.monsterDef, c.texVar, 1, newLoc, Rand.GetRandomVec3(-50,50,0,0,scaleUp,scaleUp ) + new Vector3(Rand.GetRandomFloat(0,1600)*(face==0?1:-1),0,0), c.creature, face, c.lastHitBy, Rand.GetRandomFloat(-20,20), 20);
						
						for (int k=0;k<(1);k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SMASH, newLoc, Rand.GetRandomVec3(300), 0, 0, c.creature, ID);
						}
						for (int k=0;k<(6);k++)
						{
							Vector3 uu = Rand.GetRandomVec3(1200);
							Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT, newLoc+uu*0.06f, uu, 0, 0, c.creature, ID);
						}
						break;
					}
					case 70:
					{
						float scaleUp = Rand.GetRandomFloat(500,600);
						if (Game1.map.specialModeMgr.IsHighway() && Rand.CoinToss(0.1f)) { scaleUp += Rand.GetRandomFloat(0,2000); }
						
						Game1.pMan.bodyPartMgr.AddBodyPart(c.monsterDef, c.texVar, 0, newLoc, Rand.GetRandomVec3(-50,50,0,0,scaleUp,scaleUp )+new Vector3(Rand.GetRandomFloat(0,800)*(face==0?1:-1),0,0), c.creature, face, c.lastHitBy, Rand.GetRandomFloat(-20,20), 20);
						for (int k=0;k<(1);k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SMASH, newLoc, Rand.GetRandomVec3(300), 0, 0, c.creature, ID);
						}
						for (int k=0;k<(6);k++)
						{
							Vector3 uu = Rand.GetRandomVec3(1200);
							Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT, newLoc+uu*0.06f, uu, 0, 0, c.creature, ID);
						}
						break;
					}
					case 57:
					{
						Game1.pMan.bodyPartMgr.AddBodyPart(c.monsterDef, c.texVar, 1, newLoc, Rand.GetRandomVec3(-50,50,0,0,500,600 ), c.creature, face, -1, Rand.GetRandomFloat(-20,20), 20);
						for (int k=0;k<(1);k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SMASH, newLoc, Rand.GetRandomVec3(300), 0, 0, c.creature, ID);
						}
						for (int k=0;k<(16);k++)
						{
							Vector3 uu = Rand.GetRandomVec3(1200);
							Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT, newLoc+uu*0.06f, uu, 0, 0, c.creature, ID);
						}
						break;
					}
					case 13:
					{
						// A trajectory Z of exactly 5000 adds 1000 to launch speed and credits
						// lastHitBy; otherwise the owner is -1.
						float scaleUp = c.traj.Z == 5000 ? 1000 : 0;
						Game1.pMan.bodyPartMgr.AddBodyPart(c.monsterDef, c.texVar, 0, newLoc, Rand.GetRandomVec3(-50,50,0,0,500+scaleUp,600+scaleUp ), c.creature, face, scaleUp == 1000 ? c.lastHitBy : -1, Rand.GetRandomFloat(-20,20), 20);
						for (int k=0;k<(1);k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SMASH, newLoc, Rand.GetRandomVec3(300), 0, 0, c.creature, ID);
						}
						for (int k=0;k<(16);k++)
						{
							Vector3 uu = Rand.GetRandomVec3(1200);
							Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT, newLoc+uu*0.06f, uu, 0, 0, c.creature, ID);
						}
						break;
					}
					case 72:
					{
						// Count is softHeroCount doubled and truncated, e.g. 2.6 gives 5. Each
						// item is 3 about a third of the time, otherwise 7 or 8 evenly.
						int blood = (int)(Game1.player.softHeroCount*2);
						Sound.PlaySnd(Sound.Category.FX, "guts" );
						for (int k=0;k<blood;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.WEAPON, newLoc+new Vector3(0,-5,0), new Vector3(trajRot.X+Rand.GetRandomFloat(-20,20),0,trajRot.Y+Rand.GetRandomFloat(-20,20))*20, 0, 0, (Rand.CoinToss(0.33f) ? 3 : (Rand.CoinToss(0.5f) ? 7 : 8)), ID);
						}
						for (int k=0;k<5;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.SPLASH, newLoc+new Vector3(0,5,0), new Vector3(trajRot.X, 0, trajRot.Y)*Rand.GetRandomFloat(0.5f,2), Rand.GetRandomFloat(1,5), 0, 0, ID);
						}
						break;
					}
					case 71:
					{
						// devour and sacrifice animations use blood type 0 instead of the
						// creature's.
						int bloodType = c.creature;
						switch (c.cAnim.animName)
						{
							case "devour": bloodType = 0; break;
							case "sacrifice": bloodType = 0; break;
						}
						
						Game1.pMan.AddFloorBlood(new Vector2(newLoc.X, newLoc.Y), bloodType, 1);
						if (c.giant)
						{
							Sound.PlaySnd(Sound.Category.FX, "crush");
							for (int k=0;k<4;k++)
							{
								Game1.pMan.AddParticle(ParticleCatalog.BRAIN_BLOOD, newLoc, Rand.GetRandomVec3(1500), 10, 0, (bloodType), ID);
							}
							FXDraw.SetBurst(ScrollManager.GetScreenLoc(newLoc,0)/ScrollManager.screenSize, 0.4f);
							
							Sound.PlaySnd(Sound.Category.FX, "bomb");
							for (int k=0;k<10;k++)
							{
								Game1.pMan.AddCamSplat(0, bloodType);
							}
						} else {
							for (int k=0;k<4;k++)
							{
								Game1.pMan.AddParticle(ParticleCatalog.BRAIN_BLOOD, newLoc, Rand.GetRandomVec3(500), 2, 0, (bloodType), ID);
							}
						}
						break;
					}
					case 67:
					{
						Sound.PlaySnd(Sound.Category.FX, "crush");
						
						Vector3 dismemberLoc = newLoc;
						// The severed part is raised to at least Z 50, while floor blood is added
						// only when the original point was below 50.
						if (dismemberLoc.Z < 50) { dismemberLoc.Z = 50; }
						
						Game1.pMan.bodyPartMgr.AddBodyPart(c.monsterDef, c.texVar, 2, dismemberLoc, Rand.GetRandomVec3(-50,50,0,0,500,600 ), c.creature, face, -1, Rand.GetRandomFloat(-20,20), 8);
						for (int k=0;k<2;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.SMASH_BIT, dismemberLoc+new Vector3(-20+k*40,0,0), Rand.GetRandomVec3(-400,400,-50,50,300,1500), 0, 0, (159+k), ID);
						}
					
						if (newLoc.Z < 50) { Game1.pMan.AddFloorBlood(new Vector2(newLoc.X, newLoc.Y), c.creature, 1); }
						for (int k=0;k<4;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.BRAIN_BLOOD, newLoc, Rand.GetRandomVec3(500), 2, 0, (c.creature), ID);
						}
						for (int k=0;k<(16);k++)
						{
							Vector3 uu = Rand.GetRandomVec3(1200);
							Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT, newLoc+uu*0.06f, uu, 0, 0, c.creature, ID);
						}
						break;
					}
					case 79:
					{
						// Adds a component of 150 along the ellipse angle c.sprayRot, with Y
						// flattened to 0.6, to the part direction.
						Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, newLoc, new Vector3(trajRot.X, 0, trajRot.Y)*50*newScale.X+new Vector3((float)Math.Cos(c.sprayRot), (float)Math.Sin(c.sprayRot)*0.6f,0)*150, 0.5f+newScale.X, 0, 0, ID);
						break;
					}
					case 85:
					{
						Game1.pMan.AddParticle(ParticleCatalog.BAAL_AFLAME, newLoc, new Vector3(trajRot.X+1, 0, trajRot.Y)*50*newScale.X+new Vector3((float)Math.Cos(c.sprayRot), (float)Math.Sin(c.sprayRot)*0.6f,0)*150 + Rand.GetRandomVec3(-250,250,150,200,-200,-150), 0.5f+newScale.X, 0, 0, ID);
						break;
					}
					case 84:
					{
						// Only a carried body part (2048 to 2175) can be planted. It goes 100
						// units to the facing side via (face-0.5)*200, becomes a totem with its
						// timer reset, and CheckTotemAchievable then runs for c.
						if (c.weapon >= 2048 && c.weapon < 2176)
						{
							int bPart = c.weapon-2048;
							c.weapon = -1;
							Game1.pMan.bodyPartMgr.bodyPart[ bPart ].loc = c.loc+new Vector3((c.face-0.5f)*200, 0, 0);
							Game1.pMan.bodyPartMgr.bodyPart[ bPart ].carried = false;
							Game1.pMan.bodyPartMgr.bodyPart[ bPart ].totem = true;
							Game1.pMan.bodyPartMgr.bodyPart[ bPart ].totemFrame = 0;
							Sound.PlaySnd(Sound.Category.FX, "hit");
							
							Game1.pMan.bodyPartMgr.CheckTotemAchievable(c);
						}
						break;
					}
					case 97:
					{
						Game1.pMan.AddParticle(ParticleCatalog.TEPES_NUKE, newLoc, new Vector3(), 0, 0, 0, c.ID);
						break;
					}
					case 80:
					{
						Game1.camMgr.fxBrite[2].Set();
						Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, newLoc+Rand.GetRandomVec3(-25,25,0,25,0,25), new Vector3(trajRot.X, 0, trajRot.Y)*5+new Vector3((float)Math.Cos(c.sprayRot), (float)Math.Sin(c.sprayRot)*0.6f,0)*150, Rand.GetRandomFloat(0.45f,1)*newScale.X, 0, 0, ID);
						break;
					}
					case 5:
					{
						// The sound plays only when the part is within 600 units of the scroll
						// position in X.
						if (newLoc.X > ScrollManager.scroll.X-600 && newLoc.X < ScrollManager.scroll.X+600)
						{
							Sound.PlaySpre(15);
						}
						int bloodType = c.creature;
						switch (c.cAnim.animName)
						{
							case "devour": bloodType = 0; break;
							case "sacrifice": bloodType = 0; break;
							// biteride also uses blood type 0, on top of devour and sacrifice.
							case "biteride": bloodType = 0; break;
						}
						
						Game1.pMan.AddParticle(ParticleCatalog.BLOOD_STREAM, newLoc+new Vector3(0,2,0), new Vector3(trajRot.X, 0, trajRot.Y)*50*newScale.X+new Vector3((float)Math.Cos(c.sprayRot), (float)Math.Sin(c.sprayRot)*0.6f,0)*150, 0, 0, (bloodType), ID);
						// Half the time a blood bit is added, otherwise a blood spray, both aimed
						// along the part direction with random spread.
						if (Rand.CoinToss(0.5f))
						{
							Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT, newLoc, new Vector3(trajRot.X, 0, trajRot.Y)*40*newScale.X+Rand.GetRandomVec3(250), 0, 0, (bloodType), ID);
						} else {
							Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SPRAY, newLoc, new Vector3(trajRot.X, 0, trajRot.Y)*40*newScale.X+Rand.GetRandomVec3(250), 0, 0, (bloodType), ID);
						}
						break;
					}
					case 38:
					{
						for (int k=0;k<4;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.WOOSH, newLoc+new Vector3(trajRot.X, 0, trajRot.Y)*Rand.GetRandomFloat(0,1), new Vector3(trajRot.X, 0, trajRot.Y)*40+Rand.GetRandomVec3(150), Rand.GetRandomFloat(0.5f,1), 0, 0, 0);
						}
						break;
					}
					case 11:
					{
						for (int k=0;k<2;k++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.SMOKE, newLoc+new Vector3(trajRot.X, 0, trajRot.Y)*Rand.GetRandomFloat(0,6), new Vector3(trajRot.X, 0, trajRot.Y)*10+Rand.GetRandomVec3(150), Rand.GetRandomFloat(0.25f,1), 0, 0, 0);
						}
						break;
					}
					case 12:
					{
						Game1.pMan.MakeSmokeRing(newLoc, 100);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Advances the pod timer once per update using Game1.frameTime. While podBit is negative,
		/// podFrame counts down (held at 0.1 or less for defIdx 43). Once it passes zero, podBit is
		/// drawn with Rand.GetRandomInt(3,8), remapped, podHP is set and podFrame restarts at 0.
		/// With a pod chosen, podFrame counts up while alive, and once hp is below 0 it is clamped
		/// to 1 and counts down to 0.
		/// </summary>
		internal void UpdatePods(Character c)
		{
			if (podBit < 0)
			{
				podFrame -= Game1.frameTime;
				if (c.defIdx == 43 && podFrame > 0.1f) { podFrame = 0.1f; }
				if (podFrame < 0) 
				{
					podBit = Rand.GetRandomInt(3,8);
					if (c.defIdx == 43)
					{
						// defIdx 43 turns a draw of 5 into 7 and gets no pod HP.
						if (podBit == 5) { podBit = 7; }
						podHP = 0;
					} else {
						// Other characters turn 6 into 7 and 7 into 9. The arms are separate, so a
						// 6 becomes 7 and is not remapped again.
						switch (podBit)
						{
							case 6: { podBit = 7; } break;
							case 7: { podBit = 9; } break;
						}
						podHP = c.GetMaxHP()/Rand.GetRandomFloat(10,20);
					}
					podFrame = 0; 
				}
			} else if (c.hp < 0)
			{
				if (podFrame>1) { podFrame=1; }
				podFrame -= Game1.frameTime;
				if (podFrame < 0) { podFrame = 0; }
			} else {
				podFrame += Game1.frameTime;
			}
		}

		private int[] lastSpray = {-1,-1};
	}
	
		
}
