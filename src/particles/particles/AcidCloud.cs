/*
 * Large acid cloud whose frame starts at 2: it moves by its trajectory using the adjusted frame
 * time, drifts with the highway, and is removed once frame reaches zero. Drawing ramps its last
 * draw value in and out and widens it with age.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SheetEdit;
using SheetEdit.TextureSheet;


namespace CharlieWin.particles.particles {
    public class AcidCloud : BaseParticle {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat(-0.15f, 0.15f);
            p.owner = owner;
            p.frame = 2f;
            p.draw = (int)Particle.DRAW.SPRITE;
            p.flags = Rand.GetRandomInt(27, 31);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p) {
            float frameTime = Game1.frameTime;
            frameTime = Particle.AdjustFrameTime(frameTime, p);
            // The overload drain and highway drift use the raw frameTime, not the adjusted one.
            if (Game1.pMan.totalParticles > 100) {
                p.frame -= Game1.frameTime;
            }

            p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;

            p.loc += p.traj * frameTime;

            p.frame -= frameTime;
            if (p.frame <= 0) p.exists = false;
        }

        public override void Draw(Particle p, float brite) {
            float frame = 1;
            // Ramps up over the first 0.2: frame 1.9 gives 0.5 and 1.8 gives 1; below 0.5 it drops
            // toward 0, e.g. 0.25 gives 0.5.
            if (p.frame > 1.8f) frame = (2-p.frame) * 5;
            if (p.frame < 0.5f) frame = p.frame * 2;

            // Twice as wide as tall; scale grows from 1 at spawn to 1.2 at frame 0.
            DrawFromTexture(p.loc, p.flags, new Vector2(2,1) * p.size * (1+(2-p.frame) * 0.1f), p.rotation, 0.5f, 1, 0.6f, frame);
        }
    }
}
