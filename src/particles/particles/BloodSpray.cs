/*
 * Spray droplet thrown under map gravity. Its life of 0.2–0.6 s drains faster near its end and
 * when many particles exist. A spawn near the camera can splat blood on the screen. Late in life
 * its horizontal speed is damped. Crossing set life marks can leave a mist cloud or a floor stain.
 * Drawing skips the droplet once it is under the map ground.
 */
using CharlieWin;
using CharlieWin.netplay;
using MapEdit;
using SheetEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CharlieWin.particles.particles
{
	public class BloodSpray : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			// Potato creatures return before base.Init, so this call never marks the particle as
			// existing.
			if(flags == MonsterEdit.monsters.MonsterDef.CREATURE_POTATO) return;

			p.loc = loc;
			p.traj = traj;
			p.size = Rand.GetRandomFloat(0.9f, 1.7f);
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.flags = Rand.GetRandomInt(9, 14);
			p.ammo = flags;

			if(Game1.settings.bloodType == 1) p.ammo = MonsterEdit.monsters.MonsterDef.CREATURE_INSECT;

			p.owner = owner;
			p.frame = Rand.GetRandomFloat(0.2f, 0.6f);
			p.draw = 3;
			if(p.ammo == MonsterEdit.monsters.MonsterDef.CREATURE_MECH) p.draw = 1;
			// A spawn within 800 units in X of the scroll position has a 10% chance of a camera
			// splat.
			if(p.loc.X > ScrollManager.scroll.X - 800 && p.loc.X < ScrollManager.scroll.X + 800 && Rand.CoinToss(0.1f))
				Game1.pMan.AddCamSplat(0, p.ammo);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float lastTime = p.frame;
			float adTime = Game1.frameTime;

			adTime = Particle.AdjustFrameTime(adTime, p);

			p.traj.Z -= adTime * 1500f * Game1.map.gravity;

			if(p.loc.Z < 0) p.frame = 0;

			// frame has not been decremented yet this update. So this fires only when the line
			// above has just zeroed it, on the update the droplet first goes below Z 0, and then
			// it scales the whole trajectory to 20%.
			if(lastTime > 0.2f && p.frame <= 0.2f)
			{
				p.traj = Vector3.Multiply(p.traj, 0.2f);
			}


			p.loc += p.traj * adTime;
			p.frame -= adTime;
			// Below 0.25 s left, life drains at three times the base speed.
			if(p.frame < 0.25f) p.frame -= adTime*2;

			// During the last 0.3 s, horizontal speed is halved every update.
			if(p.frame < 0.3f) {
				p.traj.X *= 0.5f;
				p.traj.Y *= 0.5f;
			}

			// With more than 100 live particles, one extra step drains per update. With more than
			// 200, two extra steps drain.
			if(Game1.pMan.totalParticles > 100) p.frame -= adTime;
			if(Game1.pMan.totalParticles > 200) p.frame -= adTime;
			// This fires once, when life crosses 0.3, with a 20% chance of a mist cloud.
			if(lastTime > 0.3f && p.frame <= 0.3f && Rand.CoinToss(0.2f))
				Game1.pMan.AddParticle(ParticleCatalog.BLOOD_MIST, (p.loc),
					Vector3.Zero, 1, 0f, p.ammo, p.owner);

			if(p.frame <= 0f) p.exists = false;

            // Only droplets that started above 0.4 s can cross this mark, with a 20% chance of a
            // floor stain.
            if (lastTime > 0.4f && p.frame <= 0.4f && Rand.CoinToss(0.2f))
                Game1.pMan.AddFloorBlood(new Vector2(p.loc.X, p.loc.Y), p.ammo, 0);
		}

		public override void Draw(Particle p, float brite)
		{
			// The remaining life is added to the stored angle, so the droplet turns slowly as it
			// ages.
			float angle = p.rotation + p.frame;
			float size = p.size;

			// Nothing is drawn under the ground. Within 50 units above it, the droplet shrinks
			// linearly.
			float ground = Game1.Map().GetGround(p.loc);
			if(p.loc.Z < ground) return;
			if(p.loc.Z < ground + 50) size *= (p.loc.Z - ground)/50f;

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
				r = 1f;
				g = 1f;
				b = 0.1f;
				break;
			}

			// The scale (1.2 − frame) grows as life drains, and alpha equals the remaining life.
			DrawFromTexture(p.loc, p.flags, (1.2f-p.frame) * new Vector2(1, 1) * size,
				angle,
			                r, g, b, p.frame);
		}

	}
}
