/*
 * Runs a scripted entry for player slots 0 to 3. The players fly in high from x 0, crash through a
 * window at one second, and each drops a broom and a weapon chosen by defIdx; the mode ends after
 * three seconds. Init also marks the map cleared on the world map. Update holds the players aloft
 * for the first second, then spawns the glass and weapons at the one-second crossing. The
 * overrides hide the HUD and markers, lift barriers early, lower the ceiling over time and report
 * the characters as stuck waiting.
 */
using Microsoft.Xna.Framework;
using CharlieWin;
using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
    public class CastleCrash : SpecialMode
    {
        public override void Init()
        {
            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists)
                {
                    Game1.character[i].loc.Z = 2000; // starts a little higher
                    Game1.character[i].state = 1;
                    Game1.character[i].cAnim.SetAnimation("jmid");
                    Game1.character[i].loc.X = 0; // starting loc kind of a mess so doing it this way
                    // The initial x speed is 1200 plus 200 per slot, so slot 3 leaves at 1800.
                    // Update overwrites it with 800 plus 200 per slot on every frame of the first
                    // second.
                    Game1.character[i].traj = new Vector3(1200f + (i * 200), 0, 50);
                }
            }

            Game1.worldMap.SetClear(Game1.map.GetMapName());
            frame = 0f;            

            base.Init();
        }

        internal override bool GetHideCharMarkers()
        {
            return true;
        }

        internal override void UpdateScroll()
        {
            // For the first second the camera is held at y -300 before the base scroll runs.
            if (frame < 1f)
            {
                MapEdit.ScrollManager.scroll.Y = -300f;
            }

            base.UpdateScroll();
        }

        internal override float GetCeilingHeight()
        {
            if (frame > 3f) return 0f;

            // The ceiling drops linearly from 1500 at frame 0 to 1000 at the one-second crash, and
            // is 0 from frame 3 on.
            return (3f - frame) * 500f;
        }

        internal override bool GetCinemaBars()
        {
            return true;
        }

        internal override bool GetNoBarriers()
        {
            // Barriers are off for the first 2.5 seconds.
            return frame < 2.5f;
        }

        internal override bool GetHideHUD()
        {
            return true; // normally false
        }

        public override int GetCharMove(int ID)
        {
            return 3; // stuck waiting
        }

        public override bool IsAnimatedInvUse() // repeat broom
        {
            return false;
        }

        internal override bool GetBucketBlock()
        {
            return true;
        }

        public override void Update()
        {
            // old_frame is taken before frame advances, and the positioning below also runs before
            // the advance. So on the crossing frame the players are set to Z 2000 first, then
            // dropped to 1100 by the crash block.
            float old_frame = frame;

            if (frame < 1f)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (Game1.character[i].exists)
                    {
                        Game1.character[i].loc.Z = 2000; // starts a little higher
                        Game1.character[i].state = 1;
                        Game1.character[i].cAnim.SetAnimation("jmid");
                        Game1.character[i].loc.X = 0; // starting loc kind of a mess so doing it this way
                        Game1.character[i].traj = new Vector3(800f + (i * 200), 0, 50);
                    }
                }
            }
            // Until 1.3 s any downward Z speed is cleared, so players cannot fall before and just
            // after the crash.
            if (frame < 1.3f)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (Game1.character[i].exists && Game1.character[i].traj.Z < 0f)
                    {
                        Game1.character[i].traj.Z = 0f;
                    }
                }
            }
            if (frame > 1.5f && frame < 1.6f)
            {
                // The 0.1 slow time is set again on every frame inside this 0.1 s window.
                Game1.slowTime = 0.1f; // just abit to stretch it out second part of it
            }

            frame += Game1.frameTime;

            // Runs once, on the frame where frame crosses 1.
            if (old_frame < 1f && frame >= 1f)
            {
                QuakeManager.SetQuake(1f);
                Sound.PlaySnd(Sound.Category.FX, "glass");

                for (int i = 0; i < 64; i++)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.STAINED_GLASS, new Vector3(10, 700, Rand.GetRandomFloat(1000, 1400)), Rand.GetRandomVec3(100, 1000, -300, 300, -500, 500), 0, 0, 0, 0);
                }

                for (int i = 0; i < 4; i++)
                {
                    if (Game1.character[i].exists)
                    {
                        Game1.character[i].loc.Z = 1100;
                        // Each player throws a broom first, then a weapon picked by defIdx. Any
                        // defIdx outside 0 to 4 leaves wep at 0.
                        Game1.pMan.AddParticle(ParticleCatalog.WEAPON, Game1.character[i].loc, Game1.character[i].traj + Rand.GetRandomVec3(0, 500, 0, 0, -100, 100), 0f, -1, Game1.weapons.GetWeapon("broom"), -1);

                        int dex = -1;
                        int wep = 0; 

                        switch (Game1.character[i].defIdx)
                        {
                            case 0:
                                wep = Game1.weapons.GetWeapon("pistol");
                                break;

                            case 4:
                                wep = Game1.weapons.GetWeapon("rifle");
                                break;

                            case 1:
                                wep = Game1.weapons.GetWeapon("smg");
                                break;

                            case 2:
                                wep = Game1.weapons.GetWeapon("shotty");
                                break;

                            case 3:
                                wep = Game1.weapons.GetWeapon("rpg");
                                break;
                        }

                        dex = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, Game1.character[i].loc, Game1.character[i].traj + Rand.GetRandomVec3(0, 500, 0, 0, -100, 100), 0f, -1, wep, -1);
                        // hp and ammo are copied from the weapon catalog only when AddParticle
                        // returned a slot.
                        if (dex > -1)
                        {
                            Game1.pMan.particle[dex].hp = Game1.weapons.catalog[wep].hp;
                            Game1.pMan.particle[dex].ammo = Game1.weapons.catalog[wep].ammo;
                        }
                    }
                }
            }

            if (frame > 3f)
            {
                Kill();
            }

            base.Update();
        }
    }
}
