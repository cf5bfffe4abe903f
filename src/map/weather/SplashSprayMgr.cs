/*
 * Every quarter second of Game1.frameTime, adds one ship-spray particle at a random spot in a wide
 * band around the scroll X. The band sits 300 units higher in shark-shooter mode, and the particle
 * drifts left.
 */
namespace CharlieWin.map.weather;

using Microsoft.Xna.Framework;

public class SplashSprayMgr {
	public bool active;
	public float frame;

	public void Update() {
		frame += Game1.frameTime;
		if (frame > 0.25f) {
			frame = 0;
			float y = 1100;
			if (Game1.map.specialModeMgr.IsSharkShooter()) {
				y -= 300;
			}
			Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.SHIPSPRAY, new Vector3(MapEdit.ScrollManager.scroll.X, y, 0) +
					Rand.GetRandomVec3(-2000, 2000, -50, 50, 0, 0), Rand.GetRandomVec3(-100, 100, 0, 100, -100, 200) + new Vector3(-200, 0, 0), 5, 0, 0, 0);
		}
	}
}
