/*
 * Runs a poison whirlwind that draws nearby loose weapon pieces, acid clouds and body parts into a
 * swirl around itself and tests hits at each pulled item's position. While frame is above 2.5 the
 * cyclone is placed ahead of its owner on the facing side; otherwise it stays where it was. It
 * snaps to the ground each update and spawns acid clouds around itself. It draws nothing itself,
 * so all of its look comes from the particles it spawns and moves.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class PoisonCyclone : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc; p.traj = traj; p.size = size; p.owner = owner; p.frame = 4; p.draw = 1;
            sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "windblast");
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float oldFrame = p.frame;

            // Saved so the cyclone can be held in place once frame drops to 2.5 or below.
            Vector3 oldLoc = p.loc;

            // Pins the height to the ground under the cyclone before the base update runs.
            p.loc.Z = Game1.Map().GetGround(p.loc);

            base.Update(p);

            // The distance ahead of the owner is (5 - frame) * 200: at frame 4 it is 200 units,
            // and at frame 3 it is 400.
            if(p.frame > 2.5f)
                p.loc = Game1.character[p.owner].loc + new Vector3((Game1.character[p.owner].face == 1 ? 1 : -1), 0, 0) * (5 - p.frame) * 200;
            else
                p.loc = oldLoc;
            
            // Spawns an acid cloud each time frame crosses a multiple of 1/60, at a random spot
            // within 550 units in X and 250 in Y.
            if ((int)(oldFrame * 60) != (int)(p.frame * 60))
                Game1.pMan.AddParticle(ParticleCatalog.ACID_CLOUD, p.loc + Rand.GetRandomVec3(-550, 550, -250, 250, 0, 0), new Vector3(), Rand.GetRandomFloat(0, 1), 0, 0, p.owner);

            // The count is shared by both loops, so weapon pieces counted here use up slots that
            // body parts would otherwise get.
            int moteCount = 0;

            for (int i = 0; i < Game1.pMan.particle.Length; ++i)
            {
                // Skips items that don't exist, are 1500 or more units away in X, or are neither
                // WEAPON nor ACID_CLOUD. It also skips items that are airborne and belong to
                // another owner. About half of the remaining items are skipped at random on each
                // update.
                if (!Game1.pMan.particle[i].exists || Game1.pMan.particle[i].loc.X <= p.loc.X - 1500 || Game1.pMan.particle[i].loc.X >= p.loc.X + 1500
                    || (Game1.pMan.particle[i].type != ParticleCatalog.WEAPON && Game1.pMan.particle[i].type != ParticleCatalog.ACID_CLOUD) || (Game1.pMan.particle[i].owner != p.owner && Game1.pMan.particle[i].owner != -1 && !Game1.pMan.particle[i].grounded) || !Rand.CoinToss(0.5f))
                    continue;

                if (Game1.pMan.particle[i].type == ParticleCatalog.WEAPON)
                    ++moteCount;

                // Only WEAPON items are counted, so at most nine weapon pieces are pulled, while
                // acid clouds are always pulled.
                if (moteCount < 10 || Game1.pMan.particle[i].type == ParticleCatalog.ACID_CLOUD)
                {
                    Vector3 target = p.loc;

                    // Orbit height is 100 + (i * 127 % 10) * 50, giving 100 to 550; for i = 3, 381
                    // % 10 = 1, so the height is 150.
                    target.Z = 100 + i * 127 % 10 * 50;

                    // The orbit is an ellipse twice as wide in X as in Y, and its radius grows
                    // with the height. The 13 * i phase spreads the items around the ring.
                    target.X += (float)Math.Cos(p.frame * 10 + i * 13) * (target.Z * 2);

                    target.Y += (float)Math.Sin(p.frame * 10 + i * 13) * target.Z;

                    // Every 1/30 of frame the cyclone is moved to the item's position for one hit
                    // test, then put back.
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                    {
                        Vector3 pSave = p.loc;

                        p.loc = Game1.pMan.particle[i].loc;
                        HitManager.CheckHit(p);

                        p.loc = pSave;
                    }

                    // Setting the owner to -1 lets the item pass the owner filter on later
                    // updates, even when it is airborne.
                    Game1.pMan.particle[i].owner = -1;

                    // The velocity is the gap to the target times a random 1 to 4, so distant
                    // items move faster.
                    Game1.pMan.particle[i].traj = (target - Game1.pMan.particle[i].loc) * Rand.GetRandomFloat(1, 4);

                    Game1.pMan.particle[i].grounded = false;

                    // Below frame .2 the pull is cut to 1/20 strength, which lets items drift out
                    // of the swirl.
                    if (p.frame < .2f)
                        Game1.pMan.particle[i].traj /= 20;
                }
            }

            for (int i = 0; i < Game1.pMan.bodyPartMgr.bodyPart.Length; ++i)
            {
                // Uses the same filter as the particle loop, except that totem parts are always
                // skipped.
                if (!Game1.pMan.bodyPartMgr.bodyPart[i].exists || Game1.pMan.bodyPartMgr.bodyPart[i].loc.X <= p.loc.X - 1500 || Game1.pMan.bodyPartMgr.bodyPart[i].loc.X >= p.loc.X + 1500
                    || Game1.pMan.bodyPartMgr.bodyPart[i].totem || (Game1.pMan.bodyPartMgr.bodyPart[i].owner != p.owner && Game1.pMan.bodyPartMgr.bodyPart[i].owner != -1 && !Game1.pMan.bodyPartMgr.bodyPart[i].grounded) || !Rand.CoinToss(0.5f))
                    continue;

                ++moteCount;

                if(moteCount < 10)
                {
                    Vector3 target = p.loc;

                    target.Z = 100 + i * 127 % 10 * 50;

                    target.X += (float)Math.Cos(p.frame * 10 + i * 13) * (target.Z * 2);

                    target.Y += (float)Math.Sin(p.frame * 10 + i * 13) * target.Z;

                    Game1.pMan.bodyPartMgr.bodyPart[i].owner = -1;

                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                    {
                        Vector3 pSave = p.loc;

                        p.loc = Game1.pMan.bodyPartMgr.bodyPart[i].loc;
                        HitManager.CheckHit(p);

                        p.loc = pSave;
                    }

                    Game1.pMan.bodyPartMgr.bodyPart[i].traj = (target - Game1.pMan.bodyPartMgr.bodyPart[i].loc) * Rand.GetRandomFloat(1, 4);

                    Game1.pMan.bodyPartMgr.bodyPart[i].grounded = false;

                    // Lifts body parts to at least height 50 so they leave the ground.
                    if (Game1.pMan.bodyPartMgr.bodyPart[i].loc.Z < 50)
                        Game1.pMan.bodyPartMgr.bodyPart[i].loc.Z = 50;

                    if (p.frame < .2f)
                        Game1.pMan.bodyPartMgr.bodyPart[i].traj /= 20;
                }
            }
        }
        /// <summary>
        /// Drawing is intentionally empty.
        /// </summary>
        public override void Draw(Particle p, float brite) { return; }
    }
}
