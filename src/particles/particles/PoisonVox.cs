/*
 * A poison bolt that flies along its trajectory for half a unit of frame. It can damage one
 * target, and it leaves a trail of POISON particles while growing and fading in and out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class PoisonVox : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            // Rotation is the screen-space angle between the trajectory and the origin, so the
            // sprite points along its flight.
            p.loc = loc; p.traj = traj; p.size = size; p.rotation = Trig.GetAngle(MapEdit.ScrollManager.GetScreenLoc(traj, 1), MapEdit.ScrollManager.GetScreenLoc(new Vector3(), 1)); p.flags = Rand.GetRandomInt(69, 73); p.owner = owner; p.frame = .5f;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float frameSpeed = Game1.frameTime;

            // After the first hit the owner is set to -1, so no more hit tests run and later trail
            // particles carry owner -1.
            if(p.owner > -1 && HitManager.CheckHit(p))
                p.owner = -1;

            float oldFrame = p.frame;

            p.loc += p.traj * frameSpeed;

            p.frame -= frameSpeed;

            // Adds a POISON particle each time frame crosses a multiple of 1/30. The random offset
            // bound grows as frame falls: it is 0 at frame .5 and 90 at frame .2.
            if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                Game1.pMan.AddParticle(ParticleCatalog.POISON, p.loc + Rand.GetRandomVec3(0, 0, ((.5f - p.frame) * 300)), new Vector3(0, 0, 100), 1, 0, 0, p.owner);

            if (p.frame <= 0)
                p.exists = false;
        }
        public override void Draw(Particle p, float brite)
        {
            float light = 1;
            // Light ramps from 0 to 1 between frame .5 and .4. Below .1 it ramps back down to 0,
            // and then the whole value is scaled by .6.
            if (p.frame > .4f) light = ((.5f - p.frame) * 10);
            if (p.frame < .1f) light = p.frame * 10f;
            light *= .6f;
            // Scale is size * (.5 - frame) * 3, so it grows from 0 to 1.5 times size.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, 1) * p.size * (.5f - p.frame) * 3 * MapEdit.ScrollManager.cannedDepth[0], p.rotation + 3.14f, .5f, 1, .5f, light);
        }
    }
}
