/*
 * Simulates a glass shard that falls under map-scaled gravity to a capped speed, flutters sideways
 * while falling, then rests flat on the ground until its one to two second frame runs out. Draw
 * skips sprite indices the sheet does not have and blinks the shard in its last half second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.particles.particles {
	public class Glass : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size,
			float rotation, int flags, int owner) {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = Rand.GetRandomInt(42, 45);
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(1.0f, 2.0f);
			p.grounded = false;
			p.rDir = Rand.GetRandomFloat(-1.0f, 1.0f);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p) {
			float frameTime = Game1.frameTime;
			frameTime = Particle.AdjustFrameTime(frameTime, p);
			p.rotation += frameTime * p.rDir;
			float oldFrame = p.frame;
			p.frame -= frameTime;
			if (!p.grounded) {
				// Gravity is scaled by the map's gravity value; fall speed is clamped at -400.
				p.traj.Z -= frameTime * 2500.0f * Game1.map.gravity;
				if (p.traj.Z < -400) {
					p.traj.Z = -400;
					// At terminal speed, each half-second step of frame has a 60% chance to
					// re-roll X speed (plus or minus 600), size and rotation, giving a fluttering
					// fall.
					if ((int)(p.frame * 2) != (int)(oldFrame * 2)
						&& Rand.CoinToss(0.6f)) {
						p.traj.X = Rand.GetRandomFloat(-600f, 600f);
						p.size = Rand.GetRandomFloat(-1.0f, 1.0f);
						p.rotation = Rand.GetRandomFloat(-1.0f, 1.0f);
					}
				}
				// Below Z 5 the shard snaps to 0 and is marked grounded; its speed is zeroed on
				// the next update.
				if (p.loc.Z < 5) {
					p.loc.Z = 0;
					p.grounded = true;
				}
			} else {
				p.loc.Z = 0;
				p.traj = Vector3.Zero;
			}
			p.loc += p.traj * frameTime;
			if (p.frame <= 0)
				p.exists = false;
		}
		public override void Draw(Particle p, float brite) {
			int sprite = p.flags;
			float rotation = 0;
			if (sprite >= 0) {
				// The cell lookup only probes that the index exists; any exception skips drawing
				// this shard.
				try {
					var test = Game1.drawMgr.GetSpritesTexture().cell[sprite];
				} catch { return; }
				// Below frame 0.5 the shard blinks on odd values of frame times 60.
				if (p.frame >= 0.5f || (int)(p.frame * 60) % 2 != 0) {
					if (!p.grounded)
						rotation = p.rotation;
					// NaN rotation falls back to 0 before drawing; scale is a fixed 0.8 and p.size
					// is not used here.
					if (float.IsNaN(rotation))
						rotation = 0;
					Game1.drawMgr.GetSpritesTexture().Draw(
						MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), sprite,
						new Vector2(1f, 1f) * 0.8f * MapEdit.ScrollManager.cannedDepth[0],
						rotation, brite, brite, brite, 1f);
				}
			}
		}
	}
}
