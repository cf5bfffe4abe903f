/*
 * A homing version of the pod. Init picks a random existing character among the first four as its
 * target. Update steers the velocity toward that character at a fixed rate, with the speed
 * clamped. A hit, or a frame at or below 0.5, bursts it into ten POISON_SWING particles. Draw uses
 * the layered shadow, body and overlay without a per-pod phase offset.
 */
using System;
using CharlieWin.sfx;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.evilproj
{
	public class PoisonPod : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = 0f;
			p.flags = Rand.GetRandomInt(52, 56);
			p.owner = owner;
			p.frame = 10f;
			p.draw = 0;
			// Reservoir pick: the k-th existing character replaces the target with chance 1/k.
			// With three characters, the third wins 1/3, and the second keeps 1/2 * 2/3 = 1/3, so
			// each existing one is equally likely.
			int existingCount = 0;
			for (int i = 0; i < 4; i++)
			{
				if (Game1.character[i].exists)
				{
					existingCount++;
					if (Rand.CoinToss(1f / existingCount))
					{
						p.flags = i;
					}
				}
			}
			CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "chunk");
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			Vector3 wantedTraj = Game1.character[p.flags].loc - p.loc;
			// The wanted velocity is 100 times the offset to the target, e.g. 200 for a gap of 2
			// units. Each axis of traj then moves toward it by 300 per unit of frameTime.
			wantedTraj *= 100f;
			if ((double)wantedTraj.X > (double)p.traj.X)
			{
				p.traj.X += Game1.frameTime * 300f;
			}
			if ((double)wantedTraj.X < (double)p.traj.X)
			{
				p.traj.X -= Game1.frameTime * 300f;
			}
			if ((double)wantedTraj.Y > (double)p.traj.Y)
			{
				p.traj.Y += Game1.frameTime * 300f;
			}
			if ((double)wantedTraj.Y < (double)p.traj.Y)
			{
				p.traj.Y -= Game1.frameTime * 300f;
			}
			// Speed is capped at 400 on X and 300 on Y; Z is left as given.
			if (p.traj.X < -400.0)
			{
				p.traj.X = -400f;
			}
			if (p.traj.X > 400.0)
			{
				p.traj.X = 400f;
			}
			if (p.traj.Y < -300.0)
			{
				p.traj.Y = -300f;
			}
			if (p.traj.Y > 300.0)
			{
				p.traj.Y = 300f;
			}
			if (HitManager.CheckHit(p))
			{
				// Setting frame to -1 bursts the pod in this same update.
				p.frame = -1f;
			}
			if (p.frame <= 0.5)
			{
				for (int i = 0; i < 10; i++)
				{
					Vector3 randomVec = Rand.GetRandomVec3(500f);
					float angle = Trig.GetAngle(default(Vector2), new Vector2(randomVec.X, randomVec.Y - randomVec.Z));
					Game1.pMan.AddParticle(ParticleCatalog.POISON_SWING, p.loc, randomVec, 5f, angle, 0, p.owner);
				}
				p.exists = false;
				CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "chunk");
			}
			base.Update(p);
		}
		public override void Draw(Particle p, float brite)
		{
			float wobble = (float)Math.Cos(p.frame * 5f) * 0.1f;
			float bob = (float)Math.Cos(p.frame * 2f) * 50f;
			Vector2 scale = new Vector2((float)Math.Cos(p.frame * 25f) * 0.12f + 1f, (float)Math.Sin(p.frame * 25f) * 0.12f + 1f);
			// Spawn pop: the factor (10 - frame) * 5 is 0.5 at frame 9.9, so the pod is drawn
			// narrow and tall until frame falls to 9.8.
			if (p.frame > 9.8f)
			{
				scale.Y += (10f - p.frame) * 5f;
				scale.X *= (10f - p.frame) * 5f;
			}
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc))), 14, scale * new Vector2(1.3f, 0.6f) * MapEdit.ScrollManager.cannedDepth[0], wobble, 0f, 0f, 0f, 0.25f);
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector3(0f, 0f, bob)), 162, scale * 1.3f * MapEdit.ScrollManager.cannedDepth[0], wobble, 0.1f, brite, 1f, 1f);
			// The overlay is mirrored when the pod moves toward positive X.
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
