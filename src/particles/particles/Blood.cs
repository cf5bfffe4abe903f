/*
 * Blood droplet flung along its trajectory under map gravity. ammo carries the creature kind that
 * sets its colour. Its life of 0.3–0.5 s drains faster when many particles exist. Crossing set
 * life marks can spawn a mist cloud or a floor stain. It grows and fades as life runs out.
 */
using CharlieWin;
using CharlieWin.netplay;
using MapEdit;
using SheetEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CharlieWin.particles.particles
{
	public class Blood : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			// Potato creatures return before base.Init, so this call never marks the particle as
			// existing.
			if(flags == MonsterEdit.monsters.MonsterDef.CREATURE_POTATO) return;

			p.loc = loc;
			p.traj = traj;
			p.size = Rand.GetRandomFloat(0.5f, 1f);

			// The angle is taken between the projected origin and the projected trajectory, so the
			// streak points along its on-screen motion. It is then offset by 0.24 and by roughly a
			// half turn.
			Vector2 vect33 = ScrollManager.GetScreenLoc(new Vector3(0, 0, 0));
			Vector2 v = ScrollManager.GetScreenLoc(p.traj);
			float rot = Trig.GetAngle(vect33, v);
			rot += 0.24f;
			rot += 3.14f;
			p.rotation = rot;
			p.ammo = flags;

			// The bloodType 1 setting forces insect colouring for every creature.
			if(Game1.settings.bloodType == 1) p.ammo = MonsterEdit.monsters.MonsterDef.CREATURE_INSECT;

			p.flags = Rand.GetRandomInt(2, 9);
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(0.3f, 0.5f);
			p.draw = 3;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float lastTime = p.frame;
			float adTime = Game1.frameTime;

			adTime = Particle.AdjustFrameTime(adTime, p);

			p.traj.Z -= adTime * 1500f * Game1.map.gravity;

			// Going below Z 0 zeroes the life. The decrement below then makes it negative, so the
			// droplet dies in this same update.
			if(p.loc.Z < 0) p.frame = 0;

			p.loc += p.traj * adTime;

			p.frame -= adTime;
			// With more than 100 live particles, life drains at double speed. With more than 200,
			// it drains at triple speed.
			if(Game1.pMan.totalParticles > 100) p.frame -= adTime;
			if(Game1.pMan.totalParticles > 200) p.frame -= adTime;
			// This fires once, when life crosses 0.3, with a 5% chance of leaving a mist cloud.
			if(lastTime > 0.3f && p.frame <= 0.3f && Rand.CoinToss(0.05f))
				Game1.pMan.AddParticle(ParticleCatalog.BLOOD_MIST, (p.loc),
				                       new Vector3(0,0,0), 1, 0f, p.ammo, p.owner);



			if(p.frame <= 0f) p.exists = false;

			// During the last 0.2 s, horizontal speed is halved every update.
			if(p.frame < 0.2f) {
				p.traj.X *= 0.5f;
				p.traj.Y *= 0.5f;
			}
            // Only droplets whose random starting life was above 0.4 can cross this mark. They
            // have a 20% chance of a floor stain.
            if (lastTime > 0.4f && p.frame <= 0.4f && Rand.CoinToss(0.2f))
                Game1.pMan.AddFloorBlood(new Vector2(p.loc.X, p.loc.Y), p.ammo, 0);
		}

		public override void Draw(Particle p, float brite)
		{
			// Within 50 units of Z 0 the sprite shrinks linearly. The scale (1 − frame) grows as
			// life drains, and alpha equals the remaining life.
			float mod = p.size;
			if(p.loc.Z < 50) mod *= p.loc.Z/50;

			// The default colour is r 0.1, g 1, b 1. Insect, demon and mech creatures override it
			// below.
			float r = 0.1f;
			float g = 1f;
			float b = 1f;
			switch(p.ammo){
			case MonsterEdit.monsters.MonsterDef.CREATURE_INSECT:
				r = 1;
				b = 1;
				g = 0.5f;
				break;
			case MonsterEdit.monsters.MonsterDef.CREATURE_DEMON:
				r = 1;
				g = 1;
				b = 1;
				break;
			case MonsterEdit.monsters.MonsterDef.CREATURE_MECH:
				r = 0.1f;
				g = 0.1f;
				b = 0.1f;
				break;
			}
			DrawFromTexture(p.loc, p.flags, (1-p.frame)*new Vector2(1, 1) * mod,
				p.rotation,
			                r, g, b, p.frame);
		}
	}
}
