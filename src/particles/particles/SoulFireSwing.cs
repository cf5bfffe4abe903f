/*
 * Runs a very short, stretched green swing trail: a 0.15 second sprite that spins at a random rate
 * and widens as it fades.
 */
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class SoulFireSwing : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = Rand.GetRandomInt(52, 56);
			p.owner = owner;
			p.frame = 0.15f;
			p.draw = (int)Particle.DRAW.SPRITE;
			p.rDir = Rand.GetRandomFloat(-1f, 1f);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			float frameTime = Game1.frameTime;
			frameTime = Particle.AdjustFrameTime(frameTime, p);
			// Above 100 particles frame drains three times as fast, and above 50 it drains twice
			// as fast.
			if (Game1.pMan.totalParticles > 100)
			{
				p.frame -= frameTime;
			}
			if (Game1.pMan.totalParticles > 50)
			{
				p.frame -= frameTime;
			}
			p.rotation += frameTime * p.rDir;
			p.loc += p.traj * frameTime;
			p.frame -= frameTime;
			if (p.frame <= 0f)
			{
				p.exists = false;
			}
		}

		public override void Draw(Particle p, float brite)
		{
			// The 5:2 stretch grows with (1-frame). At the start, 0.85 of size and alpha 0.45.
			// Near the end, nearly full size and almost transparent.
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(5f, 2f) * p.size * (1f - p.frame) * ScrollManager.cannedDepth[0], p.rotation, 0.5f, 1f, 0.7f, p.frame * 3f);
		}
	}
}
