/*
 * An invisible aura. Each time its frame crosses a tenth, it gives buff 6 for 30 to every existing
 * character among the first four, or only to the owner in ring mode. It also spawns a SHIELD glow
 * around each buffed character.
 */
using CharlieWin.character;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.glows
{
	public class ShieldAura : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = 0f;
			p.owner = owner;
			p.frame = 3f;
			p.draw = 1;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float frame = p.frame;
			base.Update(p);
			// The tenths compare as integers, so 2.96 to 2.94 (29, 29) is skipped and 2.91 to 2.89
			// (29, 28) applies.
			if ((int)(p.frame * 10f) == (int)(frame * 10f))
			{
				return;
			}
			for (int i = 0; i < 4; i++)
			{
				if (Game1.character[i].exists && (!Game1.map.specialModeMgr.IsRingMode() || p.owner == i))
				{
					Game1.character[i].buffs.SetBuff(6, 30f);
					// The new SHIELD is owned by the buffed character, not by the aura's owner.
					Game1.pMan.AddParticle(ParticleCatalog.SHIELD, Game1.character[i].loc + Rand.GetRandomVec3(-100f, 100f, 1f, 100f, 5f, 500f), Rand.GetRandomVec3(-10f, 10f, 0f, 10f, 100f, 300f), Rand.GetRandomFloat(0.4f, 0.5f), 0f, 0, i);
				}
			}
		}
		public override void Draw(Particle p, float brite)
		{
		}
	}
}
