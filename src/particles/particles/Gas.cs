/*
 * Produces a gas wisp that is stretched along its flight direction and removed early when the
 * particle count is high or when it sinks within 30 units of the ground. Draw shrinks nothing
 * until frame rises past 0.5 and fades the wisp as it nears that ground margin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.particles.particles {
	public class Gas : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size,
			float rotation, int flags, int owner) {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.flags = Rand.GetRandomInt(121, 124);
			p.owner = owner;
			p.frame = 0.4f;
			p.draw = 0;
			// Angle comes from X and Y minus Z, the same combination used by the zap trails for
			// their direction.
			p.rotation = Trig.GetAngle(Vector2.Zero, new Vector2(
				p.traj.X, p.traj.Y - p.traj.Z));
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p) {
			if (Game1.pMan.totalParticles > 100)
				p.frame -= Game1.frameTime;
			p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;
			base.Update(p);
			float ground = Game1.Map().GetGround(p.loc);
			if (p.loc.Z < ground + 30)
				p.frame = -1.0f;
		}
		public override void Draw(Particle p, float brite) {
			// Scale factor is one minus frame, capped at 0.5: frame 0.4 gives 0.6, so the cap
			// applies.
			float disappear = 1.0f - p.frame;
			if (disappear > 0.5f)
				disappear = 0.5f;
			float ground2 = 1f;
			// Between Z 50 and 30 alpha falls linearly, e.g. Z 40 gives (40 - 30) / 20 = 0.5;
			// below 30 nothing is drawn.
			if (p.loc.Z < 50)
				ground2 *= (p.loc.Z - 30) / 20f;
			if (p.loc.Z >= 30)
				Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
					new Vector2(1f, 1f) * p.size * disappear * MapEdit.ScrollManager.cannedDepth[0],
					p.rotation, 1.0f, 1.0f, 1.0f, p.frame * 2 * ground2);
		}
	}
}
