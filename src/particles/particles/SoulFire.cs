/*
 * Runs a green ember from the sprites texture with a fixed 0.3 second life, a steady spin, and
 * optional floor and body glows.
 */
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class SoulFire : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.flags = Rand.GetRandomInt(52, 56);
			p.owner = owner;
			p.frame = 0.3f;
			p.draw = (int)Particle.DRAW.SPRITE;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			// Under load this extra drain uses the unadjusted frame time, so it halves the
			// remaining life.
			if (Game1.pMan.totalParticles > 100)
			{
				p.frame -= Game1.frameTime;
			}
			float frameTime = Game1.frameTime;
			frameTime = Particle.AdjustFrameTime(frameTime, p);
			p.rotation += frameTime;
			p.loc += p.traj * frameTime;
			p.frame -= frameTime;
			// The test is strictly below zero, so a frame of exactly 0 survives one more update.
			if (p.frame < 0f)
			{
				p.exists = false;
			}
		}

		public override void Draw(Particle p, float brite)
		{
			// Alpha is frame*5, so it starts at 1.5 and fades linearly. The tint is mostly green.
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * p.size * ScrollManager.cannedDepth[0], p.rotation, 0.1f, 1f, 0.1f, p.frame * 5f);
			// Only sprite 52 adds glows: one projected to floor height (Z 0) and one at the
			// ember's own height, both scaled by size.
			if (p.flags == 52)
			{
				Game1.map.glowMgr.Add(0, ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, 0f), 1f), 0.1f, 0.01f, 0.1f, 0.2f * p.size);
				Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(p.loc, 1f), 0.1f, 0.01f, 0.1f, 0.3f * p.size);
			}
		}
	}
}
