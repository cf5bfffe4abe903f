/*
 * Projectile with a random life of 2 to 5. Each update it gains downward speed of 3000, turns, and
 * calls base.Update. It is removed once Z drops below 0, or when HitManager.CheckHit reports a
 * hit, which also releases 10 WOOSH particles. It has no visible sprite; its trail is what shows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;

namespace CharlieWin.particles.particles {
	public class IceSpit : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=Rand.GetRandomFloat(0,6.28f);
			p.owner=owner;
			p.frame=Rand.GetRandomFloat(2f,5f);
			p.draw = 0;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p) {
			float lastTime = p.frame;
			p.traj.Z -= 3000*Game1.frameTime;
			p.rotation += Game1.frameTime;
			base.Update(p);
			if (p.loc.Z < 0){
				p.exists = false;
				return;
			}
			
			// A hit does not return, so the trail step below can still spawn one particle in the
			// same update.
			if(HitManager.CheckHit( p )) {
				p.exists = false;
				for(int i = 0; i < 10; i++) {
					Game1.pMan.AddParticle(ParticleCatalog.WOOSH, p.loc, Rand.GetRandomVec3(50), 1, 0, 0,-1);
				}
			}
			
			// Trail particles spawn when frame*50 crosses a whole number. Each is either a falling
			// ICE_SMASH or a WOOSH that follows at half speed, with even odds.
			if((int)(lastTime*50) != (int)(p.frame*50)){
				if(Rand.CoinToss(0.5f)) {
					Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, p.loc, Rand.GetRandomVec3(-50,50,-50,50,-1000,-500), Rand.GetRandomFloat(1,2), 0, 0, -1);
				}
				else{
					// The WOOSH angle comes from the 2D direction (X, Y−Z) of the trajectory.
					Game1.pMan.AddParticle(ParticleCatalog.WOOSH, p.loc+Rand.GetRandomVec3(-10,10,-10,10,10,30), p.traj*0.5f, Rand.GetRandomFloat(0.5f,1f),Trig.GetAngle(new Vector2(p.traj.X,p.traj.Y-p.traj.Z),new Vector2()), 0, -1);
				}
			
			}
		}
		
		public override void Draw(Particle p, float brite) {
		}
	}
}
