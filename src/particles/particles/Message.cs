/*
 * Sprite message, with p.flags as the sprite index and a life of 1, that flickers and pops in
 * vertically.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using CharlieWin.debug;

namespace CharlieWin.particles.particles {
	public class Message : BaseParticle {
		
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=new Vector3(0,0,100);
			p.flags=flags;
			p.frame=1f;
			
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Draw(Particle p, float brite) {
			// (int)(frame*20) % 2 alternates every 0.05 units of life, switching two colour
			// channels between 0.7 and 1.0.
			float flicker = ((int)(p.frame*20)%2)*0.3f + 0.7f;
			
			float scale_mod = 1;
			// The message is stretched vertically during the first 0.1 of life. For example, at
			// frame 0.95 scale_mod is 2.
			if (p.frame > 0.9f) {
				scale_mod += (p.frame - 0.9f) * 20;
			}
			
			DrawFromTexture(p.loc, p.flags, new Vector2(1,scale_mod), 0, flicker, 1, flicker, 1);
		}
	}
}
