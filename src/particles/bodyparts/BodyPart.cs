/*
 * Simulates loose heads, arms and brains that fly, bleed, bounce and settle on the map, and that
 * can stand as timed totems. BodyPartMgr owns a fixed pool of 32 BodyPart slots. AddBodyPart fills
 * the first free slot through Init, and Update runs every existing part each frame. A slot i also
 * serves as weapon id 2048+i once a character picks up its brain. AddBodyPart refuses on clients,
 * which get parts through NetRead. The host sets Game1.pMan.needsNetSendBodyparts when parts
 * appear, land or die, and both NetWrite and NetRead go through the shared
 * NetSession.netGame.charBool packer.
 */
using System;
using xCharEdit.Character;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using MapEdit;
using SheetEdit;
using CharlieWin.character;
using CharlieWin.netplay;
using CharlieWin.sfx;
namespace CharlieWin.particles.bodyparts {
	public class BodyPart {
		public Vector3 loc, traj;
		string tex;
		int mDefIdx, texVar;
		
		public bool exists;
		public int hp;
		public bool grounded;
		public const int TYPE_HEAD=0,TYPE_ARM=1,TYPE_BRAIN=2;
		public int type;
		public int face;
		/// <summary>
		/// Airborne timer; a blood particle is spawned and the timer reset each time it passes 0.05
		/// seconds.
		/// </summary>
		float gooFrame;
		/// <summary>
		/// Character index, or -1. While it is above -1, an airborne part is hit-checked as a
		/// weapon of that character every frame.
		/// </summary>
		public int owner;
		int defIdx;
		public float rotation, rDir;
		int frameIdx;
		public bool carried;
		public float age;
		float scale;
		public bool totem;
		/// <summary>
		/// totemFrame drives the pole's squash animation. totemLife counts seconds toward the
		/// 30-second expiry of a totem.
		/// </summary>
		public float totemFrame, totemLife;

		int creature;

		/// <summary>
		/// Field order here must match NetRead exactly. grounded, carried and totem travel as bits
		/// 0 to 2 of one byte. totemLife is written only when totem is set, so the reader must
		/// check that bit before reading it.
		/// </summary>
		public void NetWrite(PacketWriter writer) {
			NetPacker.WriteVec3(writer, loc);
			NetPacker.WriteVec3(writer, traj);
			NetPacker.WriteByte(writer, mDefIdx);
			NetPacker.WriteByte(writer, hp);
			NetPacker.WriteByte(writer, face);
			NetPacker.WriteSByte(writer, owner);
			NetPacker.WriteByte(writer, type);
			NetPacker.WriteByte(writer, texVar);

			NetSession.netGame.charBool.val[0]=grounded;
			NetSession.netGame.charBool.val[1]=carried;
			NetSession.netGame.charBool.val[2]=totem;
			NetSession.netGame.charBool.Write(writer);
			if(totem)
				NetPacker.WriteSmallFloat(writer, totemLife);
		}

		public void NetRead(PacketReader reader) {
			loc=NetPacker.ReadVec3(reader);
			traj=NetPacker.ReadVec3(reader);
			mDefIdx=NetPacker.ReadByte(reader);
			hp=NetPacker.ReadByte(reader);
			face=NetPacker.ReadByte(reader);
			owner=NetPacker.ReadSByte(reader);
			// An out-of-range owner becomes -1, so Update can index Game1.character[owner] without
			// leaving the array.
			if(owner<-1 || owner>=Game1.character.Length)
				owner=-1;
			type=NetPacker.ReadByte(reader);
			texVar=NetPacker.ReadByte(reader);

			NetSession.netGame.charBool.Read(reader);
			bool ground=NetSession.netGame.charBool.val[0];
			bool carr=NetSession.netGame.charBool.val[1];
			bool tot=NetSession.netGame.charBool.val[2];
			float tLife=0f;
			if(tot)
				tLife=NetPacker.ReadSmallFloat(reader);

			// Init rebuilds texture, scale and frame from the monster def and clears the flags.
			// That is why the received grounded, carried and totem values are applied after it. If
			// no def is found, the raw fields stay read but Init does not run.
			MonsterEdit.monsters.MonsterDef mDef=Game1.monsterMgr.GetMonsterDefAtIdx(mDefIdx);
			if(mDef!=null) {
				int creature=mDef.creature;
				Init(mDef.name, texVar, type, loc, traj, creature, face, owner, rDir, hp);
				grounded=ground;
				carried=carr;
				totem=tot;totemLife=tLife;
				
			}
		}

		/// <summary>
		/// Resets a pool slot into a new part. An hp outside 0 to 10 becomes 10, and a loc.Z of 0
		/// or less starts the part grounded. A brain only needs its def and counts as existing at
		/// once. A head or arm exists only if the character def has an animation named "head" or
		/// "arm", whose first key frame becomes the drawn frame.
		/// </summary>
		public void Init(string mDefStr, int texVar, int type, Vector3 loc, Vector3 traj,
			int creature, int face, int owner, float rDir, int hp) {
			this.loc=loc;
			this.traj=traj;
			this.hp=hp;
			this.type=type;
			this.owner=owner;
			this.age=0f;
			this.creature=creature;
			
			carried=false;
			if(hp<0||hp>10) {
				this.hp=10;
			}
			 
			this.face=face;

			rotation=0;
			this.rDir=rDir;

			totem=false;
			totemFrame=0;
			totemLife=0;

			this.texVar=texVar;
			if(loc.Z>0) {
				grounded=false;
			}
			else {
				grounded=true;
				loc.Z=0f;
			}

			// figure out an appropriate animation and frame for this part

			mDefIdx=Game1.monsterMgr.GetMonsterDefIdx(mDefStr);
			var mDef=Game1.monsterMgr.GetMonsterDef(mDefStr);
			if(texVar>=mDef.tex.Count)
				texVar=mDef.tex.Count-1;
			tex=mDef.tex[texVar];
			scale=(float)mDef.size/(float)100.0;
			defIdx=Game1.charDefList.list[mDef.charDef];
			CharDef cDef=Game1.charDef[defIdx];
			if(!cDef.loaded)
				cDef.Load();
			if(type==TYPE_BRAIN) {
				exists=true;
				return;
			}
			int anim=-1;
			for(int i=0;i<cDef.GetAnimationArray().Length;i++) {
				Animation a=cDef.GetAnimation(i);
				if(a!=null)
					if(type==TYPE_HEAD&&a.name=="head") {
						anim=i;break;
					}
					else if(type==TYPE_ARM&&a.name=="arm") {
						anim=i;break;
					}
			}
			if(anim>-1) {

				Animation charAnim=cDef.GetAnimation(anim);
				frameIdx=charAnim.keyFrame[0].frameRef;

				exists=true;

				// Counts the existing parts, including this one, and finds the oldest part that is
				// neither carried nor owned. With 13 or more parts in play, that oldest one
				// vanishes in a puff of smoke to keep the count down.
				int bps=0;
				int oldestIdx=-1;
				float oldest=0;
				for(int bpn=0;bpn<Game1.pMan.bodyPartMgr.bodyPart.Length;bpn++) {
					if(!Game1.pMan.bodyPartMgr.bodyPart[bpn].exists)
						continue;
					bps++;
					if(!Game1.pMan.bodyPartMgr.bodyPart[bpn].carried&&
						Game1.pMan.bodyPartMgr.bodyPart[bpn].owner<0) {
						if(oldestIdx==-1) {
							oldestIdx=bpn;
							oldest=Game1.pMan.bodyPartMgr.bodyPart[bpn].age;
						}
						else if(Game1.pMan.bodyPartMgr.bodyPart[bpn].age>oldest) {
							oldestIdx=bpn;
							oldest=Game1.pMan.bodyPartMgr.bodyPart[bpn].age;
						}
					}
				}
				if(bps>12 && oldestIdx>-1) {
					Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, Game1.pMan.bodyPartMgr.bodyPart[oldestIdx].loc, new Vector3(0,0,100), 2f,0,0, -1);
					Game1.pMan.bodyPartMgr.bodyPart[oldestIdx].exists=false;
				}
				// no inf.. go to pool in sky
				if(Game1.map.specialModeMgr.IsSharkShooter())
					this.owner=-1;
			}
		}
		public void Update() {
			age+=Game1.frameTime;
			// Parts drift left with the highway scroll speed, which can make them move even when
			// grounded.
			loc.X-=Game1.map.specialModeMgr.HighwaySpeed()*Game1.frameTime;
			if(grounded) {
				loc.Z=Game1.Map().GetGround(loc);
			}
			float frameInc;

			if(totem) {
				float prevTF=totemFrame;
				totemFrame+=Game1.frameTime;
				// After the first two seconds, totemFrame wraps within 1 to 2, so the grow-in at
				// the start plays once and the dip near 1.5 in Draw repeats every second.
				if(totemFrame>2f) {
					totemFrame-=1f;
				}
				// Fires five times a second, whenever totemFrame*5 crosses an integer. Each time
				// there is a 20% chance of blood, and a head also emits a health sparkle.
				if((int)(prevTF*5f)!=(int)(totemFrame*5f)) {
					if(Rand.CoinToss(.2f))
						Game1.pMan.AddParticle(ParticleCatalog.BLOOD, loc+new Vector3(0,-4,150),
							Rand.GetRandomVec3(-10,10,0,0,-600,-500),.01f,0,creature,0);
					if(type==TYPE_HEAD) {
						Game1.pMan.AddParticle(ParticleCatalog.HEALTH, 
							loc+Rand.GetRandomVec3(-300,300,-300,300,100,300),
							Rand.GetRandomVec3(-10,10,0,0,100,300),Rand.GetRandomFloat(.5f,1),0,creature,0);
					}
				}
				
				switch(type) {
				case TYPE_HEAD:
					// Twice a second, a head totem checks each existing character below max HP
					// whose horizontal distance is under 300 (90000 squared). It spawns a HEALTH
					// particle on that character and a DEFERRED particle passing 1% of GetMaxHP().
					if((int)(prevTF*2f)!=(int)(totemFrame*2f)) {
						for(int i=0;i<Game1.character.Length;i++) {
							if(Game1.character[i].exists) {
								float dist=new Vector2(Game1.character[i].loc.X-loc.X,Game1.character[i].loc.Y-loc.Y).LengthSquared();
								if(dist<90000f && Game1.character[i].hp<Game1.character[i].GetMaxHP()) {
									Game1.pMan.AddParticle(ParticleCatalog.HEALTH, 
										Game1.character[i].loc+Rand.GetRandomVec3(-100,100,1,100,5,500),
										Rand.GetRandomVec3(-10,10,0,10,100,300), 
										Rand.GetRandomFloat(.5f,1f), 0,0, i);
									Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, 
										Game1.character[i].loc,
										default(Vector3),
										Game1.character[i].GetMaxHP()*.01f, 0,
										0, i);
								}
							}
						}
					}
					// A head totem expires after 30 seconds. Only non-clients remove it, and the
					// host then flags a resync. The return skips the airborne physics below.
					totemLife+=Game1.frameTime;
					if(totemLife>30f) {
						if(!NetSession.IsClient())
							KillTotem();
						if(NetSession.IsHost())
							Game1.pMan.needsNetSendBodyparts=true;
						return;
					}
					break;
				case TYPE_BRAIN:
					float prevLife=totemLife;
					totemLife+=Game1.frameTime;
					// Shoots once on each whole second after two seconds, skipping multiples of
					// three. It fires at 4 and 5 but not 6.
					if(totemLife>2f && (int)totemLife!=(int)prevLife && ((int)totemLife%3)!=0) {
						// GET CHARACTER
						float targetDist=-1f;
						int target=-1;
						// The search starts at index 4. It picks the nearest living character that
						// is not on GoodGuys and stands within 10 units of the brain's height.
						for(int i=4;i<Game1.character.Length;i++) {
							if(Game1.character[i].exists && Game1.character[i].team!=Character.Team.GoodGuys) {
								if(Game1.character[i].loc.Z<loc.Z+10 && Game1.character[i].loc.Z>loc.Z-10 && Game1.character[i].hp>0) {
									float dist=(Game1.character[i].loc-loc).LengthSquared();
									if(target==-1) {
										target=i;targetDist=dist;
									}
									else if(dist<targetDist) {
										target=i;targetDist=dist;
									}
								}
							}
						}
					
						// TARGET IT
						if(target>-1 && targetDist<500f*500f) {
							Game1.pMan.AddParticle(ParticleCatalog.BRAIN_LASER, 
								(Game1.character[target].loc+loc)/2+new Vector3(0,0,180),
								default(Vector3),
								Trig.GetDist(new Vector2(Game1.character[target].loc.X,Game1.character[target].loc.Y),new Vector2(loc.X,loc.Y))*0.003f,
								Trig.GetAngle(new Vector2(Game1.character[target].loc.X,Game1.character[target].loc.Y),new Vector2(loc.X,loc.Y)),0, this.owner);
							int idx=Game1.pMan.AddParticle(ParticleCatalog.BRAIN_LASER, 
								Game1.character[target].loc+new Vector3(0,0,140),
								Rand.GetRandomVec3(-10,10,-10,10,-10,10),
								1.0f,0,0,this.owner);
							Sound.PlaySnd(Sound.Category.FX,"brainlaser");
							if(idx>-1) {
								Game1.pMan.particle[idx].frame=-1f;
								HitManager.CheckHit(Game1.pMan.particle[idx]);
							}
						}
					}
					// Unlike the head totem, a brain totem is removed on every peer once 30
					// seconds pass.
					if(totemLife>30f) {
						KillTotem();
						if(NetSession.IsHost())
							Game1.pMan.needsNetSendBodyparts=true;
						return;
					}
					break;
				}
			}

			if(!grounded) {
				frameInc=Game1.frameTime;
				// If the owning character is slowed, the whole flight, spin and gore timer run at
				// 10% speed.
				if(owner>-1 && Game1.character[owner].exists) {
					if(Game1.character[owner].slow>0)
						frameInc*=.1f;
				}
				gooFrame+=frameInc;
				if(gooFrame>.05f) {
					gooFrame=0;
					if(Game1.pMan.totalParticles<200)
						Game1.pMan.AddParticle(ParticleCatalog.BLOOD, loc+(Game1.map.specialModeMgr.IsBrooms()?new Vector3(0,1000,1000):default(Vector3)),
						Rand.GetRandomVec3(-1,1,-1,1,-1,1)*150,Rand.GetRandomFloat(.5f,1),0,creature,owner);
				}
				Vector3 oldLoc=loc;
				loc+=(traj*frameInc);
				// On a wall collision only X and Y are undone, so the part keeps falling.
				// Lava-floor mode skips this check.
				if(!Game1.map.specialModeMgr.GetFloorIsLava() && Game1.map.Map().TestCol(loc)) {
					loc.X=oldLoc.X;
					loc.Y=oldLoc.Y;
				}
				rotation+=rDir*frameInc;
				// Keeps rotation within [0, 2π), which the tilt test on landing relies on.
				while(rotation>6.2831855)
					rotation-=MathHelper.TwoPi;
				while(rotation<0)
					rotation+=MathHelper.TwoPi;
				traj.Z-=frameInc*2500*Game1.map.gravity;
				// Landing height above ground. Heads use 50 and brains 20. Arms use 16+50·|sin
				// rotation|, so an arm lying flat lands at 16 and one on end, at π/2, lands at 66.
				float thresh=50;
				if(type==TYPE_ARM) {
					thresh=(float)Math.Sin(rotation)*50;
					if(thresh<0)thresh=0-thresh;
					thresh+=16;
				}
				else if(type==TYPE_BRAIN) {
					thresh=20;
				}
				thresh+=Game1.map.Map().GetGround(loc);
				
				if(owner>-1) {
					// A temporary WEAPON particle carrying this part's loc and traj is hit-checked
					// and then removed in the same frame.
					int idx=Game1.pMan.AddParticle(ParticleCatalog.WEAPON, loc, traj, 0,0,40, owner);
					if(idx>-1) {
						if(NetSession.IsClient())
							Game1.pMan.particle[idx].exists=true;
						Game1.pMan.particle[idx].hp=100;
						if(HitManager.CheckHit(Game1.pMan.particle[idx])) {
							// For a hit with flags of -1, the part keeps its owner and is pushed
							// up to at least 500 and sideways to at least 400. Any other hit
							// clears the owner and knocks the part back at a quarter of its speed
							// with a random spin.
							if(Game1.pMan.particle[idx].flags==-1) {
								if(traj.Z<500)
									traj.Z=500;
								if(traj.X>-400&&traj.X<400) {
									if(traj.X<0)
										traj.X=-400;
									else
										traj.X=400;
								}
							}
							else {
								// good hit!
								this.owner=-1;
								traj.X*=-1*.25f;
								traj.Z=500;
								rDir=Rand.GetRandomFloat(-20,20);
							}
							// Each hit costs 1 hp. Because Init caps hp at 10, at most 11 hits
							// burst the part into gore.
							hp--;
							if(hp<0) {
								this.exists=false;
								Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SMASH, loc, Rand.GetRandomVec3(300), 0,0,creature,owner);
								for(int i=0;i<16;i++) {
									Vector3 g=Rand.GetRandomVec3(1200);
									Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT, loc+(g*.06f),g,0,0,
										creature,owner);
								}
								if(NetSession.IsHost())
									Game1.pMan.needsNetSendBodyparts=true;
							}
						}
						Game1.pMan.particle[idx].exists=false;
					}
				}
				
				if(loc.Z<=thresh) {

					loc.Z=Game1.map.Map().GetGround(loc);
					Sound.PlaySnd(Sound.Category.FX,"chunk");
					// Shark-shooter and brooms modes remove a part as soon as it lands. Lava mode
					// removes it with a splash where TestCol reports a collision.
					if(Game1.map.specialModeMgr.IsSharkShooter() || Game1.map.specialModeMgr.IsBrooms()) {
						this.exists=false;
						if(NetSession.IsHost())
							Game1.pMan.needsNetSendBodyparts=true;
					}
					else if(Game1.map.specialModeMgr.GetFloorIsLava() && Game1.map.Map().TestCol(loc)) {
						Game1.pMan.MakeSplash(loc,50);
						this.exists=false;
						if(NetSession.IsHost())
							Game1.pMan.needsNetSendBodyparts=true;
					}
					else {
						// A part tilted more than about 0.5 radians from upright is forced to
						// bounce, because -501 passes the bounce test below.
						if(rotation>.5f && rotation<5.7831855f && traj.Z >=-500) {
							traj.Z=(-501);
						}
						// A bounce sends the part back up at half its fall speed and keeps 10% of
						// X plus up to ±100. The spin points back toward upright. At rotation 1,
						// rDir becomes -5·gravity; at 5, it becomes (2π-5)·5·gravity. The part is
						// lifted one unit above thresh so it does not land again next frame.
						if(traj.Z<-500) {
							this.owner=-1;
							traj.Z=(0-traj.Z)*0.5f;
							traj.X*=.1f;
							traj.X+=Rand.GetRandomFloat(-100,100);
							rDir=rotation;
							if(rDir>Math.PI) {
								rDir=((float)Math.PI*2)-rDir;
								rDir*=5;
							}
							else
								rDir*=-5;
							rDir*=Game1.map.gravity;
							loc.Z=(thresh)+1;
						}
						else {
							// A near-upright, slow landing settles the part. From then on Update
							// only follows the ground and highway drift.
							rotation=0;
							grounded=true;
							if(NetSession.IsHost())
								Game1.pMan.needsNetSendBodyparts=true;
						}
					}
				}

			}
		}
		/// <summary>
		/// Ends a totem with two sounds and 20 blood particles, then frees its pool slot.
		/// </summary>
		void KillTotem() {
			Sound.PlaySnd(Sound.Category.FX,"hit");
			Sound.PlaySnd(Sound.Category.FX,"chunk");
			for(int i=0;i<20;i++) {
				Game1.pMan.AddParticle(ParticleCatalog.BLOOD, loc+Rand.GetRandomVec3(-10,10, 0,10, 100,200), 
					Rand.GetRandomVec3(-100,100, -50,50, 0,300),Rand.GetRandomFloat(1,2),0,creature,0);
			}
			
			this.exists=false;
		}

		public void Draw(float brite) {
			Vector2 sLoc=ScrollManager.GetScreenLoc(loc,0);
			Vector2 scale=new Vector2(1,1)*ScrollManager.cannedDepth[0]*this.scale;
			// Skips parts more than 100 pixels off either side of the screen.
			if(sLoc.X<-100 || sLoc.X>ScrollManager.screenSize.X+100)
				return;

			// While airborne, a head is offset 50 scaled units along rotation+π/2 and an arm along
			// rotation, mirrored by face. A grounded arm shifts 50 toward its facing side and 20
			// up.
			if(!grounded) {
				switch(type) {
				case TYPE_HEAD:
					sLoc+=new Vector2((float)Math.Cos(rotation+Math.PI/2),
						(float)Math.Sin(rotation+Math.PI/2))
						*ScrollManager.cannedDepth[0]*50;
					break;
				case TYPE_ARM:
					sLoc+=new Vector2((float)Math.Cos(rotation),
						(float)Math.Sin(rotation))
						*ScrollManager.cannedDepth[0]*50
						*(face==1?1:-1);
					break;
				}
			}
			else {
				if(type==TYPE_ARM) {
					sLoc.X+=ScrollManager.cannedDepth[0]*50*(face==1?1:-1);
					sLoc.Y-=ScrollManager.cannedDepth[0]*20;
				}
			}
			
			Draw(brite, sLoc,scale);
		}
		
		/// <summary>
		/// A totem first draws sprite 152 as a pole stretched by pyscale, then lifts the part by
		/// 150·pyscale. pyscale grows from 0.8 to about 1.02 over the first 0.2 seconds and dips to
		/// 0.975 at totemFrame 1.5.
		/// </summary>
		public void Draw(float brite, Vector2 sLoc, Vector2 scale) {
			if(this.totem) {
				float pyscale=1;
				if(this.totemFrame<.2f) {
					pyscale=.8f+(this.totemFrame*1.1f);
				}
				if(this.totemFrame>1.45f && this.totemFrame<=1.5f) {
					pyscale=1-((this.totemFrame-1.45f)*.5f);
				}
				if(this.totemFrame>1.5f && this.totemFrame<1.55f) {
					pyscale=1-((1.55f-this.totemFrame)*.5f);
				}
				Game1.drawMgr.GetSpritesTexture().Draw(sLoc,
					152,
					ScrollManager.cannedDepth[0]*new Vector2(1,pyscale), 0,1,1,1,1);
				sLoc.Y-=ScrollManager.cannedDepth[0]*150*pyscale;
			}
			
			// A brain uses weapon catalog entry 48 at 1.25 times scale. While airborne it pivots
			// on the sprite's vertical centre, so it spins around its middle.
			if(type==TYPE_BRAIN) {
				int sIdx=48;
				var spriteTexture=Game1.drawMgr.GetWeaponsTexture();
				SheetEdit.TextureSheet.XSprite sprite=spriteTexture.cell[Game1.weapons.catalog[sIdx].idx];
				SpriteTools.sprite.Draw(spriteTexture.GetTexture(),
					sLoc,
					sprite.srcRect, new Color(brite,brite,brite,1f),
					rotation, new Vector2(sprite.origin.X,grounded?sprite.origin.Y:sprite.srcRect.Center.Y)-new Vector2(sprite.srcRect.X,sprite.srcRect.Y),
					scale*1.25f,face!=1?SpriteEffects.FlipHorizontally:SpriteEffects.None, 1f);
			}
			else {
				if(tex==null)
					return;
				CharDef cDef=Game1.charDef[defIdx];
				Rectangle rect = new Rectangle();
				Vector2 orig = new Vector2();
				CharDef charDef=Game1.charDef[defIdx];
				if(charDef==null)
					return;
				Frame f=charDef.GetFrame(frameIdx);
				float pAlpha=1f;
				for(int i=0;i<f.GetPartArray().Length;i++) {
					if(f.part[i].idx<0)
						continue;
					float r=f.part[i].rotation;
					// NaN locations are zeroed in the character def's frame itself, so the repair
					// also applies to later draws of that frame.
					if(float.IsNaN(f.part[i].location.X))
						f.part[i].location.X=0;
					if(float.IsNaN(f.part[i].location.Y))
						f.part[i].location.Y=0;
					Vector2 l=f.part[i].location;
					Vector2 newL=l*scale+sLoc;
					Vector2 newScaling=f.part[i].scaling*scale;
					bool flip=false;
					if(face==1 && f.part[i].flip==0 || face==0 && f.part[i].flip==1)
						flip=true;
					// Facing 0 mirrors each part's angle and reflects its offset across sLoc.
					if(face==0) {
						r=0-r;
						
						newL.X-=l.X*scale.X*2;
					}
					Color curColor = new Color(brite,brite,brite, pAlpha);
					// With pAlpha at 1, this test lets through only part indices below 1000.
					if ((f.part[i].idx<1000 || pAlpha!=1) &&
						 (f.part[i].idx<999 || pAlpha==1)) {
						Texture2D useTex=null;
						// Indices 0 to 63 come from this part's texture, and 192 to 255 come from
						// "goobones" at idx-192. Any other index is not drawn. The origin is made
						// relative to the sprite rect and mirrored when the part is not flipped,
						// matching the FlipHorizontally used in that case.
						if (f.part[i].idx<64) {
							if(Game1.textures.ContainsKey(tex)) {
								var texture=Game1.textures[tex];
								useTex=texture.GetTexture();
								rect=texture.GetSpriteRect(f.part[i].idx);
								orig=texture.GetSpriteOrigin(f.part[i].idx);
								orig.X-=rect.X;
								orig.Y-=rect.Y;
								if(!flip)
									orig.X=rect.Width-orig.X;
							}
							else
								useTex=null;
						}
						else if (f.part[i].idx<192) {
							useTex=null;
						}
						else if (f.part[i].idx<256) {
							int idx=f.part[i].idx-192;
							if(Game1.textures.ContainsKey("goobones")) {
								useTex=Game1.textures["goobones"].GetTexture();
								rect=Game1.textures["goobones"].GetSpriteRect(idx);
								orig=Game1.textures["goobones"].GetSpriteOrigin(idx);
								orig.X-=rect.X;
								orig.Y-=rect.Y;
								if(!flip)
									orig.X=rect.Width-orig.X;
							}
							else
								useTex=null;
						}
						else useTex=null;
							
						if(useTex!=null) {
							// Rotates the part's offset around sLoc by the body rotation and adds
							// that rotation to the part's own angle.
							if(this.rotation!=0){
								float transX=newL.X-sLoc.X;
								float transY=newL.Y-sLoc.Y;
								newL=sLoc
									+new Vector2((float)Math.Cos(this.rotation),
									(float)Math.Sin(this.rotation))*transX
									+new Vector2((float)Math.Cos(this.rotation+Math.PI/2),
									(float)Math.Sin(this.rotation+Math.PI/2))*transY;
								r+=this.rotation;
							}
							SpriteTools.sprite.Draw(useTex, 
								newL,
								rect, curColor, 
								r, orig, newScaling, 
								!flip?SpriteEffects.FlipHorizontally:SpriteEffects.None, 1f);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A fixed pool of 32 slots. A slot is free when its exists flag is false.
	/// </summary>
	public class BodyPartMgr {
		public BodyPart[] bodyPart;
		public BodyPartMgr() {
			bodyPart=new BodyPart[32];
			for(int i=0;i<bodyPart.Length;i++)
				bodyPart[i]=new BodyPart();
		}
		public void Update() {
			for(int i=0;i<bodyPart.Length;i++)
				if(bodyPart[i].exists)
					bodyPart[i].Update();
		}
		public void DrawBodyPart(int i, float brite) {
			bodyPart[i].Draw(brite);
		}
		public void DrawBodyPart(int i, float brite, Vector2 sLoc, Vector2 scale) {
			bodyPart[i].Draw(brite,sLoc,scale);
		}
		/// <summary>
		/// idx is a weapon id of 2048+slot, as set by TryEatBrain, so weapon 2050 refers to slot 2.
		/// </summary>
		internal bool IsBat(int idx) {
			return bodyPart[idx-2048].type==BodyPart.TYPE_ARM;
		}
		internal bool IsCrate(int idx) {
			return bodyPart[idx-2048].type==BodyPart.TYPE_HEAD || bodyPart[idx-2048].type==BodyPart.TYPE_BRAIN;
		}
		internal float GetReach(int idx) {
			return 10;
		}
		/// <summary>
		/// Clients never create parts. The host flags a resync even when the pool is full. The
		/// return value is the first free slot, or -1 if all 32 exist. A head or arm slot can come
		/// back with exists still false if Init found no matching animation.
		/// </summary>
		internal int AddBodyPart(string mDefStr, int texVar, int type, Vector3 loc, Vector3 traj, int creature, int face, 
			int owner, float rDir, int hp) {
			if(NetSession.IsClient())
				return -1;
			if(NetSession.IsHost())
				Game1.pMan.needsNetSendBodyparts=true;
			for(int i=0;i<bodyPart.Length;i++) {
				if(!bodyPart[i].exists) {
					bodyPart[i].Init(mDefStr,texVar, type, loc, traj, 
						creature, face, owner, rDir, hp);
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Works only while the character is idling or running. The first uncarried, non-totem
		/// brain within 50 units on both X and Y is picked up. The character plays "braineat" and
		/// holds the brain as weapon 2048+slot.
		/// </summary>
		internal void TryEatBrain(Character c) {
			switch(c.cAnim.animName) {
			case "idle":
			case "run":
				break;
			default:
				return;
			}
			for(int i=0;i<bodyPart.Length;i++) {
				var bp=bodyPart[i];
				if(!bp.exists || bp.carried)
					continue;
				if(bp.type!=BodyPart.TYPE_BRAIN)
					continue;
				if(bp.totem)
					continue;
				Vector3 diff=bp.loc-c.loc;
				if(diff.X>-50 && diff.X<50 && diff.Y>-50 && diff.Y<50) {
					Sound.PlaySnd(Sound.Category.FX,"pickup");
					c.cAnim.SetAnimation("braineat");
					c.weapon=2048+i;
					bp.carried=true;
					if(NetSession.IsHost())
						Game1.pMan.needsNetSendBodyparts=true;
					return;
				}
			}
		}
		internal void CheckTotemAchievable(Character c) {
			for(int i=0;i<bodyPart.Length;i++) {
				var bp=bodyPart[i];
				if(!bp.exists || !bp.totem)
					continue;
				if(bp.type!=BodyPart.TYPE_HEAD)
					continue;
				// Counts the head totems within ±800 on X and Y of head totem i, checking only
				// later slots. When i and four others are in range, achievement 5 is unlocked for
				// the player mapped to c.
				int counter=1;
				for(int j=i+1;j<bodyPart.Length;j++) {
					BodyPart otherP=bodyPart[j];
					if(!otherP.exists || !otherP.totem)
						continue;
					if(otherP.type!=BodyPart.TYPE_HEAD)
						continue;
					var diff=otherP.loc-bp.loc;
					if(diff.X>-800 && diff.X<800 && diff.Y>-800 && diff.Y<800) {
						counter++;
						if(counter>=5) {
							var player=Game1.gamerPlayerMap.GetPlayer(c);
							if(player!=null) {
								player.achievements.achievement[5].Unlock(false);
								return;
							}
						}
					}
				}
			}
		}
	}
}
