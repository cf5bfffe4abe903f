/*
 * Runs a smoke puff that can register one hit for its owner, then drifts, slows and fades out like
 * the plain smoke puff.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class SmokeVox : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(-0.5f, 0.5f);
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(0.4f, 0.6f);
			p.draw = (int)Particle.DRAW.NONE;
			p.flags = Rand.GetRandomInt(27, 31);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			float frameTime = Game1.frameTime;
			// After a successful hit the owner is cleared to -1, so later updates skip the hit
			// test and each puff hits at most once.
			if (p.owner > -1 && HitManager.CheckHit(p))
			{
				p.owner = -1;
			}
			frameTime = Particle.AdjustFrameTime(frameTime, p);
			// Above 150 particles both checks pass, giving three drains per update. Above 100
			// there are two.
			if (Game1.pMan.totalParticles > 150)
			{
				p.frame -= frameTime;
			}
			if (Game1.pMan.totalParticles > 100)
			{
				p.frame -= frameTime;
			}
			// Once frame is below 0.25, velocity halves every update.
			if (p.frame < 0.25f)
			{
				p.traj *= 0.5f;
			}
			p.loc += p.traj * frameTime;
			p.frame -= frameTime;
			if (p.frame <= 0f)
			{
				p.exists = false;
			}
		}

		public override void Draw(Particle p, float brite)
		{
			float fade = 1f;
			if (p.frame > 0.4f)
			{
				fade = (0.5f - p.frame) * 10f;
			}
			if (p.frame < 0.1f)
			{
				fade = p.frame * 10f;
			}
			fade *= 0.6f;
			// Alpha is frame*3, with a 0.45 grey tint and a 10% vertical squash.
			DrawFromTexture(p.loc, p.flags, new Vector2(1f, 0.9f) * p.size, p.rotation, 0.45f, 0.45f, 0.45f, p.frame * 3f);
		}
	}
}
