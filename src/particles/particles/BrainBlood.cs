/*
 * Short spinning blood splat aimed along its launch direction as seen on screen. It arcs, slows,
 * grows and fades, and sometimes leaves floor blood. The splat's colour follows the creature type
 * kept in ammo.
 */
using MapEdit;

namespace CharlieWin.particles.particles
{
	public class BrainBlood : BaseParticle
	{
		public override void Init (Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
		{
			// For the potato creature type, Init leaves the particle untouched and skips base.Init
			// as well.
			if (flags!=MonsterEdit.monsters.MonsterDef.CREATURE_POTATO)
			{
				p.loc=loc;
				p.traj=traj;
				p.size=size;

				p.flags = Rand.GetRandomInt(2,9);
				p.ammo = flags;

				if (Game1.settings.bloodType==1) p.ammo=MonsterEdit.monsters.MonsterDef.CREATURE_INSECT;

				p.owner=owner;
				// Lifetime is 0.3 to 0.5 s; the 0.4 and 0.2 marks in Update act on it.
				p.frame=Rand.GetRandomFloat(0.3f, 0.5f);
				p.draw=3;

				// Mech blood uses draw mode 1 instead of 3.
				if (p.ammo==MonsterEdit.monsters.MonsterDef.CREATURE_MECH) p.draw=1;

				// The rotation comes from projecting the origin and the trajectory to the screen
				// and taking the angle between them. This keeps the sprite aligned with its
				// on-screen direction.
				Microsoft.Xna.Framework.Vector2 centerScreenPos=MapEdit.ScrollManager.GetScreenLoc(new Microsoft.Xna.Framework.Vector3(), 0);
				Microsoft.Xna.Framework.Vector2 newScreenPos=MapEdit.ScrollManager.GetScreenLoc(p.traj, 0);

				float rot=Trig.GetAngle(centerScreenPos, newScreenPos);
				rot+=0.24f;

				rot+=3.14f;//Kludge. May tick some folks off.

				p.rotation=rot;

				//Using a kludge instead of performing a proper conversion above.
				p.rDir=Rand.GetRandomFloat(-1.00f, 1.00f);

				base.Init (p, loc, traj, size, rotation, flags, owner );
			}
		}
		
		public override void Update (Particle p)
		{
			float oldFrame=p.frame;

			float frameTime=Game1.frameTime;

			frameTime=Particle.AdjustFrameTime(frameTime, p);

            // Gravity only acts while frame is at least 0.2. Below that, every update halves the
            // velocity, so the splat quickly comes to rest.
            if (p.frame>=0.2f) p.traj.Z-=frameTime*500;
			
			p.loc+=p.traj*frameTime;

			p.frame-=frameTime;

			// Lifetime burns twice as fast above 100 particles and three times as fast above 200.
			if (Game1.pMan.totalParticles>100) p.frame-=frameTime;
			if (Game1.pMan.totalParticles>200) p.frame-=frameTime;

			//Spin.
			p.rotation+=p.rDir*frameTime;

			if (p.frame<=0) p.exists=false;//Dissipate.


			if (p.frame<0.2f)
			{
				p.traj.X*=0.50f;
				p.traj.Y*=0.50f;
				p.traj.Z*=0.50f;
			}

			//Floor blood.
			if (oldFrame>0.4f && p.frame<=0.4f)
			{
				// This fires only on the update where frame crosses 0.4, and then with 20% odds.
				if (Rand.CoinToss(0.2f)) Game1.pMan.AddFloorBlood( new Microsoft.Xna.Framework.Vector2(p.loc.X, p.loc.Y), p.ammo, 0);
			}
		}


		public override void Draw (Particle p, float brite)
		{
			float size=p.size;

			float red=0.2f;
			float green=1.0f;
			float blue=1.0f;

			switch(p.ammo)
			{
				case MonsterEdit.monsters.MonsterDef.CREATURE_INSECT:
					red=1.0f;
					blue=1.0f;
					green=0.2f;
					break;
					
				case MonsterEdit.monsters.MonsterDef.CREATURE_DEMON:
					red=1.0f;
					green=1.0f;
					blue=1.0f;
					break;

				case MonsterEdit.monsters.MonsterDef.CREATURE_MECH:
					red=1.0f;
					green=1.0f;
					blue=0.1f;
				break;
			}
			// Scale grows as the life runs out, size*(1-frame), while alpha is frame*8. For
			// example, frame 0.1 gives 0.9 of size at alpha 0.8. Other creature types keep the
			// default tint of 0.2, 1, 1.
			DrawFromTexture(p.loc, p.flags, new Microsoft.Xna.Framework.Vector2(1.0f,1.0f)*size*(1.0f-p.frame), p.rotation, red, green, blue, p.frame*8f);
		}


	}
}
