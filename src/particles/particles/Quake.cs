/*
 * A ground quake effect that shakes the screen, pulses a bass sound and throws up debris bits. In
 * its later phase it hits grounded enemies inside an 800 by 600 box around its center. The stored
 * location sits 800 units lower in Y, and every use adds the 800 back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class Quake : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            // Offsets Y by -800; the fx point in Update and the position in Draw restore the
            // offset.
            p.loc = loc; p.loc.Y -= 800; p.traj = traj; p.size = size;p.owner = owner; p.frame = 5; p.draw = 3;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float oldFrame = p.frame;
            base.Update(p);

            Vector3 fx = p.loc + new Vector3(0, 800, 0);

            // The bass sound plays each time frame crosses a multiple of .5.
            if ((int)(oldFrame * 2) != (int)(p.frame * 2))
                sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "bass");

            // The screen shake is renewed on every update.
            QuakeManager.SetQuake(.1f);

            // While frame is above 2, a debris bit spawns every 1/8 of frame, within 250 units in
            // X and 120 in Y of the center.
            if ((int)(oldFrame * 8) != (int)(p.frame * 8) && p.frame > 2)
                Game1.pMan.AddParticle(ParticleCatalog.QUAKE_BIT, fx + Rand.GetRandomVec3(-250, 250, -120, 120, 0, 0), new Vector3(), Rand.GetRandomFloat(1, 3), 0, 0, p.owner);

            // Below frame 4, a damage pass runs each time frame crosses a multiple of .1.
            if (p.frame < 4 && (int)(oldFrame * 10) != (int)(p.frame * 10))
            {
                for (int i = 0; i < Game1.character.Length; ++i)
                {
                    // Skips airborne characters and teammates. In ring mode teammates can be hit, but
                    // the owner still cannot.
                    if (Game1.character[i].team == Game1.character[p.owner].team && (!Game1.map.specialModeMgr.IsRingMode() || i == p.owner) || Game1.character[i].state != character.Character.STATE_GROUND)
                        continue;

                    Vector3 relLoc = Game1.character[i].loc - fx;
                    // Each grounded target in the box has a 20% chance of being hit in each pass.
                    if (relLoc.X > -400 && relLoc.X < 400 && relLoc.Y > -300 && relLoc.Y < 300 && Rand.CoinToss(.2f))
                    {
                        int ty = 3;

                        // A roll of 0 gives type 1, a roll of 1 gives type 2, and any other roll
                        // keeps type 3.
                        switch (Rand.GetRandomInt(0, 3))
                        {
                            case 0: ty = 1; break;
                            case 1: ty = 2; break;

                        }

                        // A HIT particle is created only to run the hit test at the target; it is
                        // removed right after. A return of -1 means it was not created, so no hit
                        // happens.
                        int p2 = Game1.pMan.AddParticle(ParticleCatalog.HIT, Game1.character[i].loc + new Vector3(0, 0, 100), Rand.GetRandomVec3(-1, 1, 0, 0, 0, 0), 0, 0, ty, p.owner);

                        if (p2 > -1)
                        {
                            // A landed hit clears the owner's slow, but only for owner indices
                            // below 4.
                            if(HitManager.CheckHit(Game1.pMan.particle[p2]) && p.owner < 4 && Game1.character[p.owner].slow > 0)
                                Game1.character[p.owner].slow = 0;

                            Game1.pMan.particle[p2].exists = false;
                        }
                    }	
                }

            }
        }
        public override void Draw(Particle p, float brite)
        {
            // Brightness follows frame, so it dims over the quake's life. Above 4.5 it is also
            // scaled in; at frame 4.75 light is 4.75 * .5 = 2.375.
            float light = p.frame;

            if (p.frame > 4.5f)
                light *= (5 - p.frame) * 2;

            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector3(0, 800, 0), 0), 14, new Vector2(1, .4f) * MapEdit.ScrollManager.cannedDepth[0] * 6 * Rand.GetRandomFloat(.9f, 1.1f), 0, 1 * light, 1 * light, 1 * light, 1);
        }
    }
}
