/*
 * Lightning and thunder timer: frame counts down, and thunder plays with a small quake as frame
 * drops below 1. Alpha rises to 1, falls to 0 at frame 1, rises to 1 again by 0.9, then fades with
 * frame.
 */
namespace CharlieWin.map.weather;

using CharlieWin.sfx;
using Microsoft.Xna.Framework;

public class ThunderMgr {
	public bool active;
	public float frame;

	public float alpha;

	/// <summary>
	/// Starts a countdown of 5 to 10 seconds.
	/// </summary>
	public void Activate() {
		active = true;
		frame = Rand.GetRandomFloat(5, 10);
	}

	public void Update() {
		// Alpha is reset on every call, so it is zero whenever the manager is inactive or frame is
		// 1.1 or more.
		alpha = 0;
		if (!active) {
			return;
		}
		float old = frame;
		frame -= Game1.frameTime;
		if (frame < 1.1f) {
			if (old >= 1 && frame < 1) {
				Sound.PlaySnd(Sound.Category.FX, "thunder");
				QuakeManager.SetQuake(0.1f);
			}
			if (frame > 1.05f) {
				alpha = (1.1f - frame) * 20;
			} else if (frame > 1) {
				alpha = (frame - 1) * 20;
			} else if (frame > 0.9f) {
				alpha = (1 - frame) * 10;
			} else {
				alpha = frame * 0.9f;
			}
		}
		if (frame < 0) {
			frame = Rand.GetRandomFloat(5, 10);
			Sound.PlaySnd(Sound.Category.FX, "thunder2");
			// A 10% chance of a quick repeat strike, then a separate 10% chance of a 20-30 second
			// pause that overrides it.
			if (Rand.CoinToss(0.1f)) {
				frame = Rand.GetRandomFloat(1.2f, 1.5f);
			}
			if (Rand.CoinToss(0.1f)) {
				frame = Rand.GetRandomFloat(20, 30);
			}
		}
	}
}
