/*
 * Invisible healing aura whose Draw is empty. It pulses whenever its frame crosses a multiple of
 * 0.5, spawning a DEFERRED particle sized from the target's GetMaxHP and a drifting HEALTH
 * particle. An owner of -1 covers existing characters at indices 0 to 3. Any other owner targets
 * just that character and caps its hp at GetMaxHP.
 */
using CharlieWin.character;
using MapEdit;

namespace CharlieWin.particles.particles.glows{
	public class HealAura : BaseParticle{
		
		public override void Init(Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner){
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = 0f;
			p.owner = owner;
			p.frame = 5f;
			p.draw = 1;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		/// <summary>
		/// do the actual HEALING
		/// </summary>
		/// <param name="p"></param>
		public override void Update(Particle p){
			float prevFrame = p.frame;
			base.Update(p);
			// Pulses only when (int)(frame * 2) changes across base.Update, that is, when frame
			// crosses a multiple of 0.5.
			if ((int)(p.frame * 2f) == (int)(prevFrame * 2f)){
				return;
			}
			int target;
			if (p.owner == -1){
				for (int i = 0; i < 4; i++){
					if (Game1.character[i].exists){
						// The group pulse is sized at 1.2% of max HP, so 150 max HP gives 1.8,
						// while the single-target pulse below uses 2% and would give 3.
						Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, Game1.character[i].loc, default(Microsoft.Xna.Framework.Vector3), Game1.character[i].GetMaxHP() * 0.012f, 0f, 0, i);
						Game1.pMan.AddParticle(ParticleCatalog.HEALTH, Game1.character[i].loc + Rand.GetRandomVec3(-100f, 100f, 1f, 100f, 5f, 500f), Rand.GetRandomVec3(-10f, 10f, 0f, 10f, 100f, 300f), Rand.GetRandomFloat(0.5f, 1f), 0f, 0, i);
					}
				}
			}
			else {
				target = p.owner;
				if (Game1.character[target].exists){
					Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, Game1.character[target].loc, default(Microsoft.Xna.Framework.Vector3), Game1.character[target].GetMaxHP() * 0.02f, 0f, 0, target);
					// The hp cap runs only in the single-target branch; the group branch above has
					// none.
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
