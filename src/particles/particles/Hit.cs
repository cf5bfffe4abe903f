/*
 * Acts as a one-shot hit probe: on its first update it runs base.Update, performs a single
 * HitManager check at its position with its owner and flags, then removes itself; it draws
 * nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.particles.particles {
	public class Hit : BaseParticle {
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
			base.Update(p);
			HitManager.CheckHit(p);
			p.exists = false;
		}
		public override void Draw(Particle p, float brite) { }
	}
}
