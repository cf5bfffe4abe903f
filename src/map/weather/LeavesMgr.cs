/*
 * Falling leaves that fade in and out with the active flag, using the same alpha easing, move
 * gate, respawn timing and horizontal wrap as the glows, but with 64 sprites. Each leaf spawns a
 * little above its spot and drifts downward, with a random nudge each time its frame crosses a
 * tenth. When drawn, leaves near the screen centre are hidden and leaves farther out get brighter.
 */
namespace CharlieWin.map.weather;

using Microsoft.Xna.Framework;

public class LeavesMgr {
	private Leaf[] leaf;

	public bool active;
	public float alpha;

	private const string SPRITES = "sprites";

	public LeavesMgr() {
		leaf = new Leaf[64];
		for (int idx = 0; idx < leaf.Length; idx++) {
			leaf[idx].Init();
			leaf[idx].frame = Rand.GetRandomFloat(0.0f, 2.0f);
		}
	}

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
			for (int idx = 0; idx < leaf.Length; idx++) {
				leaf[idx].Update(frameTime);
			}
		}
	}

	public void DrawFore() {
		for (int idx = 0; idx < 64; idx++) {
			leaf[idx].Draw(alpha);
		}
	}
	internal void Move(Vector2 w) {
		if (alpha > 0) {
			for (int idx = 0; idx < leaf.Length; idx++) {
				leaf[idx].loc += w;
			}
		}
	}

	private struct Leaf {
		public Vector2 loc;
		private Vector2 traj;
		private int depth;
		public float frame;
		private int idx;

		internal void Init() {
			depth = Rand.GetRandomInt(1, 3);
			// Picks the leaf's sprite index at random from the given range; Draw mirrors the
			// rotation for index 99.
			idx = Rand.GetRandomInt(98, 101);
			float scroll = MapEdit.ScrollManager.cannedDepth[depth];
			if (scroll == 0) {
				scroll = 1;
			}
			loc.X = MapEdit.ScrollManager.scroll.X + Rand.GetRandomFloat(-640, 640) / scroll;
			loc.Y = MapEdit.ScrollManager.scroll.Y + Rand.GetRandomFloat(-360, 360) / scroll;
			// The downward bias adds 100 to the vertical speed and spawns the leaf 100 units
			// higher, so leaves enter from above.
			traj = Rand.GetRandomVec2(-1, 1, -1, 1) * 90;
			traj.Y += 100;
			loc.Y -= 100;
			frame = 2;
		}

		internal void Update(float frameTime) {
			// Holds frame in tenths; when the tenth changes during this update, the trajectory
			// gets a nudge.
			int oldframeHundredths = (int)(frame * 10f);
			frame -= frameTime;
			loc += traj * frameTime;

			if (oldframeHundredths != (int)(frame * 10f)) {
				traj += Rand.GetRandomVec2(-1, 1, -1, 1) * 50;
			}

			if (frame < 0) {
				Init();
			}

			float scroll = MapEdit.ScrollManager.cannedDepth[depth];
			if (scroll == 0) {
				scroll = 1;
			}

			if (loc.X < MapEdit.ScrollManager.scroll.X - MapEdit.ScrollManager.screenSize.X / 2 / scroll) {
				loc.X += MapEdit.ScrollManager.screenSize.X / scroll;
			}
			if (loc.X > MapEdit.ScrollManager.scroll.X + MapEdit.ScrollManager.screenSize.X / 2 / scroll) {
				loc.X -= MapEdit.ScrollManager.screenSize.X / scroll;
			}
		}

		internal void Draw(float alpha) {
			// Brightness ramps up from both ends of the life and is capped at 0.7; r darkens
			// deeper layers, so depth 1 gives 1 and depth 2 gives 0.5.
			float brite = (frame > 1 ? 2 - frame : frame) * 2;
			if (brite > 0.7f) {
				brite = 0.7f;
			}
			float r = (float)(3 - (double)depth) / 2;
			Vector2 p = MapEdit.ScrollManager.GetScreenLoc(loc, depth);
			float dSq = (MapEdit.ScrollManager.screenSize / 2 - p).LengthSquared();
			float len = dSq;
			// Leaves whose squared distance from the screen centre is under 50,000 (about 224
			// pixels) are not drawn, and beyond that brightness grows with distance. Example: dSq
			// 100,000 gives len 50,000 and half brightness.
			len -= 50 * 1000;
			if (len >= 0) {
				brite *= (len / 100000);
				Game1.drawMgr.GetSpritesTexture().Draw(p, idx,
					new Vector2(1, 1.2f * (frame > 1 ? 2 - frame : frame)) * 0.75f * MapEdit.ScrollManager.cannedDepth[depth],
					idx == 99 ? -frame : frame, r, r, r, alpha * brite);
			}
		}
	}
}
