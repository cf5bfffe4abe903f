/*
 * Drives a thrown flare through a bounce-and-burn life: Init sets a long-lived, spinning particle,
 * and Update applies gravity and a ground bounce, sheds FLARE_SMOKE on a steady cadence, and
 * checks for a hit while the flare still has an owner. Draw blinks the sprite late in its life and
 * adds ground and air glows plus a lens flare.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.particles.particles {
	public class Flare : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size,
			float rotation, int flags, int owner) {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0.0f, 6.28f);
			p.flags = flags;
			p.draw = 1;
			p.owner = owner;
			p.frame = 5.0f;
			// Spin rate is a random value from -10 to 10, used by Update to turn the sprite.
			p.rDir = Rand.GetRandomFloat(-1.0f, 1.0f) * 10.0f;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p) {
			float oldFrame = p.frame;
			base.Update(p);
			p.rotation += p.rDir * Game1.frameTime;
			p.traj.Z -= Game1.frameTime * 1500.0f;
			float ground = Game1.Map().GetGround(p.loc);
			// Fires each time frame crosses a multiple of 1/60, e.g. 4.999 to 4.982 gives 299 then
			// 298, so one smoke puff is spawned.
			if ((int)(oldFrame * 60) != (int)(p.frame * 60))
				Game1.pMan.AddParticle(ParticleCatalog.FLARE_SMOKE, p.loc + new Vector3(0, -10, 10), p.traj * 0.1f,
					Rand.GetRandomFloat(0.1f, 1.5f), p.rotation, 0, p.owner);
			// Bounce only while falling: Z speed reverses at half strength (-600 becomes 300) and
			// X keeps 40%.
			if (p.loc.Z < ground && p.traj.Z < 0) {
				if (p.frame > 0.5f)
					p.frame = 0.5f;
				p.traj.Z *= -0.5f;
				p.traj.X *= 0.4f;
			}
			if (p.owner > -1) {
				p.rotation = Trig.GetAngle(Vector2.Zero, new Vector2(
					p.traj.X, -p.traj.Z));
				if (HitManager.CheckHit(p)) {
					// Dropping the owner stops later hit checks and sends the flare to the
					// spinning branch.
					p.owner = -1;
					p.traj.X = -p.traj.X * 0.1f;
					p.traj.Z = 500f;
				}
			} else {
				// Together with the earlier spin step, an unowned flare turns at twice rDir per
				// second.
				p.rotation += p.rDir * Game1.frameTime;
				if (p.frame > 0.2f)
					p.frame = 0.2f;
			}
		}
		public override void Draw(Particle p, float brite) {
			// Below frame 0.5 the sprite blinks: frame 0.46 gives 27 (odd, drawn) and 0.44 gives
			// 26 (even, skipped).
			if (p.frame >= 0.5f || (int)(p.frame * 60) % 2 != 0) {
				Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(p.loc, 0);
				for (int i = 0; i < 2; i++)
					Game1.drawMgr.GetSpritesTexture().Draw(screenLoc, 14,
						new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] *
						Rand.GetRandomFloat(1.0f, 3.0f), p.rotation,
						brite, brite * 0.7f, brite * 0.5f, 1f);
				Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(
					new Vector3(p.loc.X, p.loc.Y, 0), 1f),
					0.1f, 0.07f, 0.0f, 2.0f, -1.0f);
				Game1.map.glowMgr.Add(1, screenLoc,
					0.1f, 0.07f, 0.0f, 3.0f, -1.0f);
				Game1.lensFlareDraw.AddLensFlare(screenLoc, 1.0f, 0.1f,
					Rand.GetRandomFloat(0, 1.0f), 1f);
			}
		}
	}
}
