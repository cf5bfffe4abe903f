/*
 * An invisible trigger pinned 200 units above character[flags]. When its frame first drops below
 * 3, it spawns a MORTIKILL for each existing character among the first four. Each MORTIKILL gets
 * that character's index as flags, so it follows that character.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.evilproj
{
	public class MortiNuke : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.frame = 3f;
			p.owner = owner;
			p.flags = flags;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			p.loc = Game1.character[p.flags].loc;
			p.loc.Z += 200f;
			float frame = p.frame;
			base.Update(p);
			// Init sets frame to exactly 3, so this crossing is met on the first update that
			// lowers it.
			if ((double)frame >= 3.0 && (double)p.frame < 3.0)
			{
				for (int i = 0; i < 4; i++)
				{
					if (Game1.character[i].exists)
					{
						Game1.pMan.AddParticle(ParticleCatalog.MORTIKILL, p.loc, default(Vector3), 1f, 1f, i, p.owner);
					}
				}
			}
		}
		public override void Draw(Particle p, float brite)
		{
			base.Draw(p, brite);
		}
	}
}
