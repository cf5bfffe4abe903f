/*
 * A spike that erupts at its spawn point after a short random delay. It picks one of three sprites
 * and one of four impact sounds. It grows in once frame falls to 2.12, hits once as frame crosses
 * 2.0, holds at full width, then shrinks away and is removed below zero. Update counts frame down
 * itself and does not call base.Update.
 */
using System;
using CharlieWin.sfx;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles.evilproj
{
	public class FleshSpike : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			// The spike is stored 100 units up; Draw subtracts the same 100, so the sprite sits at
			// the spawn point while the hit check uses the raised location.
			p.loc += new Vector3(0f, 0f, 100f);
			p.traj = default(Vector3);
			p.size = Rand.GetRandomFloat(1f, 2f);
			switch (Rand.GetRandomInt(0, 3))
			{
			case 0:
				p.flags = 166;
				break;
			case 1:
				p.flags = 167;
				break;
			case 2:
				p.flags = 169;
				break;
			}
			switch (Rand.GetRandomInt(0, 4))
			{
			case 0:
				CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "chunk");
				break;
			case 1:
				CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "crunch");
				break;
			case 2:
				CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "crush");
				break;
			case 3:
				CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "splat");
				break;
			}
			// The rotation is near vertical: pi/2 plus or minus up to 0.2.
			p.rotation = Rand.GetRandomFloat(-0.2f, 0.2f) + (float)Math.PI / 2f;
			// frame starts between 2 and 2.5, so the delay before the spike appears at 2.12
			// varies.
			p.frame = Rand.GetRandomFloat(2f, 2.5f);
			p.owner = owner;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float prevFrame = p.frame;
			p.frame -= Game1.frameTime;
			// Comparing the previous and current frame makes the hit happen once, not on every
			// update below 2.
			if (prevFrame > 2.0 && p.frame <= 2.0)
			{
                HitManager.CheckHit(p);
			}
			if (prevFrame > 0.1f && p.frame <= 0.1f)
			{
                CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "chunk");
			}
			if (p.frame < 0.0)
			{
				p.exists = false;
			}
		}
		public override void Draw(Particle p, float brite)
		{
			float width = 0f;
			// rotation * 10 lies between about 13 and 17, so its integer parity picks a random
			// mirror; the flip also adds pi to the rotation below.
			bool flip = (int)(p.rotation * 10f) % 2 == 0;
			if (!(p.frame > 2.12f))
			{
				// Width ramps as (2.12 - frame) * 10, e.g. 0.6 at frame 2.06. It stays at 1 from
				// 2.0 down to 0.1, then shrinks as frame * 10 toward 0.
				width = ((!(p.frame > 2.0)) ? ((!(p.frame > 0.1f)) ? (p.frame * 10f) : 1f) : ((2.12f - p.frame) * 10f));
				float shake = 0f;
				if (p.frame > 1.9f && p.frame <= 2.0)
				{
					shake += Rand.GetRandomFloat(-1f, 1f) * (p.frame - 1.9f) * 2f;
				}
				if (p.frame >= 0.1f && p.frame < 0.2f)
				{
					shake += Rand.GetRandomFloat(-1f, 1f) * (0.2f - p.frame) * 2f;
				}
				// This draws a ground mark under the spike, doubled in width for sprite 166.
				DrawFromTexture(p.loc + new Vector3(0f, 0f, -100f), 137, new Vector2(1f, 1f) * width * ((p.flags == 166) ? new Vector2(2f, 1f) : new Vector2(1f, 1f)) * p.size * 0.5f, 0f, 0.5f, 0f, 0f, 1f);
				DrawFromTexture(p.loc + new Vector3(0f, 0f, -100f), p.flags, new Vector2(width, 1f) * p.size, p.rotation + shake + (flip ? ((float)Math.PI) : 0f), 1f, 1f, 1f, 1f, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
				base.Draw(p, brite);
			}
		}
	}
}
