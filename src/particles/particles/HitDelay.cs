/*
 * Delays a hit by counting frame down from 0.1, then spawns a HIT particle with the same position,
 * trajectory, size, rotation, flags and owner and removes itself. It draws nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.particles.particles {
	public class HitDelay : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size,
			float rotation, int flags, int owner) {
			p.loc = loc;
			p.traj = traj;
			p.flags = flags;
			p.owner = owner;
			p.frame = 0.1f;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p) {
			float frameTime = Game1.frameTime;
			// p.owner must be a valid index into Game1.character; a slowed owner stretches the
			// delay fivefold, from 0.1 to 0.5 seconds.
			if (Game1.character[p.owner].slow > 0)
				frameTime /= 5f;
			p.frame -= frameTime;
			if (p.frame <= 0) {
				// The spawned HIT copies every value, so the delayed check matches an immediate
				// one.
				Game1.pMan.AddParticle(ParticleCatalog.HIT, p.loc, p.traj, p.size, p.rotation, p.flags, p.owner);
				p.exists = false;
			}
		}
		public override void Draw(Particle p, float brite) { }
	}
}
