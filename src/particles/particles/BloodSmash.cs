/*
 * Short blood burst with a large size of 4–5 and a life of 0.45–0.5 s. It moves straight without
 * gravity and is angled along its on-screen trajectory. Its life drains faster when many particles
 * exist. Crossing 0.3 s left can spawn a mist cloud. It grows and fades as life runs out, coloured
 * by the creature kind in ammo.
 */
using CharlieWin;
using CharlieWin.netplay;
using MapEdit;
using SheetEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CharlieWin.particles.particles
{
	public class BloodSmash : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			// Potato creatures return before base.Init, so this call never marks the particle as
			// existing.
			if(flags == MonsterEdit.monsters.MonsterDef.CREATURE_POTATO) return;

			p.loc = loc;
			p.traj = traj;
			p.size = Rand.GetRandomFloat(4, 5);

			Vector2 vect33 = ScrollManager.GetScreenLoc(new Vector3(0, 0, 0));
			Vector2 v = ScrollManager.GetScreenLoc(p.traj);
			float rot = Trig.GetAngle(vect33, v);
			rot += 0.24f;
			rot += 3.14f;
			p.rotation = rot;
			p.ammo = flags;

			if(Game1.settings.bloodType == 1) p.ammo = MonsterEdit.monsters.MonsterDef.CREATURE_INSECT;

			p.flags = Rand.GetRandomInt(27, 31);
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(0.45f, 0.5f);
			p.draw = 3;
			// For mech creatures, draw is set to 1 instead of 3.
			if(p.ammo == MonsterEdit.monsters.MonsterDef.CREATURE_MECH) p.draw = 1;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float adTime = Game1.frameTime;
			adTime = Particle.AdjustFrameTime(adTime, p);
			float lastTime = p.frame;
			// Below Z 0, life is zeroed, so the decrement below kills the burst in this update.
			if(p.loc.Z < 0) p.frame = 0;

			p.loc += p.traj * adTime;
			p.frame -= adTime;
			// With more than 100 live particles, life drains at double speed. With more than 200,
			// it drains at triple speed.
			if(Game1.pMan.totalParticles > 100) p.frame -= adTime;
			if(Game1.pMan.totalParticles > 200) p.frame -= adTime;

			// This fires once, when life crosses 0.3, with a 20% chance of a mist cloud of the
			// same creature kind.
			if(lastTime > 0.3f && p.frame <= 0.3f && Rand.CoinToss(0.2f))
				Game1.pMan.AddParticle(ParticleCatalog.BLOOD_MIST, (p.loc),
				                       new Vector3(0,0,0), 1, 0f, p.ammo, p.owner);
			if(p.frame <= 0f) p.exists = false;
		}

		public override void Draw(Particle p, float brite)
		{
			float mod = p.size;
			// Within 50 units of Z 0 the sprite shrinks linearly.
			if(p.loc.Z < 50) mod *= p.loc.Z/50f;

			float r = 0.1f;
			float g = 1f;
			float b = 1f;
			switch(p.ammo){
			case MonsterEdit.monsters.MonsterDef.CREATURE_INSECT:
				r = 1;
				b = 1;
				g = 0.1f;
				break;
			case MonsterEdit.monsters.MonsterDef.CREATURE_DEMON:
				r = 1;
				g = 1;
				b = 1;
				break;
			case MonsterEdit.monsters.MonsterDef.CREATURE_MECH:
				r = 1f;
				g = 1f;
				b = 0.1f;
				break;
			}
			// Alpha is frame × 1.75, for example 0.875 at 0.5 s. The scale (1 − frame) grows as
			// life drains.
			DrawFromTexture(p.loc, p.flags, (1-p.frame)*new Vector2(1, 1) * mod,
				p.rotation,
			                r, g, b, p.frame * 1.75f);
		}
	}
}
