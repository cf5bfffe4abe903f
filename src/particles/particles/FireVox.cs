/*
 * A moving flame source with half a second of frame that points along its on-screen travel
 * direction. While it has an owner, it tests for hits each step; the first hit clears the owner,
 * and later steps skip the test. Each time frame*30 crosses an integer, it drops a FIRE_SMASH
 * particle with upward drift that carries the current owner. Draw grows the flame from nothing and
 * fades it in and out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class FireVox : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Trig.GetAngle(MapEdit.ScrollManager.GetScreenLoc(traj, 1), MapEdit.ScrollManager.GetScreenLoc(Vector3.Zero, 1));
            p.flags = Rand.GetRandomInt(69, 73);
            p.owner = owner;
            p.draw = 1;
            p.frame = 0.5f;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {

            float dist = Game1.frameTime;

            if (p.owner > -1)
                if (HitManager.CheckHit(p))
                    p.owner = -1;


            float timei = p.frame;

            p.loc += (p.traj * dist);
            p.frame -= dist;

            if (((int)(p.frame * 30)) != ((int)(timei * 30)))
            {
                // The random offset's bound grows from 0 at spawn to 150 at the end of life.
                Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, p.loc + Rand.GetRandomVec3(0, 0, ((0.5f - p.frame) * 300)),
                    new Vector3(0, 0, 100), Rand.GetRandomFloat(0.1f, 0.2f), 0, 0, p.owner);
            }


            if (p.frame <= 0)
                p.exists = false;
        }

        public override void Draw(Particle p, float brite)
        {
            // s fades in over the first 0.1 and out over the last 0.1 before the 0.6 factor; frame
            // 0.45 gives 0.3.
            float s = 1;

            if (p.frame > 0.4f)
                s = (0.5f - p.frame) * 10;

            if (p.frame < 0.1f)
                s = p.frame * 10;

            s *= 0.6f;

            // The scale factor (0.5 - frame)*3 grows from 0 to 1.5. The sixth argument is random
            // on every draw.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, 1) * p.size * (0.5f - p.frame) * 3 * MapEdit.ScrollManager.cannedDepth[0], p.rotation + 3.14f, 1, Rand.GetRandomFloat(0,1), 0, s);

        }
    }
}
