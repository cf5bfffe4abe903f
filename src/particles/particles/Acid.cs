/*
 * Acid droplet particle: it drifts left with the highway speed, moves under the base update, and
 * on reaching 30 units above the ground sets frame to -1 and, unless ground blood is off, leaves
 * an ACID_FLOOR particle 10 units below that ground spot with the droplet's size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles {
    public class Acid : BaseParticle {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.flags = Rand.GetRandomInt(121, 124);
            p.owner = owner;
            p.frame = 0.4f;
            p.draw = (int)Particle.DRAW.NONE;
            p.rotation = Rand.GetRandomFloat(0, 1);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p) {
            // When more than 100 particles were live at the last update, frame loses an extra
            // frameTime here.
            if (Game1.pMan.totalParticles > 100) {
                p.frame -= Game1.frameTime;
            }

            p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed()*Game1.frameTime;

            base.Update(p);
            float flrHeight = Game1.Map().GetGround(p.loc);
            if (p.loc.Z < flrHeight + 30) {
                p.frame = -1;

                if (!Game1.map.specialModeMgr.GetNoGroundBlood()) {
                    Game1.pMan.AddParticle(ParticleCatalog.ACID_FLOOR, new Vector3(p.loc.X, p.loc.Y- 10, flrHeight - 10), new Vector3(0, 0, 0), p.size, 0, 0, 0);
                }
            }
        }

        public override void Draw(Particle p, float brite) {
            // The scale factor grows as frame falls and is capped at 0.5; at the spawn value 0.4
            // it is already 0.6 and so capped.
            float frame = 1-p.frame;
            if (frame > 0.5f) frame = 0.5f;

            float sizeFrame = 1;

            // Between Z 30 and 50 the last draw value shrinks linearly, e.g. Z 40 halves it; below
            // 30 nothing is drawn.
            if (p.loc.Z < 50) {
                sizeFrame *= (p.loc.Z-30) / 20f;
            }

      
            if (p.loc.Z >= 30) {
                Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, 1) * p.size * frame * MapEdit.ScrollManager.cannedDepth[0], 0, p.rotation, 1, 0, p.frame * 2 * sizeFrame);
            }
        }
    }
}
