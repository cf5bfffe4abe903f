/*
 * Small blood chunk that falls under map gravity and dies on reaching the map ground height. Its
 * life drains faster when many particles exist. It can leave a floor stain, and it is drawn
 * stretched and angled along its current on-screen trajectory. Its colour comes from the creature
 * kind in ammo.
 */
using CharlieWin;
using CharlieWin.netplay;
using MapEdit;
using SheetEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CharlieWin.particles.particles
{
	public class BloodBit : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			// Potato creatures return before base.Init, so this call never marks the particle as
			// existing.
			if(flags == MonsterEdit.monsters.MonsterDef.CREATURE_POTATO) return;

			p.loc = loc;
			p.traj = traj;
			p.size = Rand.GetRandomFloat(0.5f, 1f);
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.ammo = flags;

			if(Game1.settings.bloodType == 1) p.ammo = MonsterEdit.monsters.MonsterDef.CREATURE_INSECT;

			// The sprite cell is picked at random from the 138–142 range.
			p.flags = Rand.GetRandomInt(138, 142);
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(0.3f, 0.5f);
			p.draw = 0;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float lastTime = p.frame;
			float adTime = Game1.frameTime;

			adTime = Particle.AdjustFrameTime(adTime, p);

			p.traj.Z -= adTime * 1500f * Game1.map.gravity;


			float ground = Game1.Map().GetGround(p.loc);
			// The ground test runs before the move, so a chunk that passed below the ground dies
			// on the following update.
			if(p.loc.Z < ground) p.frame = 0;

			p.loc += p.traj * adTime;

			p.frame -= adTime;

			// With more than 100 live particles, life drains at double speed. With more than 200,
			// it drains at triple speed.
			if(Game1.pMan.totalParticles > 100) p.frame -= adTime;
			if(Game1.pMan.totalParticles > 200) p.frame -= adTime;


			if(p.frame <= 0f) p.exists = false;
            // Only chunks that started with more than 0.4 s of life can cross this mark, with a
            // 20% chance of a floor stain.
            if (lastTime > 0.4f && p.frame <= 0.4f && Rand.CoinToss(0.2f))
                Game1.pMan.AddFloorBlood(new Vector2(p.loc.X, p.loc.Y), p.ammo, 0);
		}

		public override void Draw(Particle p, float brite)
		{
			// The angle is recomputed from the current trajectory on every draw, so the chunk
			// turns with its arc as gravity bends it.
			Vector2 vect33 = ScrollManager.GetScreenLoc(new Vector3(0, 0, 0));
			Vector2 v = ScrollManager.GetScreenLoc(p.traj);
			float rot = Trig.GetAngle(vect33, v);
			rot += 0.24f;
			rot += 3.14f;

			float tran = 1;
			float mod = p.size;
			// Transparency fades near Z 0 and again in the last 0.2 s. For example, frame 0.1
			// gives half opacity.
			if(p.loc.Z < 50) tran *= p.loc.Z/50;
			if(p.frame < 0.2f) tran *= p.frame*5;

			float bright = 1f;
			// bright is used as the X scale. Above 0.4 s of life it stretches the sprite, so frame
			// 0.5 gives 1.5.
			if(p.frame > 0.4f) {
				bright += (p.frame - 0.4f) * 5;
			}

			// The default is r 0.3 with g and b 0. Insect and demon creatures draw black, and mech
			// creatures draw white.
			float r = 0.3f;
			float g = 0f;
			float b = 0f;
			switch(p.ammo){
			case MonsterEdit.monsters.MonsterDef.CREATURE_INSECT:
				r = 0;
				b = 0;
				g = 0;
				break;
			case MonsterEdit.monsters.MonsterDef.CREATURE_DEMON:
				r = 0;
				g = 0;
				b = 0;
				break;
			case MonsterEdit.monsters.MonsterDef.CREATURE_MECH:
				r = 1f;
				g = 1f;
				b = 1f;
				break;
			}

			DrawFromTexture(p.loc, p.flags, (1-p.frame) * new Vector2(bright, 1) * mod * ScrollManager.cannedDepth[0]*1.1f,
			                rot, r, g, b, tran);
		}

	}
}
