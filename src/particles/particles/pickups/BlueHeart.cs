/*
 * A floating pickup that any team-0 character among indexes 0–3 can collect by standing within 50
 * units in X and Y. Collecting it rewards every living character in that index range, after which
 * the pickup fades out. Init starts a 20-unit countdown in frame. Update handles collection, a
 * random blink timer held in rotation and rDir, and expiry, while Draw turns the same fields into
 * fade, squash and glow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.sfx;

namespace CharlieWin.particles.particles.pickups;

public class BlueHeart : BaseParticle
{
	public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
	{
		p.loc = loc;
		p.traj = default(Vector3);
		p.flags = 159;
		p.owner = -1;
		p.frame = 20f;
		p.rotation = 0f;
		p.rDir = 0f;
		base.Init(p, loc, traj, size, rotation, flags, owner);
	}

	public override bool NetCheck(int type, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
	{
		return SyncedNetCheck(type, loc, traj, size, rotation, flags, owner);
	}

	public override void Update(Particle p)
	{
		// Collection is possible only while frame is between 19.5 and 0.5, so the first and last
		// half unit are excluded.
		if (p.frame < 19.5f && p.frame > 0.5f)
		{
			for (int i = 0; i < 4; i++)
			{
				if (!Game1.character[i].exists || Game1.character[i].team != 0)
				{
					continue;
				}
				Vector2 offset = new Vector2(Game1.character[i].loc.X - p.loc.X, Game1.character[i].loc.Y - p.loc.Y);
				if (!(offset.X > -50f) || !(offset.X < 50f) || !(offset.Y > -50f) || !(offset.Y < 50f))
				{
					continue;
				}
				for (int j = 0; j < 10; j++)
				{
					Game1.pMan.AddParticle(ParticleCatalog.TREASURE_GLINT, p.loc + new Vector3(0f, 0f, 100f) + Rand.GetRandomVec3(-50f, 50f, 0f, 50f, 0f, 50f), Rand.GetRandomVec3(-100f, 100f, 0f, 100f, 0f, 100f), Rand.GetRandomFloat(1f, 2f), 0f, 2, i);
				}
				// Dropping frame to 0.5 zeroes the sprite alpha in Draw and leaves half a unit for
				// the glow to fade before removal. It also closes the collection window, so only
				// one character collects.
				p.frame = 0.5f;
				Sound.PlaySnd(Sound.Category.FX, "pickup");
				for (int k = 0; k < 4; k++)
				{
					// Every existing, non-dying character 0–3 gets a deferred particle of size 50
					// with flag 1, not only the collector. The glints keep the collector's index
					// as owner.
					if (Game1.character[k].exists && Game1.character[k].dyingFrame <= 0f)
					{
						int index = Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, default(Vector3), default(Vector3), 50f, 0f, 1, k);
						if (index > -1)
						{
							Game1.pMan.particle[index].frame = 0.01f;
						}
						for (int l = 0; l < 5; l++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.TREASURE_GLINT, Game1.character[k].loc + new Vector3(0f, 0f, 100f) + Rand.GetRandomVec3(-50f, 50f, 0f, 50f, 0f, 150f), Rand.GetRandomVec3(-100f, 100f, 0f, 100f, 0f, 100f), Rand.GetRandomFloat(1f, 2f), 0f, 2, i);
						}
					}
				}
				return;
			}
		}
		// rotation counts down to the next blink. On restart, rDir remembers the starting value
		// and flags picks the sprite shown until the next blink.
		p.rotation -= Game1.frameTime;
		if (p.rotation <= 0f)
		{
			p.rotation += Rand.GetRandomFloat(1f, 3f);
			p.rDir = p.rotation;
			p.flags = Rand.GetRandomInt(158, 161);
		}
		p.frame -= Game1.frameTime;
		if (p.frame <= 0f)
		{
			p.exists = false;
		}
	}

	public override void Draw(Particle p, float brite)
	{
		Vector3 bob = new Vector3(0f, 0f, 90f + (float)Math.Sin(p.frame * 2f) * 30f);
		float alpha = (p.frame - 0.5f) * 4f;
		if (alpha > 1f)
		{
			alpha = 1f;
		}
		// Fade-in over the first half unit, e.g. frame 19.75 gives alpha 0.5.
		if (p.frame > 19.5f)
		{
			alpha = (20f - p.frame) * 2f;
		}
		Vector2 size = new Vector2(1f, 1f);
		int texIndex = p.flags;
		if (p.rotation < 0.2f)
		{
			texIndex = 161;
		}
		// A short pulse after each restart: squash rises from 0 to 0.06 over the first 0.06 units,
		// then falls back. For example, 0.03 in gives a 1.03 by 1.06 scale.
		if (p.rotation > p.rDir - 0.12f)
		{
			float squash = (p.rotation > p.rDir - 0.06f) ? (p.rDir - p.rotation) : (p.rotation - (p.rDir - 0.12f));
			if (squash > 0f)
			{
				size.X += squash;
				size.Y += squash * 2f;
			}
		}
		bool flip = (int)p.loc.X % 2 == 0;
		SpriteEffects effects = flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
		if (alpha > 0f)
		{
			DrawFromTexture(p.loc + bob, 14, size * 1.5f, 0f, 0f, 0f, 1f, alpha, effects);
			DrawFromTexture(p.loc + bob, 97, size * 0.6f, 0f, 0.2f, 0.2f, 1f, alpha, effects);
			Vector3 jitter = (texIndex == 158) ? (Rand.GetRandomVec3(-1f, 1f, -1f, 1f, -1f, 1f) * 2f) : default(Vector3);
			DrawFromTexture(p.loc + bob + jitter, texIndex, size * 0.6f, 0f, 1f, 1f, 1f, alpha, effects);
		}
		Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(p.loc + bob);
		// Glow and flare fade linearly over the last half unit of frame.
		alpha = p.frame * 2f;
		if (alpha > 1f)
		{
			alpha = 1f;
		}
		Game1.map.glowMgr.Add(1, screenLoc, 0.01f * alpha, 0.01f * alpha, 0.2f * alpha, 1f);
		Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc))), 0.01f * alpha, 0.01f * alpha, 0.3f * alpha, 0.4f);
		Game1.lensFlareDraw.AddLensFlare(screenLoc, 0.1f * alpha, 0.1f * alpha, 1f * alpha, 1f);
	}
}
