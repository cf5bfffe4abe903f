/*
 * Moves an ice shot that dies below Z 0 or on a hit, where it bursts into 10 ICE_SMASH shards.
 * Otherwise it sheds shards, or sometimes smoke, whenever frame crosses a 1/30 step. Draw adds
 * flickering glows at the ground point and at the shot, scaled by size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.particles.particles {
	public class GitIce : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size,
			float rotation, int flags, int owner) {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0.0f, 6.28f);
			p.flags = Rand.GetRandomInt(52, 56);
			p.owner = owner;
			p.frame = 0.8f;
			p.draw = 1;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p) {
			float oldFrame = p.frame;
			// Spin is applied before base.Update, and oldFrame is saved first so the cadence check
			// includes any frame change made there.
			p.rotation += Game1.frameTime;
			base.Update(p);
			if (p.loc.Z < 0)
				p.exists = false;
			// The hit check still runs after falling below Z 0 has cleared exists on this update.
			if (HitManager.CheckHit(p)) {
				// Burst shards fly up to 800 per axis and are larger (0.5 to 1) than the fire
				// burst's.
				for (int i = 0; i < 10; i++)
					Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, p.loc,
						Rand.GetRandomVec3(-800, 800, -800, 800, -800, 800),
						Rand.GetRandomFloat(0.5f, 1.0f), 0.0f, 0, -1);
				p.exists = false;
			} else if ((int)(oldFrame * 30) != (int)(p.frame * 30)) {
				// 85% of trail emits are shards spread widely in X (plus or minus 350) and
				// narrowly in Y; the rest are smoke behind the shot.
				if (Rand.CoinToss(0.85f))
					Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, p.loc,
						Rand.GetRandomVec3(-350, 350, -50, 50, -100, 100),
						Rand.GetRandomFloat(1.0f, 2.0f), 0.0f, 0, -1);
				else Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH,
					p.loc - p.traj * 0.1f + Rand.GetRandomVec3(-10, 10, -10, 10, 10, 30),
					Rand.GetRandomVec3(-50, 50, -50, 50, 0, 200),
					Rand.GetRandomFloat(0.5f, 1.0f), 0.0f, 0, -1);
			}
		}
		public override void Draw(Particle p, float brite) {
			float thisBrite = Rand.GetRandomFloat(0.25f, 0.5f);
			Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(
				p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1f),
				0.05f * thisBrite, 0.07f * thisBrite, 0.1f * thisBrite,
				0.4f * p.size, -1f);
			Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1f),
				0.05f * thisBrite, 0.07f * thisBrite, 0.1f * thisBrite,
				0.6f * p.size, -1f);
		}
	}
}
