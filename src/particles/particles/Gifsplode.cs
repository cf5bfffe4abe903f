/*
 * Plays a 16-cell explosion animation from a sprite sheet of 71 by 100 cells in 8 columns,
 * crossfading each cell into the next. Progress is taken from frame, which starts at 0.7, and the
 * animation runs faster under heavy particle load.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.particles.particles {
	public class Gifsplode : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size,
			float rotation, int flags, int owner) {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(-1.0f, 1.0f);
			p.owner = owner;
			p.frame = 0.70f;
			p.draw = 0;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p) {
			if (Game1.pMan.totalParticles > 100)
				p.frame -= Game1.frameTime;
			p.rotation += Game1.frameTime;
			base.Update(p);
		}
		public override void Draw(Particle p, float brite) {
			// Progress runs from 0 at frame 0.7 to 16 at frame 0: frame 0.35 gives 0.5, so 8.0,
			// which is cell 8, row 1, column 0.
			float frame = 1.0f - p.frame / 0.7f;
			frame *= 16.0f;
			int frameInt = (int)frame;
			// Fraction past the current cell, used to blend it out and the next one in.
			float lerp = frame - frameInt;
			// Current cell fades as lerp grows; the 1.5 factor keeps alpha saturated through most
			// of the blend. The origin at half the cell size rotates it about its center.
			SpriteTools.sprite.Draw(Game1.gifSplodeTex,
				MapEdit.ScrollManager.GetScreenLoc(p.loc, 0),
				new Rectangle((frameInt % 8) * 71,
				(frameInt / 8) * 100, 71, 100),
				new Color(1.0f, 1.0f, 1.0f, (1.0f - lerp) * 1.5f),
				p.rotation, new Vector2(35.5f, 50.0f),
				MapEdit.ScrollManager.cannedDepth[0] * p.size,
				SpriteEffects.None, 1);
			// Next cell (frameInt + 1) fades in with alpha lerp times 1.5, so both are fully shown
			// near the midpoint.
			SpriteTools.sprite.Draw(Game1.gifSplodeTex,
				MapEdit.ScrollManager.GetScreenLoc(p.loc, 0),
				new Rectangle(((frameInt + 1) % 8) * 71,
				((frameInt + 1) / 8) * 100, 71, 100),
				new Color(1.0f, 1.0f, 1.0f, lerp * 1.5f),
				p.rotation, new Vector2(35.5f, 50.0f),
				MapEdit.ScrollManager.cannedDepth[0] * p.size,
				SpriteEffects.None, 1);
		}
	}
}
