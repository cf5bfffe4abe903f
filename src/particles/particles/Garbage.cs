/*
 * Handles thrown debris: it spins in the direction it moves, falls under strong gravity, bounces
 * off the ground and, while owned, trails occasional smoke and checks for a hit. Once a hit is
 * found it loses its owner and is knocked back harmlessly; Draw blinks it once frame drops below
 * 0.5.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.particles.particles {
	public class Garbage : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size,
			float rotation, int flags, int owner) {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0.0f, 6.28f);
			p.flags = Rand.GetRandomInt(56, 61);
			p.owner = owner;
			p.frame = 5.0f;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p) {
			float oldFrame = p.frame;
			base.Update(p);
			// No spin at all when X speed is exactly zero.
			if (p.traj.X > 0)
				p.rotation += Game1.frameTime * 5.0f;
			if (p.traj.X < 0)
				p.rotation -= Game1.frameTime * 5.0f;
			p.traj.Z -= Game1.frameTime * 2500.0f;
			float ground = Game1.Map().GetGround(p.loc);
			// Hitting the ground while falling caps frame at 0.5, starting the blink phase, and
			// halves and reverses Z speed.
			if (p.loc.Z < ground && p.traj.Z < 0) {
				if (p.frame > 0.5f)
					p.frame = 0.5f;
				p.traj.Z *= -0.5f;
				p.traj.X *= 0.4f;
			}
			if (p.owner > -1) {
				// Smoke comes only during the early, unblinking phase, at a 30% chance per
				// crossing of a 1/50 frame step.
				if (p.frame > 0.5f && (int)(oldFrame * 50) != (int)(p.frame * 50) &&
					Rand.CoinToss(0.3f))
					Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, p.loc + Rand.GetRandomVec3(50),
						new Vector3(0, 0, 30), Rand.GetRandomFloat(0.25f, 0.95f), 0, 0, -1);
				if (HitManager.CheckHit(p)) {
					// Owner -1 ends hit checks; X speed reverses at 10% and Z is set to 500 for a
					// small pop upward.
					p.owner = -1;
					p.traj.X = -p.traj.X * 0.1f;
					p.traj.Z = 500f;
				}
			}
		}
		public override void Draw(Particle p, float brite) {
			if (p.frame >= 0.5f || (int)(p.frame * 60) % 2 != 0)
				Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
					new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0],
					p.rotation, brite, brite, brite, 1f);
		}
	}
}
