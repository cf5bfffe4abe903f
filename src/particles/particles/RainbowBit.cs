/*
 * A spinning rainbow fragment with a random life of .4 to .5 that grows as it fades.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class RainbowBit : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc; p.traj = traj; p.size = size; p.rotation = Rand.GetRandomFloat(0, 6.28f); p.flags = 153; p.owner = owner; p.frame = Rand.GetRandomFloat(.4f, .5f); p.draw = 1;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float frameSpeed = Game1.frameTime;

            frameSpeed = Particle.AdjustFrameTime(frameSpeed, p);

            // Below frame .25 the life drains at double speed, and more than 100 particles adds
            // another step.
            if (p.frame < .25f)
                p.frame -= frameSpeed;

            if (Game1.pMan.totalParticles > 100)
                p.frame -= frameSpeed;

            p.rotation += frameSpeed;

            p.loc += p.traj * frameSpeed;

            p.frame -= frameSpeed;

            if (p.frame <= 0)
                p.exists = false;
        }
        public override void Draw(Particle p, float brite)
        {
            // Scale grows with (1 - frame) on an uneven 3 by 4 ratio, and alpha is frame * .8.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(3, 4) * p.size * (1 - p.frame) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, p.frame * .8f);
        }
    }
}
