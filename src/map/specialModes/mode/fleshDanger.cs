/*
 * Runs a repeating hazard cycle: it waits until a player stands on the ground, then for three
 * units of frame shakes the screen and raises flesh spikes, rests for two units, and waits again.
 * mode carries the phase (2 waiting, 4 active, 1 resting), and frame, advanced by Game1.frameTime,
 * times the active and resting phases. Loot drops stay allowed throughout.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using CharlieWin.character;
using MapEdit;
using CharlieWin;
using CharlieWin.text;
using CharlieWin.sfx;
using CharlieWin.netplay;
using CharlieWin.particles;
using Microsoft.Xna.Framework.Net;

namespace CharlieWin.map.specialModes.mode
{
    public class FleshDanger : SpecialMode
    {
        public override void Init()
        {
            // Starts in the waiting phase.
            mode = 2;
            base.Init();
        }

        internal override Boolean LootDropOk()
        {
            return true;
        }

        public override void Update()
        {
            switch (mode)
            {
                case 2:
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // Any present player with Z at or below 0 and state 0 starts the
                            // active phase, with frame reset to 0.
                            if (Game1.character[i].exists && Game1.character[i].loc.Z <= 0 &&
                                Game1.character[i].state == 0)
                            {
                                mode = 4;
                                frame = 0;

                                Sound.PlaySnd(Sound.Category.FX, "bass");
                            }
                        }
                    } break;
                case 4:
                    {
                        float forwardsFrame = frame;

                        frame += Game1.frameTime;

                        // For the first unit the quake is light, and the bass sound repeats each
                        // time frame * 2 crosses a whole number, so at 0.5 after the trigger.
                        if (frame < 1)
                        {
                             if ((int)(forwardsFrame * 2) != (int)(frame * 2))
                             {
                                 Sound.PlaySnd(Sound.Category.FX, "bass");
                             }
                            QuakeManager.SetQuake(0.125f);
                        }
                        else
                        {
                            QuakeManager.SetQuake(0.25f);

                            // Whenever frame * 60 crosses a whole number, up to three random
                            // points are tried for a spike. The points lie in the visible area
                            // widened by 200 on each side and 200 below. The first point on open
                            // ground without collision gets a spike, and break skips the remaining
                            // tries.
                            for (int i = 0; i < 3; i++)
                            {
                                Vector2 tl = ScrollManager.GetRealLoc(new Vector2(0,0), 0f);
                                Vector2 br = ScrollManager.GetRealLoc(ScrollManager.screenSize, 0f);

                                if ((int)(frame * 60) != (int)(forwardsFrame*60))
                                {
                                    Vector3 loc = Rand.GetRandomVec3(tl.X - 200, br.X + 200,
                                        tl.Y, br.Y + 200,
                                        0,0);

                                    if (Game1.Map().GetGround(loc) <= 0 && !Game1.Map().TestCol(loc))
                                    {
                                        Game1.pMan.AddParticle(ParticleCatalog.FLESH_SPIKE, loc, Vector3.Zero, 0, 0, -1, -1); break;
                                    }

                                }

                            }

                            // Players are spiked in turn at their own location, one each quarter
                            // unit. Player i is hit when (int)(frame * 4) % 4 first becomes i, so
                            // player 2 is hit at frames 1.5 and 2.5, and only while on the ground
                            // in state 0.
                            for (int i = 0; i < 4; i++)
                            {
                                if ((int)(frame * 4) % 4 == i &&
                                    (int)(forwardsFrame * 4) % 4 != i)
                                {
                                    if (Game1.character[i].exists && Game1.character[i].loc.Z <= 0 &&
                                        Game1.character[i].state == 0)
                                    {
                                        Game1.pMan.AddParticle(ParticleCatalog.FLESH_SPIKE, Game1.character[i].loc, Vector3.Zero, 0,0,-1,-1);
                                    }
                                }
                            }
                        }

                        // After 3 units the rest phase starts.
                        if (frame > 3)
                        {
                            mode = 1;
                            frame = 0;
                        }
                    } break;
                case 1:
                    {
                        frame += Game1.frameTime;

                        // Returns to waiting after 2 units; frame is reset only when the next
                        // trigger happens.
                        if (frame > 2)
                        {
                            mode = 2;
                        }
                    } break;

            }
            base.Update();
        }
    }
}
