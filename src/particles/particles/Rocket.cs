/*
 * A rocket that flies with a smoke and flash trail and explodes on a hit or below height 0. On
 * exploding it adds a glow, ten fire particles, a sound and a screen shake, then removes itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class Rocket : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc; p.traj = traj; p.size = size; p.rotation = 0; p.owner = owner; p.frame = 1; p.draw = 0; p.flags = flags;
            // The angle uses Y minus Z, so height shows up as upward screen movement.
            p.rotation = Trig.GetAngle(new Vector2(), new Vector2(p.traj.X, p.traj.Y - p.traj.Z));
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float oldFrame = p.frame;

            base.Update(p);

            // Hitting something or dropping below height 0 both set off the explosion.
            if (HitManager.CheckHit(p) || p.loc.Z < 0)
            {
                sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "explode");
                QuakeManager.SetQuake(.2f);
                Game1.pMan.AddParticle(ParticleCatalog.RED_GLOW, p.loc,new Vector3(), 2, 0, 0, 0);

                for (int i = 0; i < 10; ++i)
                {
                    // The fire velocity has the highway speed taken from X.
                    Game1.pMan.AddParticle(ParticleCatalog.FIRE, p.loc + Rand.GetRandomVec3(-180, 180, -10, 10, 10, 150), Rand.GetRandomVec3(1500) - new Vector3(Game1.map.specialModeMgr.HighwaySpeed(),0,0), Rand.GetRandomFloat(.3f, 2), 0, Rand.GetRandomInt(3, 5), -1);
                }

                p.exists = false;
            }

            // The trail runs every 1/50 of frame, even on the update that explodes. It spawns just
            // behind the rocket at traj * .01.
            if ((int)(oldFrame * 50) != (int)(p.frame * 50))
            {
                Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, p.loc - p.traj * .01f + Rand.GetRandomVec3(-10, 10, -10, 10, -10, 10), Rand.GetRandomVec3(-50, 50, -50, 50, 0, 500), Rand.GetRandomFloat(1, 3), 0, 0, -1);

                Game1.pMan.AddParticle(ParticleCatalog.MUZZLEFLASH, p.loc - p.traj * .01f + Rand.GetRandomVec3(-10, 10, -10, 10, 10, 30), Rand.GetRandomVec3(-50, 50, -50, 50, 0, 200) + -p.traj * .1f, Rand.GetRandomFloat(.4f, .8f), 0, 0, -1);
            }
        }
        public override void Draw(Particle p, float brite)
        {
            // A rocket moving right is flipped horizontally and turned by pi, so the sprite
            // matches its heading.
            DrawFromTexture(p.loc, 15, new Vector2(1, 1), p.traj.X > 0 ? (float)Math.PI + p.rotation : p.rotation, 1, 1, 1, 1, p.traj.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);

            // A random 1 to 2 factor makes the glow flicker each draw.
            float rand = Rand.GetRandomFloat(1, 2);
            Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1), .1f * rand, .07f * rand, 0 * rand, .4f * p.size, -1);
            Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1), .1f * rand, .07f * rand, 0 * rand, .6f * p.size, -1);
        }
    }
}
