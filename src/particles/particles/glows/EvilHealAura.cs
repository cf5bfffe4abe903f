/*
 * Invisible aura particle whose Draw is empty, so only the particles it spawns are seen. Each time
 * its frame crosses a multiple of 0.5 it pulses, spawning a DEFERRED particle and a drifting
 * HEALTH particle at each target. An owner of -1 targets every existing character from index 4 to
 * the end of Game1.character. Any other owner targets only that character and also caps its hp at
 * GetMaxHP.
 */
using CharlieWin.character;
using MapEdit;

namespace CharlieWin.particles.particles.glows{
	public class EvilHealAura : BaseParticle{
		
		public override void Init(Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner){
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = 0f;
			p.owner = owner;
			p.frame = 3f;
			p.draw = 1;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
        /// <summary>
        /// evil healing AURA!
        /// </summary>
        /// <param name="p"></param>
		public override void Update(Particle p){
			float prevFrame = p.frame;
			base.Update(p);
			// Truncating frame times 2 before and after base.Update detects half-unit crossings:
			// 2.6 to 2.45 gives 5 then 4 and pulses, while 2.45 to 2.3 gives 4 and 4 and returns.
			if ((int)(p.frame * 2f) == (int)(prevFrame * 2f)){
				return;
			}
			int target;
			if (p.owner == -1){   
				for (int i = 4; i < Game1.character.Length; i++) {
					if (Game1.character[i].exists) {
						// The pulse size comes from the aura's own size, 4 to 5 times p.size,
						// rather than from the target's health.
						Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, Game1.character[i].loc, default(Microsoft.Xna.Framework.Vector3), Rand.GetRandomFloat(4.0f, 5.0f) * p.size, 0f, 0, i);
						Game1.pMan.AddParticle(ParticleCatalog.HEALTH, Game1.character[i].loc + Rand.GetRandomVec3(-100f, 100f, 1f, 100f, 5f, 500f), Rand.GetRandomVec3(-10f, 10f, 0f, 10f, 100f, 300f), Rand.GetRandomFloat(0.5f, 1f), 0f, 0, i);
					}
				}
			}
			else {
				target = p.owner;
				if (Game1.character[target].exists){
					Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, Game1.character[target].loc, default(Microsoft.Xna.Framework.Vector3), Rand.GetRandomFloat(4.0f, 5.0f) * p.size, 0f, 0, target);
					if (Game1.character[target].hp > Game1.character[target].GetMaxHP()){
						Game1.character[target].hp = Game1.character[target].GetMaxHP();
					}
                    Game1.pMan.AddParticle(ParticleCatalog.HEALTH, Game1.character[target].loc + Rand.GetRandomVec3(-100f, 100f, 1f, 100f, 5f, 500f), Rand.GetRandomVec3(-10f, 10f, 0f, 10f, 100f, 300f), Rand.GetRandomFloat(0.5f, 1f), 0f, 0, target);
				}
			}
		}
		
		public override void Draw(Particle p, float brite){
			
		}
	}
}
