/*
 * Runs one falling debris chunk: Init gives it a random 1 to 2 second life and spin, Update
 * applies scroll, gravity and landing each frame, and Draw renders its cell from the smash-bits
 * texture. Update and Draw share the particle's frame, grounded and flags fields, and flags
 * doubles as the texture cell index.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class SmashBit : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = flags;
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(1f, 2f);
			p.grounded = false;
			p.rDir = Rand.GetRandomFloat(-1f, 1f);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			float frameTime = Game1.frameTime;
			// Highway scrolling uses the raw frame time, before AdjustFrameTime, so drift keeps
			// pace with the level.
			p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;
			frameTime = Particle.AdjustFrameTime(frameTime, p);
			p.rotation += frameTime * p.rDir;
			float prevFrame = p.frame;
			p.frame -= frameTime;
			// In hotel mode the clamp holds frame at 0.5, so the particle never reaches zero and
			// never enters the blinking range in Draw.
			if (p.frame < 0.5f && Game1.map.specialModeMgr.IsHotelMode())
			{
				p.frame = 0.5f;
			}
			if (!p.grounded)
			{
				if (!Game1.map.specialModeMgr.IsMoat() && Game1.map.Map().TestCol(p.loc))
				{
					// Hitting a wall cancels horizontal motion, so the chunk drops straight down.
					p.traj.X = (p.traj.Y = 0f);
				}
				p.traj.Z -= frameTime * 2500f * Game1.map.gravity;
				int cell = p.flags;
				// For these cells the fall is capped at -400. Each time frame crosses a half-unit
				// boundary, for example 1.6 to 1.49 (3 to 2), there is a 60% chance to pick a new
				// X speed, size and rotation.
				if ((cell == 23 || cell == 24 || cell == 25 || cell == 308 || cell == 309) && p.traj.Z < -400f)
				{
					p.traj.Z = -400f;
					if ((int)(p.frame * 2f) != (int)(prevFrame * 2f) && Rand.CoinToss(0.6f))
					{
						p.traj.X = Rand.GetRandomFloat(-600f, 600f);
						p.size = Rand.GetRandomFloat(-1f, 1f);
						p.rotation = Rand.GetRandomFloat(-1f, 1f);
					}
				}
				float ground = Game1.Map().GetGround(p.loc);
				// Landing triggers within 5 units above the ground. On a lava floor the chunk is
				// removed at once.
				if (p.loc.Z < ground + 5f)
				{
					p.loc.Z = ground;
					p.grounded = true;
					if (Game1.map.specialModeMgr.GetFloorIsLava())
					{
						p.exists = false;
						return;
					}
				}
			}
			else
			{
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
			int cell = p.flags;
			float rotation = 0f;
			if (cell < 0)
			{
				return;
			}
			try
			{
				// Probing the cell skips drawing when the index is out of range, since the catch
				// returns.
				_ = Game1.drawMgr.GetSmashbitsTexture().cell[cell];
			}
			catch
			{
				return;
			}
			// Below frame 0.5 the chunk is drawn only when (int)(frame*60) is odd. For example 0.3
			// gives 18 and is hidden, while 0.31 gives 18.6, which truncates to 18 and is also
			// hidden.
			if (!(p.frame < 0.5f) || (int)(p.frame * 60f) % 2 != 0)
			{
				if (!p.grounded)
				{
					rotation = p.rotation;
				}
				if (float.IsNaN(rotation))
				{
					rotation = 0f;
				}
				Game1.drawMgr.GetSmashbitsTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), cell, new Vector2(1f, 1f) * 0.8f * MapEdit.ScrollManager.cannedDepth[0], rotation, brite, brite, brite);
			}
		}
	}
}
