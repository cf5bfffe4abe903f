/*
 * A twinkling glint: two thin crossed bars and a faint disc spin and fade over half a unit of
 * frame, with the bars tinted by flags. Glints of size 5 or more also add two glows, one at the
 * glint and one 1600 units above the ground.
 */
using System;
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.glows
{
	public class TreasureGlint : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.owner = owner;
			p.frame = 0.5f;
			p.draw = 1;
			p.flags = flags;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			base.Update(p);
		}
		public override void Draw(Particle p, float brite)
		{
			float fade = 1f;
			// Triangle fade peaking at frame 0.25, e.g. 0.4 at both frame 0.4 and frame 0.1.
			fade = ((!(p.frame < 0.25)) ? ((0.5f - p.frame) * 4f) : (p.frame * 4f));
			float red = 1f;
			float green = 1f;
			float blue = 0.1f;
			// Tint by flags: 1 gives (1, 0.1, 0.1), 2 gives (0.5, 0.5, 1), 3 gives (0.5, 0.1,
			// 0.5), and any other value keeps (1, 1, 0.1).
			if (p.flags == 1)
			{
				green = 0.1f;
			}
			if (p.flags == 2)
			{
				blue = 1f;
				red = 0.5f;
				green = 0.5f;
			}
			if (p.flags == 3)
			{
				blue = 0.5f;
				red = 0.5f;
				green = 0.1f;
			}
			// All three layers share the rotation rotation + frame * 2, so they spin together as
			// frame changes.
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 14, new Vector2(1f, 0.1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation + p.frame * 2f, red, green, blue, fade);
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 14, new Vector2(0.1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation + p.frame * 2f, red, green, blue, fade);
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 14, new Vector2(1f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, p.rotation + p.frame * 2f, 1f, 1f, 1f, fade * 0.2f);
			if (!(p.size >= 5.0))
			{
				return;
			}
			// The glow strength follows frame alone, from 1 at frame 0.5 down to 0 at 0, unlike
			// the triangle fade above.
			fade = p.frame * 2f;
			Game1.map.glowMgr.Add(MapEdit.glows.GlowMgr.GLOW_NORMAL, MapEdit.ScrollManager.GetScreenLoc(p.loc), 0.3f * fade, 0.3f * fade, 0.06f * fade, 1f);
			// The second glow is placed 1600 units above ground level at the glint's X and Y and
			// gets an extra pi/2 argument.
			Game1.map.glowMgr.Add(MapEdit.glows.GlowMgr.GLOW_NORMAL, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc) + 1600f)), 1f * fade, 0.5f * fade, 0.1f * fade, 1f, (float)Math.PI / 2f);
		}
	}
}
