/*
 * Longer-lived blood stream drop with stronger gravity of 2400. Its life of 1–2 s drains at double
 * speed and slows when the owning character is slowed. At the one-second mark it shortens its own
 * life if another stream drop is close. It dies under the map ground, sometimes leaving a floor
 * stain. It grows and spins as it ages.
 */
using CharlieWin;
using CharlieWin.netplay;
using MapEdit;
using SheetEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CharlieWin.particles.particles
{
	public class BloodStream : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			// Potato creatures return before base.Init, so this call never marks the particle as
			// existing.
			if(flags == MonsterEdit.monsters.MonsterDef.CREATURE_POTATO) return;

			p.loc = loc;
			p.traj = traj;
			p.size = Rand.GetRandomFloat(0.85f, 1.2f);
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.flags = Rand.GetRandomInt(2, 9);
			p.ammo = flags;

			if(Game1.settings.bloodType == 1) p.ammo = MonsterEdit.monsters.MonsterDef.CREATURE_INSECT;

			p.owner = owner;
			p.frame = Rand.GetRandomFloat(1, 2);
			p.draw = 3;
			if(p.ammo == MonsterEdit.monsters.MonsterDef.CREATURE_MECH) p.draw = 1;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float lastTime = p.frame;
			float adTime = Game1.frameTime;
			// owner must be a valid index into Game1.character. While that character is slowed,
			// the drop's time step is cut to a fifth.
			if(Game1.character[p.owner].slow > 0f) adTime /= 5;

			p.traj.Z -= adTime * 2400 * Game1.map.gravity;

			if(p.loc.Z < Game1.Map().GetGround(p.loc)) p.frame = 0;

			p.loc += p.traj * adTime;

			// The crowding thresholds here are 200 and 400 particles, each adding one more drain
			// step.
			p.frame -= adTime*2;
			if(Game1.pMan.totalParticles > 200) p.frame -= adTime;
			if(Game1.pMan.totalParticles > 400) p.frame -= adTime;


			// This runs once, when life crosses 1. It scans the first totalParticles slots for an
			// existing stream drop within about 316 units, a squared distance under 100000. The
			// size test leaves out p itself and any drop of identical size. Any match cuts life to
			// 0.1.
			if(lastTime > 1f && p.frame <= 1f)
			{
				for(int a = 0; a < Game1.pMan.totalParticles; a++)
				{
					if(Game1.pMan.particle[a].exists && Game1.pMan.particle[a].type == p.type &&
					   Game1.pMan.particle[a].size != p.size && (Game1.pMan.particle[a].loc - p.loc).LengthSquared() < 100000)
						p.frame = 0.1f;
				}
			}


			// On death there is a 20% chance of a floor stain where the drop ended.
			if(p.frame <= 0f)
			{
				p.exists = false;
				if(Rand.CoinToss(0.2f))
                    Game1.pMan.AddFloorBlood(new Vector2(p.loc.X, p.loc.Y), p.ammo, 0);

			}
			return;
		}

		public override void Draw(Particle p, float brite)
		{
			Vector2 vect33 = ScrollManager.GetScreenLoc(new Vector3(0, 0, 0));
			Vector2 v = ScrollManager.GetScreenLoc(p.traj);
			float rot = Trig.GetAngle(vect33, v);
			rot += 0.24f;
			rot += 3.14f;

			float size = p.size;
			float ground = Game1.Map().GetGround(p.loc);
			// Nothing is drawn under the ground. Within 50 units above it, the drop shrinks
			// linearly.
			if(p.loc.Z < ground) return;
			if(p.loc.Z < ground + 50) size *= (p.loc.Z - ground)/50f;

			int a = 0;
			int flags = p.flags;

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

			// The scale factor rises from 0.35 at frame 2 to 0.55 at frame 0. The angle turns with
			// the remaining life, and alpha equals the remaining life.
			DrawFromTexture(p.loc + p.traj * a * 0.08f, flags, new Vector2(1, 1) * size * (0.35f + (2 - p.frame) * 0.1f),
				p.rotation + p.frame,
			                r, g, b, p.frame);
		}
	}
}
