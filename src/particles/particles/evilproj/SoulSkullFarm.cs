/*
 * Runs for five units of frame and sets a screen quake on every update. It spawns a ONE_SKULL at a
 * random offset from its location whenever frame crosses a third of a unit, about fifteen skulls
 * in all.
 */
using CharlieWin.sfx;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.evilproj
{
	public class SoulSkullFarm : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.frame = 5f;
			p.owner = owner;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float frame = p.frame;
			p.frame -= Game1.frameTime;
			// The integer thirds differ only when frame passes a multiple of 1/3, e.g. from 4.34
			// to 4.32 they go from 13 to 12.
			if ((int)(p.frame * 3f) != (int)(frame * 3f))
			{
				Game1.pMan.AddParticle(ParticleCatalog.ONE_SKULL, p.loc + Rand.GetRandomVec3(-100f, 300f, -360f, 360f, 0f, 0f), p.traj, 0f, 0f, 0, p.owner);
			}
			QuakeManager.SetQuake(0.2f);
			if ((double)p.frame <= 0.0)
			{
				p.exists = false;
			}
		}
	}
}
