/*
 * Arrow projectile that arcs under gravity and leaves a smoke trail. In agua mode it splashes for
 * penetrating weapons, and it bounces when it reaches the ground. After its first hit it becomes
 * an ownerless spinning object that expires within 0.2 s.
 */
using System;
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
    public class CrossBow : BaseParticle
    {
        public override void Init(Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;

			p.rotation = Rand.GetRandomFloat(0.0f, MathHelper.Pi*2.0f);

            p.flags = flags;
            p.owner = owner;
            // This is the lifetime in seconds. A ground bounce caps it at 0.5 and losing the owner
            // caps it at 0.2.
            p.frame = 5.0f;//time.

            p.rDir = Rand.GetRandomFloat(-1.00f, 1.00f) * 10;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            float oldFrame = p.frame;

            base.Update(p);

            p.rotation += p.rDir * Game1.frameTime;
            p.traj.Z -= Game1.frameTime * 500;

            float ground = Game1.Map().GetGround(p.loc);

            // A smoke puff spawns whenever frame*60 crosses to a new integer, roughly 60 per
            // second of lifetime.
            if (!((int)(oldFrame * 60) == (int)(p.frame * 60)))
            {
                Game1.pMan.AddParticle(ParticleCatalog.SMOKE, p.loc, new Microsoft.Xna.Framework.Vector3(), 1f, p.rotation, 0, p.owner);
            }

            // A falling arrow below the ground bounces up with half its vertical speed and keeps
            // 40% of its X speed.
            if (p.loc.Z < ground && p.traj.Z < 0)
            {
                if (p.frame > 0.5f) p.frame = 0.5f;
                p.traj.Z *= -0.5f;
                p.traj.X *= 0.4f;
            }

            // A flags value of -1 means no weapon; otherwise it indexes the weapons catalog.
            if (p.flags>-1 && Game1.weapons.catalog[p.flags].attackType == WeaponEdit.weapons.Weapon.ATTACK_PENETRATING && Game1.map.specialModeMgr.IsAgua())
                Game1.pMan.AddParticle(ParticleCatalog.SPLASH, p.loc, Rand.GetRandomVec3(-10, 10, 0,0,0, 200), 2f, 0, 0, p.owner);

            if (p.owner > -1)
            {
                // While owned, the arrow points along its X/Z velocity, with -traj.Z used as the
                // 2D Y. This overrides the spin added above.
                p.rotation = Trig.GetAngle(new Microsoft.Xna.Framework.Vector2(), new Microsoft.Xna.Framework.Vector2(p.traj.X, -p.traj.Z));

                if (HitManager.CheckHit(p))
                {
                    //Arrow turns into non-person thrown object.
                    p.owner = -1;
                    // Setting owner to -1 stops further hits. The arrow is knocked back at 10% of
                    // its X speed and popped upward.
                    p.traj.X = -p.traj.X * 0.1f;
                    p.traj.Z = 500;
                }

            }
            else  
            {
                //Spin.
                p.rotation += p.rDir * Game1.frameTime;

                if (p.frame > 0.2f) p.frame = 0.2f;

            }

        }


        public override void Draw(Particle p, float brite)
        {

            // During the last 0.5 s the arrow is skipped on frames where int(frame*60) is even, so
            // it flickers.
            if (p.frame < 0.5f && ((int)(p.frame * 60)) % 2 == 0) return;//Flash out

            Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0), (int)ParticleSprites.arrow, new Microsoft.Xna.Framework.Vector2(1.0f, 0.2f) * ScrollManager.cannedDepth[0] * 0.8f, p.rotation, brite, brite, brite, 1.0f);
        }

    }
}
