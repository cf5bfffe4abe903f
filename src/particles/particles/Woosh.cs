/*
 * A straight-moving streak that lives 0.1 units of frame time, drawn with a random sprite turned
 * to match its velocity.
 */
namespace CharlieWin.particles.particles
{
    using Microsoft.Xna.Framework;

    /// <summary>Summary description for Woosh.</summary>
    public class Woosh : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            // Starts ahead of loc by a tenth of traj; for example, traj (500, 0, 0) starts it 50
            // along X.
            p.loc = loc + traj * .1f;
            p.traj = traj;
            p.size = size;
            // Angle between the screen positions of the velocity and the origin, measured the same
            // way as in Web.
            p.rotation = Trig.GetAngle(MapEdit.ScrollManager.GetScreenLoc(traj, 1f), MapEdit.ScrollManager.GetScreenLoc(new Vector3(), 1f));
            // A random sprite index, which Draw uses in place of a weapon id.
            p.flags = Rand.GetRandomInt(47, 52);
      
     p.owner = owner;
            p.frame = 0.1f;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            float d = Particle.AdjustFrameTime(Game1.frameTime, p);

            p.loc += (p.traj * d);
            p.frame -= d;
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),
                p.flags,
                new Vector2(1f, 1f) * p.size * MapEdit.ScrollManager.cannedDepth[0],
                p.rotation,
                1f, 1f, 1f,
                p.frame * 15f); //hax to make it recalculate every frame!
        }
    }
}
