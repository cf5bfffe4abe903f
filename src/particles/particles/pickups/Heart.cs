/*
 * A pickup with a 20-unit lifetime in frame that a team-0 character among indexes 0–3 collects by
 * standing within 50 units in X and Y. Collecting it heals every living character in that index
 * range, after which the pickup fades out. Update runs collection, a random sprite-blink timer and
 * expiry. Draw reads frame, rotation and rDir for fade, bob, squash and glow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.sfx;

namespace CharlieWin.particles.particles.pickups;

public class Heart : BaseParticle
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
		// The collection window excludes the first and last half unit of frame.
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
					Game1.pMan.AddParticle(ParticleCatalog.TREASURE_GLINT, p.loc + new Vector3(0f, 0f, 100f) + Rand.GetRandomVec3(-50f, 50f, 0f, 50f, 0f, 50f), Rand.GetRandomVec3(-100f, 100f, 0f, 100f, 0f, 100f), Rand.GetRandomFloat(1f, 2f), 0f, 1, i);
				}
				// Setting frame to 0.5 hides the sprite and closes the collection window; the
				// return ends this update, so only one character collects.
				p.frame = 0.5f;
				Sound.PlaySnd(Sound.Category.FX, "pickup");
				for (int k = 0; k < 4; k++)
				{
					if (Game1.character[k].exists && Game1.character[k].dyingFrame <= 0f)
					{
						// Each recipient's share is a fifth of its maximum HP, e.g. 120 gives 24,
						// passed as the deferred particle's size with flag 0.
						float healAmount = Game1.character[k].GetMaxHP() / 5f;
						int index = Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, default(Vector3), default(Vector3), healAmount, 0f, 0, k);
						if (index > -1)
						{
							Game1.pMan.particle[index].frame = 0.01f;
						}
						for (int l = 0; l < 5; l++)
						{
							Game1.pMan.AddParticle(ParticleCatalog.TREASURE_GLINT, Game1.character[k].loc + new Vector3(0f, 0f, 100f) + Rand.GetRandomVec3(-50f, 50f, 0f, 50f, 0f, 150f), Rand.GetRandomVec3(-100f, 100f, 0f, 100f, 0f, 100f), Rand.GetRandomFloat(1f, 2f), 0f, 1, i);
						}
					}
				}
				return;
			}
		}
		p.rotation -= Game1.frameTime;
		if (p.rotation <= 0f)
		{
			p.rotation += Rand.GetRandomFloat(1f, 3f);
			p.rDir = p.rotation;
			// A new sprite is chosen at each blink restart; rotation counts down to the next one
			// and rDir keeps its starting value.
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
		// The sprite fades out as frame drops from 0.75 to 0.5 and is clamped to 1 above that.
		// Over 19.5, the fade-in formula overrides it.
		float alpha = (p.frame - 0.5f) * 4f;
		if (alpha > 1f)
		{
			alpha = 1f;
		}
		if (p.frame > 19.5f)
		{
			alpha = (20f - p.frame) * 2f;
		}
		Vector2 size = new Vector2(1f, 1f);
		int texIndex = p.flags;
		// The final 0.2 before a restart shows sprite 161.
		if (p.rotation < 0.2f)
		{
			texIndex = 161;
		}
		if (p.rotation > p.rDir - 0.12f)
		{
			float squash = 0f;
			// Triangle pulse that peaks 0.06 after a restart at a 1.06 by 1.12 scale.
			squash = ((!(p.rotation > p.rDir - 0.06f)) ? (p.rotation - (p.rDir - 0.12f)) : (p.rDir - p.rotation));
			if (squash > 0f)
			{
				size.X += squash;
				size.Y += squash * 2f;
			}
		}
		// Mirroring follows the parity of the integer X, so it stays fixed while X does not
		// change.
		bool flip = (int)p.loc.X % 2 == 0;
		if (alpha > 0f)
		{
			DrawFromTexture(p.loc + bob, 14, size * 1.5f, 0f, 1f, 0f, 0f, alpha, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
			DrawFromTexture(p.loc + bob, 97, size * 0.6f, 0f, 1f, 0f, 0f, alpha, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
			DrawFromTexture(p.loc + bob + ((texIndex == 158) ? (Rand.GetRandomVec3(-1f, 1f, -1f, 1f, -1f, 1f) * 2f) : default(Vector3)), texIndex, size * 0.6f, 0f, 1f, 1f, 1f, alpha, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
		}
		Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(p.loc + bob);
		// Glow and flare fade over the last half unit, e.g. frame 0.25 gives 0.5.
		alpha = p.frame * 2f;
		if (alpha > 1f)
		{
			alpha = 1f;
		}
		Game1.map.glowMgr.Add(1, screenLoc, 0.2f * alpha, 0.01f * alpha, 0.01f * alpha, 1f);
		Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc))), 0.3f * alpha, 0.01f * alpha, 0.01f * alpha, 0.4f);
		Game1.lensFlareDraw.AddLensFlare(screenLoc, 1f * alpha, 0.1f * alpha, 0.1f * alpha, 1f);
	}
}
