/*
 * Lingering blood cloud with a two-second life. It moves along its trajectory without gravity. In
 * highway and broom modes it also drifts with the scrolling road. Its opacity rises and then falls
 * over its life while it slowly grows. A new cloud kills itself at once if another cloud is
 * already close by.
 */
using CharlieWin;
using CharlieWin.netplay;
using MapEdit;
using SheetEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CharlieWin.particles.particles
{
	public class BloodMist : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			// Potato creatures return before base.Init, so this call never marks the particle as
			// existing.
			if(flags == MonsterEdit.monsters.MonsterDef.CREATURE_POTATO) return;

			p.loc = loc;
			p.traj = traj;
			p.size = Rand.GetRandomFloat(4, 5);
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.ammo = flags;

			if(Game1.settings.bloodType == 1) p.ammo = MonsterEdit.monsters.MonsterDef.CREATURE_INSECT;

			p.flags = Rand.GetRandomInt(27, 31);
			p.owner = owner;
			p.frame = 2;
			p.draw = 0;

			// Every particle slot is scanned. Any existing mist within 100 units, a squared
			// distance under 10000, sets life to −1, so the first update removes this one.
			for(int a = 0; a < Game1.pMan.particle.Length; a++)
			{
				if(Game1.pMan.particle[a].exists && Game1.pMan.particle[a].type == ParticleCatalog.BLOOD_MIST && (Game1.pMan.particle[a].loc - p.loc).LengthSquared() < 10000)
					p.frame = -1;
			}

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{

			float adTime = Game1.frameTime;
			adTime = Particle.AdjustFrameTime(adTime, p);

			// The highway shift uses the unadjusted frame time, unlike the movement below.
			if(Game1.map.specialModeMgr.IsHighway() || Game1.map.specialModeMgr.IsBrooms()) p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;

			if(p.loc.Z < 0) p.frame = 0;

			p.loc += p.traj * adTime;
			p.frame -= adTime;
			// With more than 100 live particles, life drains at double speed. With more than 200,
			// it drains at triple speed.
			if(Game1.pMan.totalParticles > 100) p.frame -= adTime;
			if(Game1.pMan.totalParticles > 200) p.frame -= adTime;
			if(p.frame <= 0f) p.exists = false;
		}

		public override void Draw(Particle p, float brite)
		{

			Vector2 vect33 = ScrollManager.GetScreenLoc(new Vector3(0, 0, 0));
			Vector2 v = ScrollManager.GetScreenLoc(p.traj);
			float rot = 0;
			// frame × (2 − frame) peaks when one second is left. For example, frame 2 gives 0,
			// frame 1 gives 1 and frame 0.5 gives 0.75, before scaling by 0.65.
			float trans = (p.frame)*(2-p.frame);
			trans*= 0.65f;

			float mod = p.size;
			// The cloud grows by 0.2 for each second lived and is then scaled by 0.75. For
			// example, size 4 at frame 1 gives 3.15.
			mod += (2f - p.frame) * 0.2f;
			mod *= 0.75f;
			if(p.loc.Z < 50) mod *= p.loc.Z/50;

			float r = 0.3f;
			float g = 0f;
			float b = 0f;
			switch(p.ammo){
			case MonsterEdit.monsters.MonsterDef.CREATURE_INSECT:
				r = 0;
				b = 0;
				g = 0.3f;
				break;
			case MonsterEdit.monsters.MonsterDef.CREATURE_DEMON:
				r = 0f;
				g = 0f;
				b = 0f;
				break;
			case MonsterEdit.monsters.MonsterDef.CREATURE_MECH:
				r = 1f;
				g = 1f;
				b = 1f;
				break;
			}

			DrawFromTexture(p.loc, p.flags, new Vector2(1, 1) * mod,
				rot, r, g, b, trans);
		}

	}
}
