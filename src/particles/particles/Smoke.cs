/*
 * Runs a rising smoke puff that lives 0.4 to 0.6 seconds and fades faster when many particles are
 * alive.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class Smoke : BaseParticle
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
			frameTime = Particle.AdjustFrameTime(frameTime, p);
			p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;
			p.loc.Z += frameTime * 100f;
			// When more than 150 particles exist, both checks pass and frame drains three times as
			// fast as normal. Above 100 it drains twice as fast.
			if (Game1.pMan.totalParticles > 150)
			{
				p.frame -= frameTime;
			}
			if (Game1.pMan.totalParticles > 100)
			{
				p.frame -= frameTime;
			}
			if (p.frame < 0.25f)
			{
				// Below 0.25 the velocity is halved on every update, so the puff quickly stalls.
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
			// Alpha is frame*3, so a fresh 0.6 puff starts at 1.8 and fades out as frame falls.
			DrawFromTexture(p.loc, p.flags, new Vector2(1f, 0.9f) * p.size, p.rotation, 0.45f, 0.45f, 0.45f, p.frame * 3f);
		}
	}
}
