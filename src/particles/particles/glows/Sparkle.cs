/*
 * A tiny point of sprite 14 at a tenth of normal scale, drawn in white, that fades in and out over
 * half a unit of frame.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.glows
{
	public class Sparkle : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.flags = Rand.GetRandomInt(52, 56);
			p.owner = owner;
			p.frame = 0.5f;
			p.draw = 0;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			base.Update(p);
		}
		public override void Draw(Particle p, float brite)
		{
			float alpha = 1f;
			// Triangle fade: 0 at frame 0.5, 1 at 0.25 and 0 again at 0, e.g. 0.4 at both frame
			// 0.4 and frame 0.1.
			alpha = ((!((double)p.frame < 0.25)) ? ((0.5f - p.frame) * 4f) : (p.frame * 4f));
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 14, new Vector2(0.1f, 0.1f) * MapEdit.ScrollManager.cannedDepth[0], 0f, 1f, 1f, 1f, alpha);
		}
	}
}
