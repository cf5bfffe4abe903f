/*
 * Drifting glow sprites that fade in and out with the active flag. Update moves alpha toward 1 or
 * 0 at one unit per second of frameTime and moves all 128 glows only while alpha is above zero.
 * DrawFore draws each glow scaled by that alpha. Each glow lives two seconds of frame, wanders
 * with random nudges, wraps horizontally around the view and respawns near the scroll position.
 */
namespace CharlieWin.map.weather;

using Microsoft.Xna.Framework;

public class GlowsMgr {
	private Glow[] glow;

	public bool active;
	public float alpha;

	private const string SPRITES = "sprites";

	public GlowsMgr() {
		// Starting frames are spread over 0-2 so the glows do not all respawn together.
		glow = new Glow[128];
		for (int idx = 0; idx < glow.Length; idx++) {
			glow[idx].Init();
			glow[idx].frame = Rand.GetRandomFloat(0f, 2f);
		}
	}

	/// <summary>
	/// Example: active with alpha 0.5 and frameTime 0.1 gives alpha 0.6; once an inactive manager
	/// reaches alpha 0 its glows stop moving.
	/// </summary>
	public void Update(float frameTime) {
		if (active) {
			if (alpha < 1) {
				alpha += frameTime;
				if (alpha > 1) {
					alpha = 1;
				}
			}
		} else {
			if (alpha > 0) {
				alpha -= frameTime;
				if (alpha < 0) {
					alpha = 0;
				}
			}
		}

		if (alpha > 0) {
			for (int idx = 0; idx < glow.Length; idx++) {
				glow[idx].Update(frameTime);
			}
		}
	}

	public void DrawFore() {
		for (int idx = 0; idx < glow.Length; idx++) {
			glow[idx].Draw(alpha);
		}
	}

	/// <summary>
	/// Shifts every glow by w, but only while visible, so a scroll jump does not leave them behind.
	/// </summary>
	internal void Move(Vector2 w) {
		if (alpha > 0) {
			for (int idx = 0; idx < glow.Length; idx++) {
				glow[idx].loc += w;
			}
		}
	}

	private struct Glow {
		public Vector2 loc;
		private Vector2 traj;
		private int depth;
		public float frame;

		private float r, g, b;

		internal void Init() {
			depth = Rand.GetRandomInt(1, 3);
			r = Rand.GetRandomFloat(0.7f, 1.0f);
			g = Rand.GetRandomFloat(0.4f, 0.9f);
			b = Rand.GetRandomFloat(0.0f, 0.6f);
			// Spawn spread is divided by the layer's depth factor so the glows cover the view at
			// that layer; a zero factor is treated as 1 to avoid dividing by zero.
			float scroll = MapEdit.ScrollManager.cannedDepth[depth];
			if (scroll == 0) {
				scroll = 1;
			}
			loc.X = MapEdit.ScrollManager.scroll.X + Rand.GetRandomFloat(-640, 640) / scroll;
			loc.Y = MapEdit.ScrollManager.scroll.Y + Rand.GetRandomFloat(-360, 360) / scroll;
			traj = Rand.GetRandomVec2(-1, 1, -1, 1) * 50;
			frame = 2;
		}

		internal void Update(float frameTime) {
			// Frame in tenths before this update. When the tenth changes, the trajectory gets a
			// random nudge, about ten times a second.
			int prevFrameTenths = (int)(frame * 10f);
			frame -= frameTime;
			loc += traj * frameTime;

			if (prevFrameTenths != (int)(frame * 10f)) {
				traj += Rand.GetRandomVec2(-1, 1, -1, 1) * 20;
			}

			// When the two-second life runs out the glow respawns with new colour, depth and
			// position.
			if (frame < 0) {
				Init();
			}

			float scroll = MapEdit.ScrollManager.cannedDepth[depth];
			if (scroll == 0) {
				scroll = 1;
			}

			// The horizontal wrap keeps glows within half a screen width of the scroll at their
			// layer's depth factor; vertical position is never wrapped.
			if (loc.X < MapEdit.ScrollManager.scroll.X - MapEdit.ScrollManager.screenSize.X / 2 / scroll) {
				loc.X += MapEdit.ScrollManager.screenSize.X / scroll;
			}
			if (loc.X > MapEdit.ScrollManager.scroll.X + MapEdit.ScrollManager.screenSize.X / 2 / scroll) {
				loc.X -= MapEdit.ScrollManager.screenSize.X / scroll;
			}
		}

		internal void Draw(float alpha) {
			float brite = 0f;
			// During the phantom brightness effect, glows get extra red, extra blue and more
			// opacity, reduced for glows within 500 units of the scroll. Example: at 250 units
			// distSq is 62500, which keeps a quarter of the brightness.
			if (Game1.camMgr.fxBrite[director.CamMgr.PHANTOM].GetBrite() > 0) {
				brite = Game1.camMgr.fxBrite[director.CamMgr.PHANTOM].GetBrite();
				float distSq = ((loc.X - MapEdit.ScrollManager.scroll.X) * (loc.X - MapEdit.ScrollManager.scroll.X) +
										(loc.Y - MapEdit.ScrollManager.scroll.Y) *
										(loc.Y - MapEdit.ScrollManager.scroll.Y));

				if (distSq < 250000) {
					brite *= (distSq / 250000);
				}
			}

			// Size is smallest at frame 1 and largest at 0 and 2, while opacity peaks at frame 1
			// and is zero at 0 and 2, so each glow fades in and then out over its life.
			Game1.textures[SPRITES].Draw(MapEdit.ScrollManager.GetScreenLoc(loc, depth), 46,
						new Vector2(1, 1) * (frame > 1 ? frame - 1 : 1 - frame) * 0.2f * MapEdit.ScrollManager.cannedDepth[depth],
						frame, r + brite, g, b + brite, ((brite * 2) + 1) * alpha * (frame > 1 ? 2 - frame : frame) * 0.25f);
		}
	}
}
