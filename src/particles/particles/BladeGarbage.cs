/*
 * Debris thrown with gravity that spins toward its X direction of travel. It bounces on the map
 * ground. While it has an owner it sheds sparkles and can hit something once. On a hit it loses
 * its owner and pops back up. In its last half second it blinks before vanishing.
 */
using CharlieWin;
using CharlieWin.netplay;
using MapEdit;
using SheetEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CharlieWin.particles.particles
{
	public class BladeGarbage : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			// Sprite cell 95, with a 25% chance of cell 147 instead.
			p.flags = 95;
			if(Rand.CoinToss(0.25f)) p.flags = 147;
			p.owner = owner;
			p.frame = 5f;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float lastTime = p.frame;
			base.Update(p);

			if(p.traj.X > 0) p.rotation += Game1.frameTime*5f;
			if(p.traj.X < 0) p.rotation -= Game1.frameTime*5f;

			p.traj.Z -= Game1.frameTime*2500f;
			float ground = Game1.Map().GetGround(p.loc);
			// A bounce happens only while the particle is both under the ground and still falling.
			// The traj.Z < 0 test stops the speed flipping again on the next update if it is still
			// below. For example, a traj.Z of −800 becomes 400 upward, and X speed keeps 40%.
			if(p.loc.Z < ground && p.traj.Z < 0)
			{
				// The first landing caps the remaining life at half a second, which also starts
				// the blinking in Draw.
				if(p.frame > 0.5f) p.frame = 0.5f;
				p.traj.Z = -0.5f * p.traj.Z;
				p.traj.X = 0.4f * p.traj.X;
			}

			// Only owned debris, owner above −1, sparkles and checks hits.
			if(p.owner > -1)
			{
				// A sparkle roll happens each time the countdown crosses a 1/50 s step, but only
				// before the last half second.
				if(p.frame > 0.5f && (int)(lastTime*50) != (int)(p.frame*50)) {
					if(Rand.CoinToss(0.3f))
						Game1.pMan.AddParticle(ParticleCatalog.SPARKLE, ( p.loc + Rand.GetRandomVec3(50) ),
					                       new Vector3(0, 0, 30), Rand.GetRandomFloat(0.25f, 0.95f), 0f, 0, -1);
				}

				if(HitManager.CheckHit(p))
				{
					// Clearing the owner stops further hit checks and sparkles. The reversed,
					// 90%-reduced X speed and the 500 upward Z kick knock the debris away.
					p.owner = -1;
					p.traj.X = -p.traj.X * 0.1f;
					p.traj.Z = 500;
				}
			}
		}

		public override void Draw(Particle p, float brite)
		{
			// Blinking: in the last half second, drawing is skipped whenever frame × 60 truncates
			// to an even number, so the sprite toggles every 1/60 s.
			if(p.frame < 0.5f && (int)(p.frame*60) % 2 == 0) return;

			if(p.flags == 166)
				for(int a = 0; a < 4; a++) {
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1, 1) * ScrollManager.cannedDepth[0]*0.4f,
				p.rotation + MathHelper.PiOver2*a, brite, brite, brite, 1f);
			} else {
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1, 1) * ScrollManager.cannedDepth[0]*0.8f,
				p.rotation, brite, brite, brite, 1f);
			}

		}

	}
}
