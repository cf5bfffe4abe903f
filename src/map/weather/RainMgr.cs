/*
 * Rain streaks plus floor splash drops, fading in and out with active like the other weather
 * managers. Alpha is held still during transition types 2 and 7 before transFrame 0.7, and streaks
 * and drops move only while alpha is above zero. With drips set, streaks fall straight down and
 * only the first 32 streaks and drops are drawn. Streaks respawn above the view after falling past
 * it, while drops last an eighth of a second before respawning at a random floor spot.
 */
namespace CharlieWin.map.weather;

using Microsoft.Xna.Framework;

public class RainMgr {
	public bool active;
	public float alpha;
	public bool drips;

	private Rain[] rain;
	private Drop[] drop;

	private const string SPRITES = "sprites";

	public RainMgr() {
		rain = new Rain[128];
		drop = new Drop[128];
		for (int idx = 0; idx < rain.Length; idx++) {
			rain[idx].Init();
			// Extra vertical offsets of up to 1000 stagger the first streaks.
			rain[idx].loc.Y += Rand.GetRandomFloat(0, 1000);
		}
		for (int idx = 0; idx < drop.Length; idx++) {
			drop[idx].Init();
			// Drops start with frames from 0 to 0.25, and any above 0.125 respawn on their first
			// update.
			drop[idx].frame = Rand.GetRandomFloat(0, 0.25f);
		}
	}

	public void Update(float frameTime) {
		float a = frameTime;
		// Only the fade rate is zeroed here; particles still move by the full frameTime.
		if ((Game1.map.transMgr.trans == 2 || Game1.map.transMgr.trans == 7) && Game1.map.transMgr.transFrame < 0.7f) {
			a = 0;
		}
		if (active) {
			if (alpha < 1) {
				alpha += a;
				if (alpha > 1) {
					alpha = 1;
				}
			}
		} else {
			if (alpha > 0) {
				alpha -= a;
				if (alpha < 0) {
					alpha = 0;
				}
			}
		}

		if (alpha > 0) {
			for (int idx = 0; idx < rain.Length; idx++) {
				// drips is passed so that each respawning streak picks straight or slanted motion.
				rain[idx].Update(frameTime, drips);
			}
			for (int idx = 0; idx < drop.Length; idx++) {
				drop[idx].Update(frameTime);
			}
		}
	}

	public void DrawFore() {
		if (drips) {
			for (int idx = 0; idx < 32; idx++) {
				rain[idx].Draw(alpha);
			}
		} else {
			for (int idx = 0; idx < rain.Length; idx++) {
				rain[idx].Draw(alpha);
			}
		}
	}
	public void DrawFloor() {
		if (drips) {
			for (int idx = 0; idx < 32; idx++) {
				drop[idx].Draw(alpha);
			}
		} else {
			for (int idx = 0; idx < drop.Length; idx++) {
				drop[idx].Draw(alpha);
			}
		}
	}

	internal void Move(Vector2 w) {
		if (alpha > 0) {
			for (int idx = 0; idx < drop.Length; idx++) {
				drop[idx].loc += w;
			}
			for (int idx = 0; idx < rain.Length; idx++) {
				rain[idx].loc += w;
			}
		}
	}

	private struct Rain {
		public Vector2 loc;
		private Vector2 traj;
		private int depth;
		private float angle;

		internal void Init() {
			depth = Rand.GetRandomInt(1, 3);
			float scroll = MapEdit.ScrollManager.cannedDepth[depth];
			if (scroll == 0) {
				scroll = 1;
			}
			loc.X = MapEdit.ScrollManager.scroll.X + Rand.GetRandomFloat(-MapEdit.ScrollManager.screenSize.X, MapEdit.ScrollManager.screenSize.X) / scroll;
			loc.Y = MapEdit.ScrollManager.scroll.Y - Rand.GetRandomFloat(MapEdit.ScrollManager.screenSize.Y / 2, 1000) / scroll;

			// Mostly downward at 2000 units per second with a small sideways drift, and the angle
			// is taken from this velocity so the streak lines up with its motion.
			traj = Rand.GetRandomVec2(-150f, 20f, 2000, 2000);

			angle = Trig.GetAngle(default(Vector2), traj);
		}

		internal void InitDrips() {
			depth = Rand.GetRandomInt(1, 3);
			float scroll = MapEdit.ScrollManager.cannedDepth[depth];
			if (scroll == 0) {
				scroll = 1;
			}
			loc.X = MapEdit.ScrollManager.scroll.X + Rand.GetRandomFloat(-MapEdit.ScrollManager.screenSize.X, MapEdit.ScrollManager.screenSize.X) / scroll;
			loc.Y = MapEdit.ScrollManager.scroll.Y - Rand.GetRandomFloat(MapEdit.ScrollManager.screenSize.Y / 2, 1000) / scroll;

			traj = new Vector2(0, 2000);

			// Straight down, pi/2 radians, matching the (0, 2000) trajectory.
			angle = 1.57079633f;
		}

		internal void Update(float frameTime, bool drips) {
			loc += traj * frameTime;

			float scroll = MapEdit.ScrollManager.cannedDepth[depth];
			if (scroll == 0) {
				scroll = 1;
			}
			// Respawns once the streak passes 360 units below the scroll at its layer's depth
			// factor.
			if (loc.Y > MapEdit.ScrollManager.scroll.Y + 360 / scroll) {
				if (drips) {
					InitDrips();
				} else {
					Init();
				}
			}
			if (loc.X < MapEdit.ScrollManager.scroll.X - MapEdit.ScrollManager.screenSize.X / 2 / scroll) {
				loc.X += MapEdit.ScrollManager.screenSize.X / scroll;
			}
			if (loc.X > MapEdit.ScrollManager.scroll.X + MapEdit.ScrollManager.screenSize.X / 2 / scroll) {
				loc.X -= MapEdit.ScrollManager.screenSize.X / scroll;
			}
			// Shifts streaks left by the manager's highway speed, using Game1.frameTime rather
			// than the frameTime argument.
			loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;
		}

		internal void Draw(float alpha) {
			// Opacity is chosen at random on every draw, up to 0.4 times alpha, which makes the
			// streaks flicker.
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(loc, depth), 46,
				new Vector2(1, 0.0125f) * MapEdit.ScrollManager.cannedDepth[depth], angle, 1, 1, 1, Rand.GetRandomFloat(0f, 0.4f) * alpha);
		}
	}
	private struct Drop {
		public Vector2 loc;
		public float frame;

		internal void Init() {
			// Spans the screen width at layer 0's depth factor, with Y between 490 and 1140.
			loc.X = MapEdit.ScrollManager.scroll.X + Rand.GetRandomFloat(-1, 1) * (MapEdit.ScrollManager.screenSize.X / 2) / MapEdit.ScrollManager.cannedDepth[0];
			loc.Y = Rand.GetRandomFloat(490, 1140);
			frame = 0;
		}

		internal void Update(float frameTime) {
			frame += frameTime;
			if (frame > 0.125f) {
				Init();
			}
		}

		internal void Draw(float alpha) {
			// Drops grow with frame, and their top opacity shrinks to zero at frame 0.125.
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(loc, 0), 102,
				new Vector2(1, 0.25f) * MapEdit.ScrollManager.cannedDepth[0] * (0.01f + frame) * 5, 0, 1, 1, 1, Rand.GetRandomFloat(0f, (0.125f - frame) * 4) * alpha);
		}
	}
}
