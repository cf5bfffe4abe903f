/*
 * Owns one rain, glow, leaf, spray and thunder manager each and fans calls out to them. Rain,
 * glows and leaves update every frame so they can fade out after being switched off, while spray
 * and thunder update only while active. Draw calls skip any manager whose alpha has reached zero.
 * Reset switches everything off at once with alpha zeroed, whereas KillAll only clears the rain,
 * glow and leaf active flags so those fade out gradually.
 */
namespace CharlieWin.map.weather;

using Microsoft.Xna.Framework;

public class WeatherMgr {
	public RainMgr rainMgr;
	public GlowsMgr glowsMgr;
	public LeavesMgr leavesMgr;
	public SplashSprayMgr splashMgr;
	public ThunderMgr thunderMgr;

	public WeatherMgr() {
		rainMgr = new RainMgr();
		glowsMgr = new GlowsMgr();
		leavesMgr = new LeavesMgr();
		splashMgr = new SplashSprayMgr();
		thunderMgr = new ThunderMgr();
	}

	public void Update(float frameTime) {
		rainMgr.Update(frameTime);
		glowsMgr.Update(frameTime);
		leavesMgr.Update(frameTime);
		if (splashMgr.active) {
			splashMgr.Update();
		}
		if (thunderMgr.active) {
			thunderMgr.Update();
		}
	}

	public void DrawAlpha() {
		if (leavesMgr.alpha > 0) {
			leavesMgr.DrawFore();
		}
	}

	public void DrawAdditive() {
		if (rainMgr.alpha > 0) {
			rainMgr.DrawFore();
		}
		if (glowsMgr.alpha > 0) {
			glowsMgr.DrawFore();
		}
	}

	public void DrawFloor() {
		if (rainMgr.alpha > 0) {
			rainMgr.DrawFloor();
		}
	}

	internal void Reset() {
		rainMgr.active = false;
		rainMgr.alpha = 0;
		leavesMgr.active = false;
		leavesMgr.alpha = 0;
		glowsMgr.active = false;
		glowsMgr.alpha = 0;
		splashMgr.active = false;
		thunderMgr.active = false;
		thunderMgr.alpha = 0;
	}

	internal void MoveWeather(Vector2 w) {
		glowsMgr.Move(w);
		leavesMgr.Move(w);
		rainMgr.Move(w);
	}

	internal void KillAll() {
		glowsMgr.active = false;
		leavesMgr.active = false;
		rainMgr.active = false;
	}
}
