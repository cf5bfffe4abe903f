/*
 * Runs a steam puff with a 3 second life: Init jitters its position and velocity, aims it along
 * its screen motion and plays a sound if it is near the view. Update slows and spins it, and Draw
 * shapes its size and alpha by life phase.
 */
using MapEdit;
using CharlieWin.sfx;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles
{
	public class Steam : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.loc.X += Rand.GetRandomFloat(0f, 20f);
			p.traj += Rand.GetRandomVec3(-60f, 30f, -50f, 50f, -50f, 50f);
			p.size = Rand.GetRandomFloat(0.5f, 1f);
			// The screen vertical is taken as Y minus Z, so the rotation follows the puff's
			// on-screen direction.
			p.rotation = Trig.GetAngle(default(Vector2), new Vector2(p.traj.X, p.traj.Y - p.traj.Z));
			p.owner = owner;
			p.frame = 3f;
			p.draw = (int)Particle.DRAW.SPRITE;
			p.flags = Rand.GetRandomInt(27, 31);
			p.rDir = Rand.GetRandomFloat(-1f, 1f);
			Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);
			// The sound plays only when the puff is within 100 pixels of the screen horizontally.
			if (screenLoc.X > -100f && screenLoc.X < ScrollManager.screenSize.X + 100f)
			{
				Sound.PlaySpre(Sound.SPRE_STEAM);
			}
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			float prevFrame = p.frame;
			if (p.frame < 2f)
			{
				// Spin speeds up as frame falls below 2, scaled by (2-frame).
				p.rotation += p.rDir * (2f - p.frame) * Game1.frameTime * 2f;
				if (p.traj.Y > 100f)
				{
					p.traj.Y -= Game1.frameTime * 100f;
				}
			}
			// The slowdowns stack. Below frame 2 with Y over 100, both the 100 rules apply, and
			// below 1.5 a further 180 applies while Y is positive.
			if (p.frame < 2.5f && p.traj.Y > 100f)
			{
				p.traj.Y -= Game1.frameTime * 100f;
			}
			if (p.frame < 1.5f && p.traj.Y > 0f)
			{
				p.traj.Y -= Game1.frameTime * 180f;
			}
			base.Update(p);
			HitManager.CheckHit(p);
			if (!((int)(prevFrame * 5f) == (int)(p.frame * 5f)))
			{
				Rand.CoinToss(0.5f);
			}
		}

		public override void Draw(Particle p, float brite)
		{
			float num = (3f - p.frame) * 2f;
			if (num > 0.9f)
			{
				num = 0.9f;
			}
			float alpha = 1f;
			// The puff is hidden above 2.7 and fades in until 2.5 (frame 2.6 gives 0.5). It stays
			// fully opaque down to frame 2, then alpha becomes frame/2. The final value is scaled
			// by 0.7.
			if (p.frame > 2.7f)
			{
				alpha = 0f;
			}
			else if (p.frame > 2.5f)
			{
				alpha = (2.7f - p.frame) * 5f;
			}
			if (p.frame < 2f)
			{
				alpha = p.frame / 2f;
			}
			alpha *= 0.7f;
			Vector2 v = new Vector2(1f, 1f);
			// Early on the puff is wide and flat. Frame 2.6 gives 2 by 0.8.
			if (p.frame > 2.5f)
			{
				v.X += (p.frame - 2.5f) * 10f;
				v.Y -= (p.frame - 2.5f) * 2f;
			}
			// Below frame 2 the puff grows, with X capped at 3. Frame 1 gives 3 by 3, and frame 0
			// gives 3 by 5.
			if (p.frame < 2f)
			{
				v.X += (2f - p.frame) * 2f;
				v.Y += (2f - p.frame) * 2f;
				if (v.X > 3f)
				{
					v.X = 3f;
				}
			}
			DrawFromTexture(p.loc, p.flags, new Vector2(1f, 1f) * v, p.rotation, 1f, 1f, 1f, alpha, SpriteEffects.None);
		}
	}
}
