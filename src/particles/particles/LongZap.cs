/*
 * Flickering spark with a life of 0.5. It moves along traj while spinning at a random rate. When
 * the particle count is above 50 it ages an extra frameTime, and another when above 100, so at
 * most three times as fast. Each time frame*60 crosses a whole number, there is an even chance of
 * re-rolling its rotation, spin direction and sprite. Draw scales the sprite and, for rotations
 * between 0 and 0.5, adds two glow entries.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using MapEdit;
using CharlieWin.debug;

namespace CharlieWin.particles.particles {
	public class LongZap : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rDir=Rand.GetRandomFloat(-1,1);
			p.flags=Rand.GetRandomInt(78,82);
			p.owner=owner;
			p.frame=0.5f;
			p.draw = 1;
			
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p) {
			float frameTime = Game1.frameTime;
			
			// The adjusted frameTime drives movement and normal ageing. The crowding penalties and
			// spin use raw Game1.frameTime.
			frameTime = Particle.AdjustFrameTime( frameTime, p );
			
			float lastTime=p.frame;
			
			if( Game1.pMan.totalParticles > 100) {
				p.frame -= Game1.frameTime;
			}
			if( Game1.pMan.totalParticles > 50) {
				p.frame -= Game1.frameTime;
			}
			
			p.rotation+=Game1.frameTime*p.rDir*10;
			
			p.loc+=p.traj*frameTime;
			p.frame-=frameTime;
			
			if ((int)(p.frame*60) != (int)(lastTime*60) && Rand.CoinToss(0.5f)){
				p.rotation=Rand.GetRandomFloat(0,6.28f);
				p.rDir=Rand.GetRandomFloat(-1,1);
				p.flags=Rand.GetRandomInt(78,82);
			}
			
			if (p.frame <= 0)
				p.exists = false;
		}
		
		public override void Draw(Particle p, float brite) {
			
			float fade=1;
			if (p.frame<0.1f){
				fade=p.frame*10;
			}
			
			// The sprite shrinks over the last 0.1 of life. Two colour arguments follow the
			// rotation. Alpha is frame*10, so it stays at 1 or above until frame drops under 0.1.
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0),
				p.flags, 
				new Vector2(1,1)*p.size*ScrollManager.cannedDepth[0]*fade,
				p.rotation,
				p.rotation*0.1f, p.rotation*0.1f, 1,
				p.frame*10);
				
				
   			// Glow strength is a triangle over rotation, peaking at rotation 0.25 with a value of
   			// 1.25. For example, rotation 0.1 gives 0.5. One glow is added at ground height below
   			// the spark and one at the spark itself.
   			if (p.rotation>0.0f && p.rotation<0.5f){
   				float brite2Mod=p.rotation;
   				if (p.rotation>0.25){
   					brite2Mod=0.5f-brite2Mod;
   				}
   				brite2Mod*=5;
				Game1.map.glowMgr.Add(0, ScrollManager.GetScreenLoc(new Vector3(p.loc.X,p.loc.Y,Game1.Map().GetGround( p.loc )),1), 0.1f*brite2Mod,0.15f*brite2Mod, 0.2f*brite2Mod, 0.2f*fade, -1 );
				Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(p.loc,1), 0.1f*brite2Mod,0.15f*brite2Mod, 0.2f*brite2Mod, 0.2f*fade, -1 );
			}
		}
	}
}
