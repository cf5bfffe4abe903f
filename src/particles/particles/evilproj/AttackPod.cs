/*
 * A pod projectile that moves along its given trajectory. It bursts into ten POISON_SWING
 * particles when it hits something or when its frame reaches 0.5. It is also removed once its
 * screen X is more than 200 left of the screen edge. Init seeds a random size that Draw uses only
 * as a phase offset. Draw stacks a ground shadow, a bobbing body and an overlay that faces the
 * direction of travel.
 */
using System;
using CharlieWin.sfx;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.evilproj
{
	public class AttackPod : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			// size is a random phase offset for the cosines in Draw, so pods spawned together do
			// not pulse in step.
			p.size = Rand.GetRandomFloat(0f, 10f);
			p.rotation = 0f;
			p.owner = owner;
			p.frame = 10f;
			p.draw = 0;
			CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "chunk");
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			if (HitManager.CheckHit(p))
			{
				// Setting frame to -1 makes the burst below fire in this same update.
				p.frame = -1f;
			}
			if (p.frame <= 0.5)
			{
				for (int i = 0; i < 10; i++)
				{
					Vector3 randomVec = Rand.GetRandomVec3(500f);
					// The angle is taken from X against Y minus Z, so each swing sprite leans
					// along the on-screen direction of its velocity.
					float angle = Trig.GetAngle(default(Vector2), new Vector2(randomVec.X, randomVec.Y - randomVec.Z));
					Game1.pMan.AddParticle(ParticleCatalog.POISON_SWING, p.loc, randomVec, 5f, angle, 0, p.owner);
				}
				p.exists = false;
				CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "chunk");
			}
			if (MapEdit.ScrollManager.GetScreenLoc(p.loc).X < -200.0)
			{
				p.exists = false;
			}
			base.Update(p);
		}
		public override void Draw(Particle p, float brite)
		{
			float wobble = (float)Math.Cos(p.frame * 5f + p.size) * 0.1f;
			float bob = (float)Math.Cos(p.frame * 2f + p.size) * 50f;
			Vector2 scale = new Vector2((float)Math.Cos(p.frame * 25f + p.size) * 0.12f + 1f, (float)Math.Sin(p.frame * 25f + p.size) * 0.12f + 1f);
			// Spawn pop: at frame 9.9 the factor (10 - frame) * 5 is 0.5, so the pod is drawn
			// narrow and tall; the branch stops once frame falls to 9.8.
			if (p.frame > 9.8f)
			{
				scale.Y += (10f - p.frame) * 5f;
				scale.X *= (10f - p.frame) * 5f;
			}
			// The shadow sits at ground height under the pod, not at the pod's own Z.
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc))), 14, scale * new Vector2(1.3f, 0.6f) * MapEdit.ScrollManager.cannedDepth[0], wobble, 0f, 0f, 0f, 0.25f);
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector3(0f, 0f, bob)), 162, scale * 1.3f * MapEdit.ScrollManager.cannedDepth[0], wobble, 0.1f, brite, 1f, 1f);
			// The overlay sprite is mirrored when the pod moves toward positive X.
			if (p.traj.X > 0.0)
			{
				Game1.drawMgr.GetSpritesTexture().DrawFlipped(MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector3(0f, 0f, bob)), 158, scale * 0.6f * MapEdit.ScrollManager.cannedDepth[0], wobble, brite, brite, brite, 1f);
			}
			else
			{
				Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector3(0f, 0f, bob)), 158, scale * 0.6f * MapEdit.ScrollManager.cannedDepth[0], wobble, brite, brite, brite, 1f);
			}
			base.Draw(p, brite);
		}
	}
}
