/*
 * A sewage blob that falls under gravity, turns to face its velocity and leaves acid trails. It
 * hits as it flies. On reaching the ground it leaves an acid floor and smoke, and it plays a sound
 * and small shake only when on screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class Sewage : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc; p.traj = traj;
            // Random spread in the start position and velocity keeps a stream of blobs from lining
            // up.
            p.loc.X += Rand.GetRandomFloat(-30, 0);
            p.traj += Rand.GetRandomVec3(-150, 150, -50, 50, -50, 50);
            p.size = Rand.GetRandomFloat(.5f, 1); p.rotation = Trig.GetAngle(new Vector2(), new Vector2(p.traj.X, p.traj.Y - p.traj.Z)); p.owner = owner; p.frame = 3; p.draw = 0;
            p.flags = Rand.GetRandomInt(9, 14);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float oldFrame = p.frame;

            // Gravity is 3000 units per second squared on Z.
            p.traj.Z -= 3000 * Game1.frameTime;

            p.rotation += Game1.frameTime;

            base.Update(p);

            // Below ground height the blob lands and is removed on this update.
            if (p.loc.Z < Game1.Map().GetGround(p.loc))
            {
                Game1.pMan.AddParticle(ParticleCatalog.ACID_FLOOR, p.loc, new Vector3(), 5, 0, 0, 0);

                Game1.pMan.AddParticle(ParticleCatalog.SMOKE, p.loc, Rand.GetRandomVec3(-50, 0, -10, 10, 50, 100), Rand.GetRandomFloat(.1f, 2), 0, 0, 0);

                p.exists = false;

                Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(p.loc, 0);

                // The sound and shake play only if the landing point is more than 100 pixels
                // inside the left and right edges and 10 inside the top and bottom.
                if (screenLoc.X > 100 && screenLoc.Y > 10 && screenLoc.X < MapEdit.ScrollManager.screenSize.X - 100 && screenLoc.Y < MapEdit.ScrollManager.screenSize.Y - 10)
                {
                    sfx.Sound.PlaySpre(3);
                    QuakeManager.SetQuake(.05f);
                }
            }
            else
            {
                // The facing follows the current velocity, with height read as upward.
                p.rotation = Trig.GetAngle(new Vector2(), new Vector2(p.traj.X, p.traj.Y - p.traj.Z));

                // The blob is not removed on a hit, so it can keep hitting until it lands.
                HitManager.CheckHit(p);

                // An acid swing is added on about half of the crossings of each 1/5 of frame.
                if ((int)(oldFrame * 5) != (int)(p.frame * 5) && !Rand.CoinToss(.5f))
                    Game1.pMan.AddParticle(ParticleCatalog.ACID_SWING, p.loc + Rand.GetRandomVec3(-10, 10, -10, 10, 10, 30), p.traj * .5f, Rand.GetRandomFloat(1, 2), Trig.GetAngle(new Vector2(p.traj.X, p.traj.Y - p.traj.Z), new Vector2()), 0, -1);
            }
        }
        public override void Draw(Particle p, float brite)
        {
            // Light grows from 0 at frame 3 and caps at .9 once frame reaches 2.55.
            float light = (3 - p.frame) * 2;
            if (light > .9f) light = .9f;

            float len = 3 - p.frame;

            // The Y stretch is .3 + (3 - frame) * .4, so the streak lengthens as it falls.
            DrawFromTexture(p.loc, p.flags, new Vector2(1.2f, .3f + len * .4f), p.rotation, p.size, 1, 0, light, SpriteEffects.None);
        }
    }
}
