/*
 * Floating health icon. Its sprite comes from GetRandomInt(143, 145) and is stored in flags. It
 * spins at a random rate and fades in and out on the same frame-based alpha ramp as Glint.
 */
using CharlieWin.character;
using CharlieWin.smashable;
using MapEdit;

namespace CharlieWin.particles.particles.glows{
	public class Health : BaseParticle{
		
		public override void Init(Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner){
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = 0f;
			p.flags = Rand.GetRandomInt(143, 145);
			p.owner = owner;
			p.frame = 0.5f;
			p.draw = 1;
			// Spin rate between -1 and 1, added to rotation on each Update after scaling by
			// Game1.frameTime.
			p.rDir = Rand.GetRandomFloat(-1f, 1f);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p){
			p.rotation += p.rDir * Game1.frameTime;
			base.Update(p);
		}
		
		public override void Draw(Particle p, float brite){
			float alpha = 1f;
			if (p.frame < 0.25f){
				alpha = p.frame * 4f;
			}
			else {
				alpha = (0.5f - p.frame) * 4f;
			}
			// Here flags serves as the sprite index, and the scale grows with p.size.
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Microsoft.Xna.Framework.Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * (float)((double)p.size / 1.0), p.rotation, 1f, 0f, 0f, alpha);
		}
	}
}
