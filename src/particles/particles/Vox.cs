/*
 * Runs a 0.5 second slash sprite that points along its screen velocity, can register one hit for
 * its owner, and grows while fading in and out.
 */
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class Vox : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			// The angle runs from the projected velocity toward the origin, and Draw adds 3.14 to
			// turn it around.
			p.rotation = Trig.GetAngle(ScrollManager.GetScreenLoc(traj, 1f), ScrollManager.GetScreenLoc(default(Vector3), 1f));
			p.flags = Rand.GetRandomInt(69, 73);
			p.owner = owner;
			p.frame = 0.5f;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			float frameTime = Game1.frameTime;
			// The owner is cleared after a hit, so each particle hits at most once.
			if (p.owner > -1 && HitManager.CheckHit(p))
			{
				p.owner = -1;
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
			float alpha = 1f;
			// Fades in from 0.5 to 0.4 (frame 0.45 gives 0.5), stays full, then fades below 0.1.
			// The result is scaled by 0.6.
			if (p.frame > 0.4f)
			{
				alpha = (0.5f - p.frame) * 10f;
			}
			if (p.frame < 0.1f)
			{
				alpha = p.frame * 10f;
			}
			alpha *= 0.6f;
			// Scale is size*(0.5-frame)*3, growing from 0 to 1.5 times size by the end.
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * p.size * (0.5f - p.frame) * 3f * MapEdit.ScrollManager.cannedDepth[0], p.rotation + 3.14f, 1f, 1f, 1f, alpha);
		}
	}
}
