/*
 * Works the same as IceVox: a one-hit CheckHit while owner is above -1, a 0.5 life, and a trail
 * spawned at each whole-number crossing of frame*30. The trail is HEALTH particles rising at 100,
 * passed the current owner. Draw uses the same growth and fade curves, but passes 1, 0, 0 as the
 * three colour arguments.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using MapEdit;
using CharlieWin.debug;
using CharlieWin.sfx;

namespace CharlieWin.particles.particles {
	public class LeechVox : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=Trig.GetAngle(ScrollManager.GetScreenLoc(traj, 1), ScrollManager.GetScreenLoc(new Vector3(),1));
			p.flags=Rand.GetRandomInt(69,73);
			p.owner=owner;
			p.draw=1;
			p.frame=0.5f;
			
			
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p) {
			float frameTime = Game1.frameTime;
			
			// After the first hit, owner becomes -1, which stops further checks and is also passed
			// to trail particles spawned later.
			if (p.owner>-1 && HitManager.CheckHit(p)){
				p.owner=-1;
			}
			float lastTime=p.frame;
			
			p.loc+=p.traj*frameTime;
			p.frame-=frameTime;
			
			if ((int)(p.frame*30) != (int)(lastTime*30)){
				Game1.pMan.AddParticle(ParticleCatalog.HEALTH,p.loc+Rand.GetRandomVec3(0,0,(0.5f-p.frame)*300), new Vector3(0,0,100), Rand.GetRandomFloat(0.1f,0.2f),0, 0 , p.owner);
			}
			
			if (p.frame <= 0)
				p.exists = false;
		}
		
		public override void Draw(Particle p, float brite) {
			
			float fade=1;
			// Fade in over the first 0.1 of life and out over the last 0.1, scaled to a peak of
			// 0.6. Size grows as frame falls.
			if (p.frame>0.4f){
				fade=(0.5f-p.frame)*10;
			}
			if (p.frame<0.1f){
				fade=p.frame*10;
			}
			fade*=0.6f;
			
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0),
				p.flags, 
				new Vector2(1,1)*p.size*(0.5f-p.frame)*3*ScrollManager.cannedDepth[0],
				p.rotation+3.14f, 1, 0,0, 
				fade);
		}
	}
}
