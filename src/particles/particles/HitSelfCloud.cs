/*
 * Invisible emitter with a life of 5 that sends up puffs and applies buff 15 to nearby characters.
 * p.frame is saved before base.Update so that changes to it across the call can be detected. Puffs
 * appear every 0.2 units of change while frame is above 1. The buff check runs once every 0.1
 * units of change and skips the owner's index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using CharlieWin.debug;
using CharlieWin.sfx;
using CharlieWin.character;

namespace CharlieWin.particles.particles {
	public class HitSelfCloud : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			// The location is stored 800 lower in Y. Update adds the 800 back before using it.
			p.loc.Y-=800;
			p.traj=traj;
			p.size=size;
			p.owner=owner;
			p.frame=5;
			p.draw=1;
			
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p) {
			float lastTime = p.frame;
			base.Update(p);
			
			Vector3 loc=p.loc+new Vector3(0,800,0);
			
			// cloudPos grows from 0 to 5 as frame falls. It widens both the puff scatter in Y and
			// the Y range of the buff box.
			float cloudPos=5-p.frame;
			
			if (p.frame>1){
				if((int)(lastTime*5) != (int)(p.frame*5)){
					Game1.pMan.AddParticle(ParticleCatalog.MOD_CLOUD, loc+Rand.GetRandomVec3(-100,100,cloudPos*-50,cloudPos*50,300,400), Rand.GetRandomVec3(-50,50,-20,20,-100,0), Rand.GetRandomFloat(2f,3f),0,15, 0);
				}
			}
			
			// The check is skipped while frame is still at or above 5, and on any update where
			// frame*10 stays in the same whole number.
			if (p.frame >= 5 || (int)(lastTime*10) == (int)(p.frame*10)){
				return;
			} else {
			
				for (int i=0; i<Game1.character.Length;i++){
					if (i != p.owner){
						Vector3 sub=Game1.character[i].loc-loc;
						// The box is ±120 in X and ±(100 + cloudPos*5) in Y; Z is not checked. For
						// example, at cloudPos 4 the Y range is ±120.
						if (sub.X>-120 && sub.X<120 && sub.Y>-100-cloudPos*5 && sub.Y<100+cloudPos*5){
							Game1.character[i].buffs.SetBuff(15, 5);
						}
					}
				}
			}
		}
		
		public override void Draw(Particle p, float brite) {
		}
	}
}
