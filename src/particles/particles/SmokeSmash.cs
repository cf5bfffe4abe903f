/*
 * Runs a short smoke puff that grows as it fades, speeds up its expiry under particle load, and
 * removes itself once it scrolls off the screen horizontally.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class SmokeSmash : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(-0.5f, 0.5f);
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(0.45f, 0.5f);
			p.draw = (int)Particle.DRAW.NONE;
			p.flags = Rand.GetRandomInt(27, 31);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			float frameTime = Game1.frameTime;
			frameTime = Particle.AdjustFrameTime(frameTime, p);
			// These extra drains use the unadjusted frame time, unlike the normal drain that
			// follows. Above 200 particles, frame drains three times as fast.
			if (Game1.pMan.totalParticles > 100)
			{
				p.frame -= Game1.frameTime;
			}
			if (Game1.pMan.totalParticles > 200)
			{
				p.frame -= Game1.frameTime;
			}
			p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;
			p.loc += p.traj * frameTime;
			p.frame -= frameTime;
			if (p.frame <= 0f)
			{
				p.exists = false;
			}
		}

		public override void Draw(Particle p, float brite)
		{
			Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(p.loc);
			// Draw also ends the particle when its screen X leaves the range from 0 to screen
			// width.
			if (screenLoc.X < 0f || screenLoc.X > MapEdit.ScrollManager.screenSize.X)
			{
				p.exists = false;
				return;
			}
			// Scale is size*(1-frame) and alpha is frame*4. At frame 0.5 the puff is half size at
			// alpha 2, and at 0.1 it is 0.9 size at alpha 0.4.
			DrawFromTexture(p.loc, p.flags, new Vector2(1f, 1f) * p.size * (1f - p.frame), p.rotation, 0.5f, 0.5f, 0.5f, p.frame * 4f);
		}
	}
}
