/*
 * A short glow of sprite 146 that spins with a random direction and fades in and out over half a
 * unit of frame.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.glows
{
	public class Shield : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = 0f;
			p.flags = 146;
			p.owner = owner;
			p.frame = 0.5f;
			p.draw = 1;
			// This is the spin rate, between -1 and 1, multiplied by frameTime in Update.
			p.rDir = Rand.GetRandomFloat(-1f, 1f);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			p.rotation += p.rDir * Game1.frameTime;
			base.Update(p);
		}
		public override void Draw(Particle p, float brite)
		{
			float alpha = 1f;
			// Triangle fade: 0 at frame 0.5 and 1 at 0.25, e.g. 0.4 at both frame 0.4 and frame
			// 0.1.
			alpha = ((!((double)p.frame < 0.25)) ? ((0.5f - p.frame) * 4f) : (p.frame * 4f));
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation, 0.1f, 0.2f, 1f, alpha);
		}
	}
}
