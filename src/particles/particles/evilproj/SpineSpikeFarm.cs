/*
 * Raises a spreading field of spikes with smoke on open ground around its location, and expires
 * once p.frame drops below 1.5. Spawns are paced by 1/60 boundaries of p.frame and sounds by 1/20
 * boundaries. lastFrame is read before base.Update, so the tick tests see any change that call
 * makes to frame.
 */
using Microsoft.Xna.Framework;
using CharlieWin.draw;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using Microsoft.Xna.Framework.Input;

namespace CharlieWin.particles.particles.evilproj
{
    public class SpineSpikeFarm:BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.frame = 3;
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float lastFrame = p.frame;
            base.Update(p);

            if ((int)(p.frame * 60) != (int)(lastFrame * 60))
            {
                // The Y spread widens as frame falls: ±100 at frame 3 and ±250 at frame 1.5. The X
                // spread stays at ±50.
                float nudge = (3 - p.frame) * 100;
                Vector3 tLoc = p.loc + Rand.GetRandomVec3(-50, 50, -100-nudge, 100+nudge, 0, 0);
                tLoc.Z = Game1.Map().GetGround(tLoc);
                // Skips points that are inside collision or whose ground height is below zero.
                if (!Game1.Map().TestCol(tLoc) && tLoc.Z>=0)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, tLoc, Rand.GetRandomVec3(-20, 20, 0, 50, 0, 300), Rand.GetRandomFloat(2, 3), 0, 0, p.owner);
                    Game1.pMan.AddParticle(ParticleCatalog.SPINE_SPIKE, tLoc, new Vector3(), 0, 0, 0, p.owner);
                    // Sound plays only on 1/20 boundaries, choosing one of two sounds at random.
                    if (((int)(p.frame * 20) != (int)(lastFrame * 20)))
                    {
                        if (Rand.CoinToss(0.5f))
                        {
                            CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "crunch");
                        }
                        else
                        {
                            CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "crush");
                        }
                    }
                }
            }

            if (p.frame < 1.5f)
            {
                p.exists = false;
            }
        }
    }
}
