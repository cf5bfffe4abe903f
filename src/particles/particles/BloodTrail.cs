/*
 * Invisible blood carrier that falls under the map's gravity and leaves a trail of BLOOD_STREAM
 * particles. It emits fewer of them as the particle manager's total count rises.
 */
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class BloodTrail : BaseParticle
	{
		public override void Init (Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc=loc;
			p.traj=traj;
			// The size and rotation arguments are ignored; both are randomized here.
			p.size=Rand.GetRandomFloat(1.0f, 2.0f);
			p.rotation=Rand.GetRandomFloat(0.0f, MathHelper.Pi*2.0f);

			p.flags = Rand.GetRandomInt(2,9);
			// ammo carries the creature type into every spawned stream, so the trail takes that
			// creature's blood look. Blood type setting 1 forces insect blood.
			p.ammo = flags;

			if (Game1.settings.bloodType==1) p.ammo=MonsterEdit.monsters.MonsterDef.CREATURE_INSECT;

			p.owner=owner;
			// frame is the remaining lifetime in seconds, here 0.5 to 3.
			p.frame=Rand.GetRandomFloat(0.5f, 3f);
			p.draw=3;

			base.Init (p, loc, traj, size, rotation, flags, owner );
		}

		public override void Update (Particle p)
		{
			float oldFrame=p.frame;

			float frameTime=Game1.frameTime;

			// p.owner indexes Game1.character, so it must be a valid character slot. A slowed
			// owner runs this trail at one fifth speed.
			if (Game1.character[p.owner].slow>0) frameTime/=5;

			//Trajectory & gravity.
			p.traj.Z-=(float)(frameTime*2200)*Game1.map.gravity;

			// Once the particle is below height zero and still falling, its lifetime is zeroed, so
			// it is removed in this same update.
			if (p.loc.Z<0 && p.traj.Z<0)
			{
				p.frame=0;
			}

			p.loc+=p.traj*frameTime;

			p.frame-=frameTime;

			if (p.frame<=0) p.exists=false;//Dissipate.
			
			//Floor spots
			if (Game1.pMan.totalParticles<300)
			{
				// A stream spawns each time frame*50 truncates to a new integer, e.g. frame 1.00
				// to 0.98 goes from 50 to 49. That is about 50 per second under 300 particles, 10
				// per second under 600, and above that 10 tries per second at 20% odds.
				if ((int)(p.frame*50) != (int)(oldFrame*50)) Game1.pMan.AddParticle( ParticleCatalog.BLOOD_STREAM, p.loc, Rand.GetRandomVec3(40), 0, 0, p.ammo, p.owner );
			}
			else if (Game1.pMan.totalParticles<600)
			{
				if ((int)(p.frame*10) != (int)(oldFrame*10)) Game1.pMan.AddParticle( ParticleCatalog.BLOOD_STREAM, p.loc, Rand.GetRandomVec3(40), 0, 0, p.ammo, p.owner );
			}
			else
			{
				if ((int)(p.frame*10) != (int)(oldFrame*10))
				{
					if (Rand.CoinToss(0.2f)) Game1.pMan.AddParticle( ParticleCatalog.BLOOD_STREAM, p.loc, Rand.GetRandomVec3(40), 0, 0, p.ammo, p.owner );
				}

			}
		}

		public override void Draw (Particle p, float brite)
		{
		}
	}
}
