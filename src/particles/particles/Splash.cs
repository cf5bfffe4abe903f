/*
 * Runs a water droplet from sprites 9 to 14 under gravity and leftward drift. It is removed when
 * it nears Z 0 or when its life ends, and its life drains faster under particle load.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class Splash : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0f, MathHelper.TwoPi);
			p.flags = Rand.GetRandomInt(9, 14);
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(1f, 2f);
			p.grounded = false;
			p.rDir = Rand.GetRandomFloat(-3f, 3f);
			p.draw = (int)Particle.DRAW.SPRITE;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			float frameTime = Game1.frameTime;
			// The three load checks stack. Above 150 particles frame drains four times as fast,
			// above 100 three times, and above 50 twice.
			if (Game1.pMan.totalParticles > 150)
			{
				p.frame -= frameTime;
			}
			if (Game1.pMan.totalParticles > 100)
			{
				p.frame -= frameTime;
			}
			if (Game1.pMan.totalParticles > 50)
			{
				p.frame -= frameTime;
			}
			frameTime = Particle.AdjustFrameTime(frameTime, p);
			p.rotation += frameTime * p.rDir;
			p.frame -= frameTime;
			// Shark-shooter mode uses a lighter pull, 900 instead of 1900, so droplets arc higher
			// and longer.
			if (Game1.map.specialModeMgr.IsSharkShooter())
			{
				p.traj.Z -= frameTime * 900f;
			}
			else
			{
				p.traj.Z -= frameTime * 1900f;
			}
			p.traj.X -= frameTime * 200f;
			// The check comes before movement, so a droplet that ends below Z 5 is removed on the
			// next update.
			if (p.loc.Z < 5f)
			{
				p.exists = false;
				return;
			}
			p.loc += p.traj * frameTime;
			if (p.frame <= 0f)
			{
				p.exists = false;
			}
		}

		public override void Draw(Particle p, float brite)
		{
			float alpha = 1f;
			// While falling below Z 50, alpha scales with height. For example, Z 25 gives half
			// alpha.
			if (p.traj.Z < 0f && p.loc.Z < 50f)
			{
				alpha = p.loc.Z / 50f;
			}
			// rDir picks the tint. For example rDir 0.5 gives 2, which is even, so a fixed blue
			// tint is used. rDir 0.3 gives 1, so the brite-based tint is used.
			if ((int)(p.rDir * 5f) % 2 == 0)
			{
				Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * p.size * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 0.6f, 0.8f, 1f, 0.2f * alpha);
				return;
			}
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * p.size * MapEdit.ScrollManager.cannedDepth[0], p.rotation, brite * 0.9f, brite, brite, 0.2f * alpha);
		}
	}
}
