/*
 * Sprite that slides along traj for 0.5 units of life. While owner is above -1 it calls
 * HitManager.CheckHit each update, and the first hit sets owner to -1, so it hits once. It spawns
 * a small ICE_SMASH each time frame*30 crosses a whole number, passing the current owner on. Draw
 * makes the sprite grow with age and fade in and out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using MapEdit;
using CharlieWin.debug;
using CharlieWin.sfx;

namespace CharlieWin.particles.particles {
	public class IceVox : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			// The rotation is the on-screen angle between the projected trajectory and the
			// projected origin, so the sprite lines up with its motion.
			p.rotation=Trig.GetAngle(ScrollManager.GetScreenLoc(traj, 1), ScrollManager.GetScreenLoc(new Vector3(),1));
			p.flags=Rand.GetRandomInt(69,73);
			p.owner=owner;
			p.draw=1;
			p.frame=0.5f;
			
			
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p) {
			float frameTime = Game1.frameTime;
			
			if (p.owner>-1 && HitManager.CheckHit(p)){
				p.owner=-1;
			}
			float lastTime=p.frame;
			
			p.loc+=p.traj*frameTime;
			p.frame-=frameTime;
			
			if ((int)(p.frame*30) != (int)(lastTime*30)){
				// The value passed here grows from 0 to 150 as the particle ages. Each trail
				// particle rises at 100 in Z.
				Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH,p.loc+Rand.GetRandomVec3(0,0,(0.5f-p.frame)*300), new Vector3(0,0,100), Rand.GetRandomFloat(0.1f,0.2f),0, 0 , p.owner);
			}
			
			if (p.frame <= 0)
				p.exists = false;
		}
		
		public override void Draw(Particle p, float brite) {
			
			float fade=1;
			if (p.frame>0.4f){
				// The sprite fades in over the first 0.1 of life and out over the last 0.1, with a
				// peak alpha of 0.6. For example, at frame 0.45 the fade is 0.5 × 0.6 = 0.3.
				fade=(0.5f-p.frame)*10;
			}
			if (p.frame<0.1f){
				fade=p.frame*10;
			}
			fade*=0.6f;
			
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0),
				p.flags, 
				new Vector2(1,1)*p.size*(0.5f-p.frame)*3*ScrollManager.cannedDepth[0],
				p.rotation+3.14f, 1, 1,1, 
				fade);
		}
	}
}
