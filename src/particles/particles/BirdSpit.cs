/*
 * Acid projectile that flies along its trajectory through the base Update. It dies when it drops
 * below Z 0. It also dies on a hit, which bursts ten ACID_SWING particles. Its sprite cell is
 * re-rolled every update, and it leaves a trail of acid particles about fifty times per second.
 */
using CharlieWin;
using CharlieWin.netplay;
using MapEdit;
using SheetEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CharlieWin.particles.particles
{
	public class BirdSpit : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(2, 5);
			p.draw = 0;
			p.size = 1;
			// The sprite is aimed along the on-screen direction of travel, (X, Y − Z), because
			// height moves a sprite up the screen. A quarter turn is then added.
			p.rotation = Trig.GetAngle(new Vector2(0, 0), new Vector2(p.traj.X, p.traj.Y - p.traj.Z)) + MathHelper.PiOver2;
			// flags holds the sprite cell, picked at random from the 121–124 range. Update
			// re-rolls it every frame, which animates the spit.
			p.flags = Rand.GetRandomInt(121, 124);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			// lastTime keeps the life value from before base.Update, so the trail check below can
			// see whether a tick boundary was crossed.
			float lastTime = p.frame;
			base.Update(p);

			if (p.loc.Z < 0)
			{
				p.exists = false;
				return;
			}
			p.flags = Rand.GetRandomInt(121, 124);
			if (HitManager.CheckHit(p))
			{
				p.exists = false;
				for (int a = 0; a < 10; a++)
					Game1.pMan.AddParticle(ParticleCatalog.ACID_SWING, p.loc, Rand.GetRandomVec3(50f),
					                       1f, 0f, 0, -1);
			}
			// Truncating frame × 50 changes each time the countdown crosses a 1/50 s boundary.
			// This gives about fifty trail emissions per second whatever the frame rate, with at
			// most one per update. For example, 2.013 gives 100 and 1.996 gives 99, so a trail
			// particle is emitted.
			if ((int)(lastTime * 50) != (int)(p.frame * 50))
			{
				// Half the time a drop falls with a downward Z of −1000 to −500. Otherwise a swing
				// particle spawns slightly above, at half the projectile's velocity.
				if (Rand.CoinToss(0.5f))
				{
					Game1.pMan.AddParticle(ParticleCatalog.ACID, p.loc, Rand.GetRandomVec3(-50f, 50f, -50f, 50f, -1000f, -500f),
					                       Rand.GetRandomFloat(1, 2), 0f, 0, -1);
				}
				else
				{
					Game1.pMan.AddParticle(ParticleCatalog.ACID_SWING, p.loc + Rand.GetRandomVec3(-10f, 10f, -10f, 10f, 10f, 30f),
					                       Vector3.Multiply(p.traj, 0.5f), Rand.GetRandomFloat(0.5f, 1f), Trig.GetAngle(new Vector2(p.traj.X, p.traj.Y - p.traj.Z), new Vector2(0, 0)), 0, -1);
				}
			}
		}

		public override void Draw(Particle p, float brite)
		{
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1, 1) * p.size * ScrollManager.cannedDepth[0],
			                                       p.rotation, 0.5f, 1f, 0f, p.frame * 2);
		}
	}
}
