/*
 * Ice shard with a random sprite and a life between 0.45 and 0.5. It sinks, drifts left at the
 * highway speed, and never goes below ground + 16. It is removed early if it leaves the screen
 * horizontally while being drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using MapEdit;
using CharlieWin.debug;
using CharlieWin.sfx;

namespace CharlieWin.particles.particles {
	public class IceSmash : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=Rand.GetRandomFloat(-0.5f,0.5f);
			p.owner=owner;
			p.frame=Rand.GetRandomFloat(0.45f, 0.5f);
			p.draw = 1;
			p.flags=Rand.GetRandomInt(27,31);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p) {
			float frameTime = Game1.frameTime;
			
			// The adjusted frameTime drives movement and the normal ageing. Gravity, the highway
			// drift and the crowding penalty below use the raw Game1.frameTime.
			frameTime = Particle.AdjustFrameTime( frameTime, p );
			
			p.traj.Z -= Game1.frameTime*500;
			
			// When there are more than 100 particles, shards age an extra frameTime each update,
			// which roughly halves their life.
			if( Game1.pMan.totalParticles > 100)
				p.frame -= Game1.frameTime;
			
			p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed()*Game1.frameTime;
			p.loc+=p.traj*frameTime;
			p.frame-=frameTime;
			
			float ground = Game1.Map().GetGround( p.loc ) + 16;
			// The shard is held at the floor rather than bounced. Its velocity is left unchanged.
			if(p.loc.Z < ground ) {
				p.loc.Z = ground;
			}
			
			if (p.frame <= 0)
				p.exists = false;
		}
		
		public override void Draw(Particle p, float brite) {
			Vector2 screenloc = ScrollManager.GetScreenLoc(p.loc,0);
			if( screenloc.X < 0 || screenloc.X > ScrollManager.screenSize.X) {
				p.exists = false; 
				return;
			}
			
			// Size grows as life runs out, about 0.55×size at spawn and reaching size at the end.
			// Alpha is frame*4, so it only drops below 1 in the last quarter unit of life.
			DrawFromTexture(p.loc, p.flags, new Vector2(1,1)*p.size*(1.0f-p.frame), p.rotation, 0.5f,0.5f,0.5f, p.frame*4);
		}
	}
}
