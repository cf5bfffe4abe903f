/*
 * An invisible aura. Whenever its five-unit frame crosses a tenth, it gives buff 8 for 30 to every
 * existing character among the first four, or only to its owner in ring mode.
 */
using CharlieWin.character;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.glows
{
	public class SpeedAura : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = 0f;
			p.owner = owner;
			p.frame = 5f;
			p.draw = 1;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float frame = p.frame;
			base.Update(p);
			// Integer tenths gate the buff: 4.96 to 4.94 is skipped, while 4.91 to 4.89 applies.
			if ((int)(p.frame * 10f) == (int)(frame * 10f))
			{
				return;
			}
			for (int i = 0; i < 4; i++)
			{
				if (Game1.character[i].exists && (!Game1.map.specialModeMgr.IsRingMode() || p.owner == i))
				{
					Game1.character[i].buffs.SetBuff(8, 30f);
				}
			}
		}
		public override void Draw(Particle p, float brite)
		{
		}
	}
}
