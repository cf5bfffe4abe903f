/*
 * A delayed curse that follows character[flags] until its frame drops to 0.75, then drifts and
 * shakes before it erupts. At zero, ten SOUL_FIRE particles spawn 350 units up, a hit is checked
 * 40 units above its location, and it is removed. Update counts frame down itself from a random 3
 * to 5.
 */
using CharlieWin.sfx;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles.evilproj
{
	public class MortiKill : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.owner = owner;
			p.frame = Rand.GetRandomFloat(3f, 5f);
			p.draw = 3;
			p.flags = flags;
			// This gives only a small sideways drift of -1 to 1; its sign also picks the sprite's
			// facing in Draw.
			p.traj.X = Rand.GetRandomFloat(-1f, 1f);
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			if ((double)p.frame > 0.75)
			{
				// The curse is pinned to its target. traj is still added below, but the next pin
				// overwrites it, so drift only shows after 0.75.
				p.loc = Game1.character[p.flags].loc;
			}
			p.loc += p.traj * Game1.frameTime;
			p.frame -= Game1.frameTime;
			if ((double)p.frame <= 0.0)
			{
				CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "flame");
				for (int i = 0; i < 10; i++)
				{
					Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, p.loc + new Vector3(0f, 0f, 350f), Rand.GetRandomVec3(-150f, 150f, -150f, 150f, -350f, 150f), Rand.GetRandomFloat(1f, 2f), 0f, 0, p.owner);
				}
				p.loc.Z += 40f;
                HitManager.CheckHit(p);
				p.exists = false;
			}
		}
		public override void Draw(Particle p, float brite)
		{
			if (!((double)p.frame > 3.0))
			{
				// The curse fades in from frame 3: alpha is 0.625 at frame 2.5 and reaches 1 at
				// 2.2.
				float alpha = (3f - p.frame) * 1.25f;
				Vector3 drawLoc = p.loc + new Vector3(0f, 0f, 350f);
				if ((double)p.frame < 1.0)
				{
					// The shake grows as frame drops under 1, up to 30 units at zero.
					drawLoc.X += Rand.GetRandomFloat(-1f, 1f) * (1f - p.frame) * 30f;
					drawLoc.Y += Rand.GetRandomFloat(-1f, 1f) * (1f - p.frame) * 30f;
				}
				int sprite = 92;
				// Tenths of frame step the sprite through 92, 93, 94, 93 in a loop.
				switch ((int)(p.frame * 10f) % 4)
				{
				case 0:
					sprite = 92;
					break;
				case 1:
				case 3:
					sprite = 93;
					break;
				case 2:
					sprite = 94;
					break;
				}
				DrawFromTexture(drawLoc, sprite, new Vector2(1f, 1f) * 0.75f, 0f, 1f, 1f, 1f, alpha, ((double)p.traj.X > 0.0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
				DrawFromTexture(drawLoc, sprite, new Vector2(1f, 1f) * 1.5f, 0f, 0f, 1f, 1f, alpha, ((double)p.traj.X > 0.0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
				Game1.map.glowMgr.Add(MapEdit.glows.GlowMgr.GLOW_FLOOR, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1f), 0.2f, 0.07f, 0.2f, 0.4f);
				base.Draw(p, brite);
			}
		}
	}
}
