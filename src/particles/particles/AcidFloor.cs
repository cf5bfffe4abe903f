/*
 * Acid puddle that Acid spawns with zero trajectory when a droplet lands. It drifts with the
 * highway, lives off frame from 0.4, and drawing grows it from nothing to a capped size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles {
    public class AcidFloor : BaseParticle {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.flags = Rand.GetRandomInt(124, 127);
            p.owner = owner;
            p.frame = 0.4f;
            p.draw = (int)Particle.DRAW.NONE;
            p.rotation = Rand.GetRandomFloat(0, 1);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p) {
            // More than 100 particles live at the last update costs an extra frameTime of life per
            // update.
            if (Game1.pMan.totalParticles > 100) {
                p.frame -= Game1.frameTime;
            }

            p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;

            base.Update(p);
        }

        public override void Draw(Particle p, float brite) {
            // Grows from 0 at spawn: frame 0.3 gives 0.3, and from about 0.233 down it stays at
            // the 0.5 cap.
            float frame = (0.4f - p.frame)*3;
            if (frame > 0.5f) frame = 0.5f;
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, 1) * p.size * frame * MapEdit.ScrollManager.cannedDepth[0] , 0, p.rotation, 1, 0, p.frame * 2);
        }

    }
}
