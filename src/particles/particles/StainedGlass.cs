/*
 * Runs a falling glass shard that spins, lands at Z 0, lies still, blinks near the end of its
 * life, and is drawn as sprite 43 tinted red or green.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles
{
	public class StainedGlass : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			// Draw treats flags 1 as green and any other value as red.
			p.flags = Rand.GetRandomInt(0, 2);
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(1f, 2f);
			p.grounded = false;
			p.rDir = Rand.GetRandomFloat(-5f, 5f);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			float frameTime = Game1.frameTime;
			frameTime = Particle.AdjustFrameTime(frameTime, p);
			p.rotation += frameTime * p.rDir;
			p.frame -= frameTime;
			if (!p.grounded)
			{
				// Gravity is a fixed 2500 and is not scaled by map gravity.
				p.traj.Z -= frameTime * 2500f;
				// Below Z 5 the shard snaps to Z 0. Once grounded, Z is pinned and velocity is
				// cleared every update.
				if (p.loc.Z < 5f)
				{
					p.loc.Z = 0f;
					p.grounded = true;
				}
			}
			else
			{
				p.loc.Z = 0f;
				p.traj = default(Vector3);
			}
			p.loc += p.traj * frameTime;
			if (p.frame <= 0f)
			{
				p.exists = false;
			}
		}

		public override void Draw(Particle p, float brite)
		{
			int tint = p.flags;
			float rotation = 0f;
			// Below frame 0.5 the shard is drawn only when (int)(frame*60) is odd, which makes it
			// blink.
			if (!(p.frame < 0.5f) || (int)(p.frame * 60f) % 2 != 0)
			{
				float red = 1f;
				float green = 0.2f;
				float blue = 0.2f;
				if (tint == 1)
				{
					red = 0.2f;
					green = 1f;
					blue = 0.2f;
				}
				if (!p.grounded)
				{
					rotation = p.rotation;
				}
				if (float.IsNaN(rotation))
				{
					rotation = 0f;
				}
				// The shard uses a fixed scale of 2 and ignores size. Grounded shards draw
				// unrotated.
				Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 43, new Vector2(1f, 1f) * 2f * MapEdit.ScrollManager.cannedDepth[0], rotation, red, green, blue, 1f);
			}
		}
	}
}
