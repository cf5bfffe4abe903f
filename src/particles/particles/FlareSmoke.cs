/*
 * Spawns a short smoke puff, as emitted by Flare, that rises, drifts back against the highway
 * speed, grows and fades as its frame counts down, and removes itself at zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.particles.particles {
	public class FlareSmoke : BaseParticle {

		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size,
			float rotation, int flags, int owner) {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(-0.5f, 0.5f);
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(0.4f, 0.6f);
			p.draw = 1;
			p.flags = Rand.GetRandomInt(27, 31);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p) {
			float frameTime = Game1.frameTime;
			// Adjusted time drives the rise, drift and fade, but the highway drift below uses the
			// raw frame time.
			frameTime = Particle.AdjustFrameTime(frameTime, p);
			p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;
			p.loc.Z += frameTime * 100;
			// Under load the fade speeds up: over 100 particles twice as fast, over 150 three
			// times, since both checks pass.
			if (Game1.pMan.totalParticles > 150)
				p.frame -= frameTime;
			if (Game1.pMan.totalParticles > 100)
				p.frame -= frameTime;
			if (p.frame < 0.25f)
				p.traj *= 0.5f;
			p.loc += p.traj * frameTime;
			p.frame -= frameTime;
			if (p.frame <= 0)
				p.exists = false;
		}
		public override void Draw(Particle p, float brite) {
			// Scale grows as the puff fades (frame 0.5 gives 1.5 times size, 0 gives 2) while
			// alpha drops to frame times 1.2.
			DrawFromTexture(p.loc, p.flags, new Vector2(1f, 0.9f) * p.size * (2 - p.frame),
				p.rotation, 1.0f, 0.75f, 1.0f, p.frame * 1.2f);
		}
	}
}
