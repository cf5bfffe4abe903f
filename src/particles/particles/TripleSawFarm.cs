/*
 * Runs an invisible 1 second emitter that spawns SAW particles in pairs along the Y axis as its
 * timer passes two thresholds.
 */
using CharlieWin.sfx;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class TripleSawFarm : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.owner = owner;
			p.frame = 1f;
			p.draw = (int)Particle.DRAW.SPRITE;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			float frame = p.frame;
			p.frame -= Game1.frameTime;
			if (p.frame < 0f)
			{
				p.exists = false;
				return;
			}
			// Comparing the old and new frame makes each pair fire once. Crossing 0.8 adds saws at
			// Y±40, and crossing 0.6 adds saws at Y±80, for four saws in total.
			if (frame > 0.8f && p.frame <= 0.8f)
			{
				AddSawBlade(p, p.loc + new Vector3(0f, -40f, 0f));
				AddSawBlade(p, p.loc + new Vector3(0f, 40f, 0f));
			}
			if (frame > 0.6f && p.frame <= 0.6f)
			{
				AddSawBlade(p, p.loc + new Vector3(0f, -80f, 0f));
				AddSawBlade(p, p.loc + new Vector3(0f, 80f, 0f));
			}
		}

		/// <summary>
		/// Each saw plays a sound, is placed at Z 0, moves only with the emitter's X speed, and
		/// keeps the emitter's owner.
		/// </summary>
		private void AddSawBlade(Particle p, Vector3 location)
		{
			Sound.PlaySnd(Sound.Category.FX, "saw");
			location.Z = 0f;
			Game1.pMan.AddParticle(ParticleCatalog.SAW, location, new Vector3(p.traj.X, 0f, 0f), 1f, 0f, 0, p.owner);
		}

		/// <summary>
		/// The emitter draws nothing. Only its saws are visible.
		/// </summary>
		public override void Draw(Particle p, float brite)
		{
		}
	}
}
