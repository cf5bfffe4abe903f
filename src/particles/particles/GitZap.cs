/*
 * Moves an electric bolt in five substeps per Update so that a fast bolt is hit-tested at fine
 * steps. Each substep moves and ages it, slows it to 10% once at frame 0.2, and on a hit releases
 * 12 LONG_ZAP sparks and stops; otherwise it may drop ANGLE_ZAP sparks or smoke. Draw only places
 * two glows, one projected onto the ground and one at the bolt.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.particles.particles {
	public class GitZap : BaseParticle {

		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size,
			float rotation, int flags, int owner) {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0.0f, 6.28f);
			p.flags = Rand.GetRandomInt(52, 56);
			p.owner = owner;
			p.frame = 0.8f;
			p.draw = 1;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p) {
			for (int i = 0; i < 5; i++) {
				float oldFrame = p.frame;
				float frameTime = Game1.frameTime;
				// A full adjusted frame time per substep: five substeps age the bolt by five
				// frames each Update.
				frameTime = Particle.AdjustFrameTime(frameTime, p);
				p.rotation += frameTime;
				p.loc += p.traj * frameTime;
				p.frame -= frameTime;
				if (p.frame < 0)
					p.exists = false;
				if (!p.exists)
					break;
				// Going below Z 0 clears exists, but the rest of this substep still runs; the next
				// substep's exists test breaks out.
				if (p.loc.Z < 0)
					p.exists = false;
				// oldFrame at or above 0.2 limits the slowdown to the one crossing substep.
				if (p.frame < 0.2f && oldFrame >= 0.2f)
					p.traj *= 0.1f;
				if (HitManager.CheckHit(p)) {
					for (int j = 0; j < 12; j++)
						Game1.pMan.AddParticle(ParticleCatalog.LONG_ZAP, p.loc,
							Rand.GetRandomVec3(-800f, 800f, -800f, 800f, -800f, 800f),
							Rand.GetRandomFloat(0.25f, 0.5f), 0.0f, 0, p.owner);
					p.exists = false;
					break;
				}
				// Emits on a 1/50 frame step with a 20% chance, then splits evenly between an
				// angled spark and smoke.
				if ((int)(oldFrame * 50) != (int)(p.frame * 50) && Rand.CoinToss(0.2f))
					if (Rand.CoinToss(0.5f)) {
						// Spark scale follows frame times 5, capped at 1: full size until frame
						// 0.2, then shrinking, e.g. 0.05 gives 0.25.
						float alpha = p.frame * 5f;
						if (alpha > 1)
							alpha = 1;
						// Spark rotation is the angle from the bolt's screen-plane direction (X, Y
						// - Z) to the origin, the reverse of its heading.
						Game1.pMan.AddParticle(ParticleCatalog.ANGLE_ZAP,
							p.loc + Rand.GetRandomVec3(100, 50, 50),
							Rand.GetRandomVec3(-50, 50, -50, 50, 0, 100) + p.traj * 0.2f,
							Rand.GetRandomFloat(0.25f, 1.0f) * alpha * 0.5f, Trig.GetAngle(
							new Vector2(p.traj.X, p.traj.Y - p.traj.Z), Vector2.Zero), 0, p.owner);
					} else Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH,
						p.loc - p.traj * 0.1f + Rand.GetRandomVec3(
							-10, 10, -10, 10, 10, 30),
						Rand.GetRandomVec3(-150, 150, -50, 50, 0, 300),
						Rand.GetRandomFloat(0.5f, 1.0f), 0.0f, 0, p.owner);
			}
		}
		public override void Draw(Particle p, float brite) {
			// Glow brightness is re-rolled each draw in 0.025 to 0.05, giving a flicker.
			float thisBrite = Rand.GetRandomFloat(0.25f, 0.5f) * 0.1f;
			Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(
				p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1f),
				0.3f * thisBrite, 0.5f * thisBrite, 1.0f * thisBrite, 0.6f, -1f);
			Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1f),
				0.3f * thisBrite, 0.5f * thisBrite, 1.0f * thisBrite, 0.4f, -1f);
		}
	}
}
