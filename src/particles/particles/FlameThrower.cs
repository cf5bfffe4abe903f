/*
 * A flame-jet puff with two phases, divided at frame 0.25. Above 0.25 the puff flies unrotated and
 * can hit. Hitting a wall, dropping near the ground or hitting a character forces frame to 0.24,
 * which ends that phase. Below 0.25 the puff drifts up and spins. Its trajectory is halved at 0.25
 * and again at 0.15. Draw stretches the puff during flight and adds two glows. Init also calls Set
 * on the second fxBrite entry of the camera manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class FlameThrower : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat(0, 6.28f);
            // The sprite cell is kept in ammo because flags keeps the caller's value.
            p.ammo = Rand.GetRandomInt(52, 56);
            p.flags = flags;
            p.owner = owner;
            p.frame = 0.5f;
            p.draw = 1;

            Game1.camMgr.fxBrite[1].Set();

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {
            if (p.frame < 0.25f)
            {
                // During the trailing phase the puff spins at rDir and gains 200 per second of
                // upward speed.
                p.rotation += p.rDir * Game1.frameTime;
                p.traj.Z += Game1.frameTime *200;
            }
            else
            {
                p.rotation = 0;
            }

            // A wall stops the X motion. During flight it also ends the flight phase.
            if (Game1.Map().TestCol(p.loc))
            {
                p.traj.X = 0;
                if (p.frame > 0.25f)
                    p.frame = 0.24f;
            }

            // ground includes a 30 offset above the map's ground height. Below that the puff
            // stops. Within 50 above it, the puff is lifted to ground + 80 and given 0 to 500 of
            // upward speed. Over ground 0, for example, height 20 stops and height 60 is lifted to
            // 80.
            float ground = Game1.Map().GetGround(p.loc) + 30;
            if (p.loc.Z < ground)
            {
                p.traj.X = 0;
                if (p.frame > 0.25f)
                    p.frame = 0.24f;
            }
            else if (p.loc.Z < ground + 50)
            {
                p.loc.Z = ground + 50;
                p.traj.Z = Rand.GetRandomFloat(0, 500);
            }

            // Hit tests run only during flight. Once frame is below 0.25, no test runs here again.
            if (p.frame > 0.25f)
                if (HitManager.CheckHit(p))
                {
                    p.frame = 0.24f;
                }
            

            float time = p.frame;
            base.Update(p);

            // The crossing is found by comparing frame before and after the base step. When a
            // collision above already forced frame to 0.24, time is below 0.25, so this halving
            // and the spin pick are skipped.
            if ((p.frame < 0.25f) && (time >= 0.25f))
            {
                p.traj *= 0.5f;
                p.rDir = Rand.GetRandomFloat(-1,1) * 5;
            }

            // After both halvings the puff moves at a quarter of its original speed.
            if ((p.frame < 0.15f) && (time >= 0.15f))
            {
                p.traj *= 0.5f;
            }
        }


        public override void Draw(Particle p, float brite)
        {
            float s = 0;

            // s falls from 0.5 at spawn to 0 at frame 0.25, so the stretch starts at 2.5 by 0.5
            // and eases to 1 by 1. The (0.7 - frame)*3 factor starts at 0.6, and the last value is
            // frame*5.
            if (p.frame > 0.25f)
                s = (p.frame - 0.25f) * 2;

            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.ammo, new Vector2(1 + s * 3, 1 - s) * p.size *
                (0.7f -p.frame) * 3 * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, p.frame * 5);

            // The first glow is placed at ground height under the puff and the second at the puff
            // itself. Both scale with size.
            Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1), 0.1f, 0.07f, 0, 0.4f * p.size, -1);
            Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1), 0.1f, 0.07f, 0, 0.2f * p.size, -1);

        }

    }
}
