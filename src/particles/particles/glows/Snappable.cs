/*
 * A pickup hovering 400 units above the ground that spins and pulses while live. When an existing
 * character among the first four enters a box around it, loot of kind flags is dropped once per
 * hero, unless this side is a network client. The pickup then switches to a one-unit fade-out.
 * Draw layers streaks, a core, glows and a lens flare additively, then draws the relic with alpha
 * blending.
 */
using System;
using CharlieWin.loot;
using CharlieWin.netplay;
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.glows
{
	public class Snappable : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = 2f;
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.flags = flags;
			p.owner = owner;
			p.frame = 30f;
			p.draw = 1;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			p.loc.Z = Game1.Map().GetGround(p.loc) + 400f;
			// Velocity is cleared, so the pickup holds its spot and only follows ground height.
			p.traj = default(Vector3);
			base.Update(p);
			if (p.frame < 10f && (double)p.frame > 1.0)
			{
				// This keeps the pickup alive: adding 4*pi lifts e.g. 9.9 to 22.47. Draw uses
				// frame times 0.5, 1, 2 or 4 as angles, so the animation wraps without a jump, and
				// the jump never reaches the fade-in above 29.
				p.frame += 12.566371f;
			}
			// At or below 1 the pickup is used up and only fades.
			if ((double)p.frame <= 1.0)
			{
				return;
			}
			for (int i = 0; i < 4; i++)
			{
				if (!Game1.character[i].exists)
				{
					continue;
				}
				Vector3 toChar = Game1.character[i].loc - p.loc;
				// Pickup box: within 80 on X and Y, and from 200 below to 100 above on Z, relative
				// to the pickup.
				if (!((double)toChar.X < 80.0) || !((double)toChar.X > -80.0) || !((double)toChar.Y < 80.0) || !((double)toChar.Y > -80.0) || !((double)toChar.Z > -200.0) || !((double)toChar.Z < 100.0))
				{
					continue;
				}
				// Loot is created only when this side is not a network client, once per hero
				// count.
				if (!NetSession.IsClient())
				{
					for (int j = 0; j < Game1.player.heroCount; j++)
					{
						Game1.lootMgr.AddLoot(p.loc, Rand.GetRandomVec3(-50f, 50f, -50f, 50f, 0f, 50f), p.flags);
					}
				}
				// Setting frame to 1 starts the fade-out, and the break stops other characters
				// from triggering it in this update.
				p.frame = 1f;
				break;
			}
		}
		public override void Draw(Particle p, float brite)
		{
			float fade = 1f;
			if ((double)p.frame > 29.0)
			{
				// The pickup fades in over its first unit of frame: at 29.5, fade is 0.5.
				fade = 30f - p.frame;
			}
			if ((double)p.frame < 1.0)
			{
				fade = p.frame;
			}
			Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc + new Vector3(0f, 0f, (float)Math.Cos(p.frame) * 20f));
			for (int i = 0; i < 16; i++)
			{
				Game1.drawMgr.GetSpritesTexture().Draw(screenLoc, 14, new Vector2(3f, 0.1f) * ScrollManager.cannedDepth[0] * p.size * new Vector2((float)Math.Cos(p.frame * 4f + (float)i) * 0.5f + 1.25f, 1f), p.rotation + p.frame * 0.5f + (float)i / 16f * (float)Math.PI, 0.4f, 0.5f, 1f, fade * 0.4f);
			}
			Game1.drawMgr.GetSpritesTexture().Draw(screenLoc, 14, new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * p.size * 2f, p.rotation + p.frame * 2f, 1f, 0.5f, 0.4f, fade * 0.7f);
			Game1.map.glowMgr.Add(MapEdit.glows.GlowMgr.GLOW_NORMAL, screenLoc, 0.1f * fade, 0.2f * fade, 0.1f * fade, 1f);
			Game1.map.glowMgr.Add(MapEdit.glows.GlowMgr.GLOW_FLOOR, ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc))), 0.3f * fade, 0.3f * fade, 0.3f * fade, 0.4f);
			Game1.lensFlareDraw.AddLensFlare(screenLoc, 1f * fade, 1f * fade, 1f * fade, 1f);
			// This ends the current batch, draws the relic in an alpha batch, then reopens an
			// additive batch for whatever is drawn next.
			SpriteTools.End();
			SpriteTools.BeginAlpha();
			RelicMgr.DrawRelic(screenLoc, ScrollManager.cannedDepth[0] * 1f * fade, p.flags);
			SpriteTools.End();
			SpriteTools.BeginAdditive();
		}
	}
}
