/*
 * Short sparkle drawn as two thin crossed bars of sprite 14 that turn as frame changes and fade in
 * and out; Update only defers to the base particle.
 */
using Microsoft.Xna.Framework;
using MapEdit;


namespace CharlieWin.particles.particles.glows{
	public class Glint : BaseParticle{
		
		public override void Init(Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner){
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			// Random start angle over about one full turn in radians.
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.owner = owner;
			p.frame = 0.5f;
			p.draw = 1;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p){
			base.Update(p);
		}
		
		public override void Draw(Particle p, float brite){
			float alpha = 1f;
			// Alpha is 0 at frame 0.5, peaks at 1 at frame 0.25 and returns to 0 at frame 0, e.g.
			// frame 0.4 gives 0.4.
			if (p.frame < 0.25f){
				alpha = p.frame * 4f;
			}
			else {
				alpha = (0.5f - p.frame) * 4f;
			}
			// Scales of 1 by 0.1 and 0.1 by 1 make a horizontal and a vertical bar, both rotated
			// by p.rotation plus twice frame.
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0), 14, new Microsoft.Xna.Framework.Vector2(1f, 0.1f) * ScrollManager.cannedDepth[0], p.rotation + p.frame * 2.0f, 1f, 1f, 1f, alpha);
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0), 14, new Microsoft.Xna.Framework.Vector2(0.1f, 1f) * ScrollManager.cannedDepth[0], p.rotation + p.frame * 2.0f, 1f, 1f, 1f, alpha);
		}
	}
}
