/*
 * A spinning flame sprite with a random cell, random starting angle and a frame of 0.3. Motion and
 * ageing come from the base step. When more than 100 particles are live, each Update takes an
 * extra frameTime off frame to shorten the flame's life. Draw uses frame*3 as the last value, 0.9
 * at spawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class Fire : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat(0, 6.28f);
            p.flags = Rand.GetRandomInt(52, 56);
            p.owner = owner;
            p.frame = 0.3f;
            p.draw = 1;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {

            // The extra decrement runs before the base step and is not scaled for the owner.
            if (Game1.pMan.totalParticles > 100)
                p.frame -= Game1.frameTime;

            p.rotation += Game1.frameTime;
            base.Update(p);
        }


        public override void Draw(Particle p, float brite)
        {
            // The scale multiplies size by the depth factor of layer 0.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1,1) * p.size * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, p.frame * 3);

        }

    }
}
