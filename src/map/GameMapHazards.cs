/*
 * Scans one map layer for tiles whose cell flags mark hazards, stores each hazard's position with
 * a height taken from the ground, and then drives ambient effects and character collisions from
 * those stored positions. Process must run before Update or CheckHit produce anything, because the
 * eight position lists start empty and are only refilled there. Update spawns sewage, steam, glint
 * and zap particles on staggered timers. CheckHit tests a character against spikes and zaps and,
 * on a hit, pins it with the "wallspiked" animation, sets hp to -1 and plays blood, sound and
 * screen shake. GrindDraw animates a pool of short-lived screen streaks and random specks faded by
 * a grindhouse alpha, and MapClearCatalog records cleared indices per map key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.particles;

namespace CharlieWin.map
{
    public class GameMapHazards
    {
        /// <summary>
        /// Each hazard list holds X and Y from the tile segment's location and a Z of ground height
        /// plus 350, or plus 160 for sewage and steam.
        /// </summary>
        List<Vector3> leftSpikes;
        List<Vector3> rightSpikes;

        List<Vector3> leftHSpikes;
        List<Vector3> rightHSpikes;

        List<Vector3> leftZap;
        List<Vector3> rightZap;

        List<Vector3> sewageBlast;
        List<Vector3> steam;

        public GameMapHazards()
        {
            leftSpikes = new List<Vector3>();
            rightSpikes = new List<Vector3>();
            leftHSpikes = new List<Vector3>();
            rightHSpikes = new List<Vector3>();
            leftZap = new List<Vector3>();
            rightZap = new List<Vector3>();
            sewageBlast = new List<Vector3>();
            steam = new List<Vector3>();
        }

        /// <summary>
        /// Reads only layer index 1 and skips null segments; the cell flags value alone picks which
        /// list a segment joins, and any unlisted value is ignored. Calling it again discards all
        /// earlier positions.
        /// </summary>
        public void Process(MapEdit.map.Map map)
        {
            leftSpikes.Clear();
            rightSpikes.Clear();
            leftHSpikes.Clear();
            rightHSpikes.Clear();
            leftZap.Clear();
            rightZap.Clear();
            sewageBlast.Clear();
            steam.Clear();

            MapEdit.map.Layer l = map.layer[1];

            for (int i = 0; i < l.seg.Length; i++)
            {
                if (l.seg[i] == null)
                {
                    continue;
                }

                switch (Game1.textures[l.seg[i].texture].cell[l.seg[i].idx].flags)
                {
                    case 65:
                        // Z is the ground height under the segment plus 350, so a segment over
                        // ground 100 is stored at Z 450. The hit boxes below are measured from
                        // this Z.
                        leftSpikes.Add(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, map.GetGround(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, 0)) + 350 ));
                        break;
                    case 66:
                        rightSpikes.Add(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, map.GetGround(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, 0)) + 350));
                        break;
                    case 69:
                        leftZap.Add(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, map.GetGround(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, 0)) + 350));
                        break;
                    case 70:
                        rightZap.Add(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, map.GetGround(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, 0)) + 350));
                        break;
                    case 71:
                        leftHSpikes.Add(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, map.GetGround(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, 0)) + 350));
                        break;
                    case 72:
                        rightHSpikes.Add(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, map.GetGround(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, 0)) + 350));
                        break;
                    case 73:
                        // Sewage sits 160 above the ground, and a negative result is replaced by
                        // 160, as if the ground were 0: ground -300 gives -140, which becomes 160.
                        float y = map.GetGround(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, 0)) + 160;
                        if (y < 0)
                        {
                            y = 160f;
                        }
                        sewageBlast.Add(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, y));
                        break;
                    case 74:
                        steam.Add(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, map.GetGround(new Vector3(l.seg[i].loc.X, l.seg[i].loc.Y, 0)) + 160));
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Running clock in seconds, advanced by frameTime and wrapped by subtracting 100 once it
        /// passes 100. Update compares it with its previous value to find tick boundaries.
        /// </summary>
        float frame;
        public void Update()
        {
            // Kept so each emitter can test whether frame crossed a whole multiple of its tick
            // length this update, which makes emission depend on elapsed time rather than on frame
            // count.
            float lastFrame = frame;
            frame += Game1.frameTime;
            if (frame > 100)
            {
                frame -= 100;
            }

            for (int i = 0; i < sewageBlast.Count; i++)
            {
                // A source fires only while the whole-second part of frame mod 4 equals its index
                // mod 4, and only when a 1/60 s boundary was crossed. At frame 6.3, (int)6 % 4 is
                // 2, so sources 2, 6, 10 and so on are active for that second.
                if (i % 4 == (int)frame % 4 && (int)(lastFrame * 60) != (int)(frame * 60))
                {
                    // The sound plays only for sources within 800 units of the scroll X on either
                    // side; the particle is spawned regardless of distance.
                    if (sewageBlast[i].X > MapEdit.ScrollManager.scroll.X - 800 && sewageBlast[i].X < MapEdit.ScrollManager.scroll.X + 800)
                    {
                        CharlieWin.sfx.Sound.PlaySpre(3);
                    }
                    // The fractional second is folded into a triangle and shifted to run from 0.5
                    // up to 1.0 at mid-second: a fraction of 0.8 becomes 0.2 and then 0.7. The
                    // random factor of 1 to 2 widens the final range to 0.5–2.
                    float time = frame - (int)frame;
                    if (time > 0.5f)
                    {
                        time = 1 - time;
                    }
                    time += 0.5f;
                    time *= Rand.GetRandomFloat(1.0f, 2.0f);
                    // The launch velocity is (-500, 500, 0) scaled by that factor, so every sewage
                    // particle starts along the same diagonal direction and only its speed varies.
                    Game1.pMan.AddParticle(ParticleCatalog.SEWAGE, sewageBlast[i], new Vector3(-500, 500, 0) * time, 1, 0, 0, -1);

                }
            }

            for (int i = 0; i < steam.Count; i++)
            {
                // Steam uses the same four-second rotation across indices but ticks at 1/30 s and
                // has no random factor, so its velocity scale stays between 0.5 and 1.0.
                if (i % 4 == (int)frame % 4 && (int)(lastFrame * 30) != (int)(frame * 30))
                {
                    float time = frame - (int)frame;
                    if (time > 0.5f)
                    {
                        time = 1 - time;
                    }
                    time += 0.5f;
                    Game1.pMan.AddParticle(ParticleCatalog.STEAM, steam[i], new Vector3(0, 500, 0) * time, 1, 0, 0, -1);

                }
            }

            for (int i = 0; i < leftSpikes.Count; i++)
            {
                // Glints tick three times a second. An index is eligible while (int)(frame * 5) %
                // 10 matches i % 10, which gives each group of indices a 0.2 s window every 2 s.
                // The right-side loops use *4, which gives 0.25 s windows every 2.5 s.
                if ((int)(lastFrame * 3) != (int)(frame * 3) && (int)(frame * 5) % 10 == i % 10)
                {
                    // The first pair of random bounds is (-50, 0) for left hazards and (0, 50) for
                    // right ones, so the sparkles of the two sides scatter to mirrored sides of
                    // the hazard.
                    Game1.pMan.AddParticle(ParticleCatalog.GLINT, leftSpikes[i] + Rand.GetRandomVec3(-50, 0, -50, 50, -50, 50), new Vector3(), 0.1f, 0, 1, 0);
                }
            }
            for (int i = 0; i < rightSpikes.Count; i++)
            {
                if ((int)(lastFrame * 3) != (int)(frame * 3) && (int)(frame * 4) % 10 == i % 10)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.GLINT, rightSpikes[i] + Rand.GetRandomVec3(0, 50, -50, 50, -50, 50), new Vector3(), 0.1f, 0, 1, 0);
                }
            }

            for (int i = 0; i < leftHSpikes.Count; i++)
            {
                if ((int)(lastFrame * 3) != (int)(frame * 3) && (int)(frame * 5) % 10 == i % 10)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.GLINT, leftHSpikes[i] + Rand.GetRandomVec3(-50, 0, -50, 50, -50, 50), new Vector3(), 0.1f, 0, 1, 0);
                }
            }
            for (int i = 0; i < rightHSpikes.Count; i++)
            {
                if ((int)(lastFrame * 3) != (int)(frame * 3) && (int)(frame * 4) % 10 == i % 10)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.GLINT, rightHSpikes[i] + Rand.GetRandomVec3(0, 50, -50, 50, -50, 50), new Vector3(), 0.1f, 0, 1, 0);
                }
            }

            for (int i = 0; i < leftZap.Count; i++)
            {
                if ((int)(lastFrame * 3) != (int)(frame * 3) && (int)(frame * 5) % 10 == i % 10)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.ZAP, leftZap[i] + Rand.GetRandomVec3(-50, 0, -50, 50, -50, 50), new Vector3(), 1, 0, 1, 0);
                }
            }
            for (int i = 0; i < rightZap.Count; i++)
            {
                if ((int)(lastFrame * 3) != (int)(frame * 3) && (int)(frame * 4) % 10 == i % 10)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.ZAP, rightZap[i] + Rand.GetRandomVec3(0, 50, -50, 50, -50, 50), new Vector3(), 1, 0, 1, 0);
                }
            }
        }

        /// <summary>
        /// Tests spikes, then H-spikes, then zaps, and stops at the first that reports a hit, so a
        /// single call pins a character to at most one hazard.
        /// </summary>
        public void CheckHit(Character c)
        {
            if (!CheckSpikeHit(c))
            {
                if (!CheckHSpikeHit(c))
                {
                    CheckZapHit(c);
                }
            }
        }

        /// <summary>
        /// Left spikes are tested only while the character moves in +X and right spikes only while
        /// it moves in -X, so at most one side is checked and a character with traj.X of 0 is never
        /// hit. A hit needs X and Y within 150 of the spike and a Z between 250 and 0 below the
        /// spike's Z. With spike Z at ground+350, that is ground+100 to ground+350.
        /// </summary>
        private bool CheckSpikeHit(Character c)
        {
            bool left = false;
            bool right = false;
            Vector3 hitLoc = new Vector3();
            if (c.traj.X > 0)
            {
                for (int i = 0; i < leftSpikes.Count; i++)
                {
                    Vector3 hitLoc2 = c.loc - leftSpikes[i];
                    if (hitLoc2.X > -150 && hitLoc2.X < 150 &&
                        hitLoc2.Y > -150 && hitLoc2.Y < 150 &&
                        hitLoc2.Z < 0 && hitLoc2.Z > -250)
                    {
                        // A character within 100 units of the box top is pushed down to exactly
                        // 100 below it: a Z offset of -40 lowers loc.Z by 60. This happens during
                        // detection, before the canWallSpiked test, so it also applies when no hit
                        // follows.
                        if (hitLoc2.Z > -100)
                        {
                            c.loc.Z -= hitLoc2.Z - (-100);
                        }

                        left = true;
                        hitLoc = leftSpikes[i];
                        break;
                    }
                }
            }
            if (c.traj.X < 0)
            {
                for (int i = 0; i < rightSpikes.Count; i++)
                {
                    Vector3 hitLoc2 = c.loc - rightSpikes[i];
                    if (hitLoc2.X > -150 && hitLoc2.X < 150 &&
                        hitLoc2.Y > -150 && hitLoc2.Y < 150 &&
                        hitLoc2.Z < 0 && hitLoc2.Z > -250)
                    {
                        if (hitLoc2.Z > -100)
                        {
                            c.loc.Z -= hitLoc2.Z - (-100);
                        }
                        right = true;
                        hitLoc = rightSpikes[i];
                        break;
                    }
                }
            }

            // A box overlap counts only while the current animation allows wall spiking; otherwise
            // the method reports no hit and the next hazard type is tried.
            if ((left || right) && c.cAnim.canWallSpiked)
            {
                // Blood starts at the spike's X and Z and at the character's Y plus 5, and is
                // flung 100 to 500 units per second along -X for left spikes or +X for right
                // spikes.
                Game1.pMan.AddParticle(ParticleCatalog.BLOOD, new Vector3(hitLoc.X, c.loc.Y + 5, hitLoc.Z),
                    new Vector3((left ? -1 : 1) * Rand.GetRandomFloat(100, 500), 0, 0), 2, 0, c.creature, c.ID);
                Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SPRAY, new Vector3(hitLoc.X, c.loc.Y + 5, hitLoc.Z),
                    new Vector3((left ? -1 : 1) * Rand.GetRandomFloat(100, 500), 0, 0), 2, 0, c.creature, c.ID);
                c.Debuff(ClothesEdit.clothes.ClothesAttribs.AttribSpecial.WOUNDING, 100, c.lastHitBy, 1f);
                // The floor decal is offset 20 units off the spike on the side that depends on
                // left or right, and takes the spike's Y minus its Z as its second coordinate.
                Game1.pMan.AddFloorBlood(new Vector2(hitLoc.X + (left ? 20 : -20), hitLoc.Y - hitLoc.Z), c.creature, 2);
                Sound.PlaySnd(Sound.Category.FX, "crunch");
                Sound.PlaySnd(Sound.Category.FX, "crush");
                Sound.PlaySnd(Sound.Category.FX, "hit");
                QuakeManager.SetQuake(0.4f);

                // Setting hp to -1 and clearing the throw state, together with airJuggleFrame 10,
                // hands the character over to the pinned state.
                c.charUpdate.thrown = false;
                c.charUpdate.thrownBy = -1;
                c.hp = -1;
                c.charUpdate.airJuggleFrame = 10;
                // X is set from the spike's X by the character's Y offset from the spike, mirrored
                // by side: on a right spike with the character 20 units further in Y, X becomes
                // the spike's X minus 20.
                c.loc.X = hitLoc.X + (c.loc.Y - hitLoc.Y) * (right ? -1 : 1);
                // The juggle vector copies the adjusted position, so the Z floor below has to
                // update both values.
                c.charUpdate.airJuggleVec = c.loc;
                c.cAnim.SetAnimation("wallspiked", true);
                c.slow = 0;
                if (left)
                {
                    c.face = 0;
                }
                if (right)
                {
                    c.face = 1;
                }
                // A pinned character is never left lower than Z 50, whatever the height it was
                // pinned at.
                if (c.loc.Z < 50)
                {
                    c.loc.Z = 50;
                    c.charUpdate.airJuggleVec.Z = 50;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Same flow as CheckSpikeHit, but the Y window reaches 250 on the positive side. The pin
        /// point is shifted 25 units in X, minus for left and plus for right. The blood particles
        /// pass 0 where spikes pass c.creature, and no floor decal is laid.
        /// </summary>
        private bool CheckHSpikeHit(Character c)
        {
            bool left = false;
            bool right = false;
            Vector3 hitLoc = new Vector3();
            if (c.traj.X > 0)
            {
                for (int i = 0; i < leftHSpikes.Count; i++)
                {
                    Vector3 hitLoc2 = c.loc - leftHSpikes[i];
                    if (hitLoc2.X > -150 && hitLoc2.X < 150 &&
                        hitLoc2.Y > -150 && hitLoc2.Y < 250 &&
                        hitLoc2.Z < 0 && hitLoc2.Z > -250)
                    {
                        if (hitLoc2.Z > -100)
                        {
                            c.loc.Z -= hitLoc2.Z - (-100);
                        }

                        left = true;
                        hitLoc = leftHSpikes[i];
                        hitLoc.X -= 25;
                        break;
                    }
                }
            }
            if (c.traj.X < 0)
            {
                for (int i = 0; i < rightHSpikes.Count; i++)
                {
                    Vector3 hitLoc2 = c.loc - rightHSpikes[i];
                    if (hitLoc2.X > -150 && hitLoc2.X < 150 &&
                        hitLoc2.Y > -150 && hitLoc2.Y < 250 &&
                        hitLoc2.Z < 0 && hitLoc2.Z > -250)
                    {
                        if (hitLoc2.Z > -100)
                        {
                            c.loc.Z -= hitLoc2.Z - (-100);
                        }
                        right = true;
                        hitLoc = rightHSpikes[i];
                        hitLoc.X += 25;
                        break;
                    }
                }
            }

            if ((left || right) && c.cAnim.canWallSpiked)
            {
                Game1.pMan.AddParticle(ParticleCatalog.BLOOD, new Vector3(hitLoc.X, c.loc.Y + 5, hitLoc.Z),
                    new Vector3((left ? -1 : 1) * Rand.GetRandomFloat(100, 500), 0, 0), 2, 0, 0, c.ID);
                Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SPRAY, new Vector3(hitLoc.X, c.loc.Y + 5, hitLoc.Z),
                    new Vector3((left ? -1 : 1) * Rand.GetRandomFloat(100, 500), 0, 0), 2, 0, 0, c.ID);
                c.Debuff(ClothesEdit.clothes.ClothesAttribs.AttribSpecial.WOUNDING, 100, c.lastHitBy, 1f);
                Sound.PlaySnd(Sound.Category.FX, "crunch");
                Sound.PlaySnd(Sound.Category.FX, "crush");
                Sound.PlaySnd(Sound.Category.FX, "hit");
                QuakeManager.SetQuake(0.4f);

                c.charUpdate.thrown = false;
                c.charUpdate.thrownBy = -1;
                c.hp = -1;
                c.charUpdate.airJuggleFrame = 10;
                // The character is snapped to the pin point's X, and its Y offset from the hazard
                // is moved into Z. With character Y 200 and hazard Y 150, Z drops by 50 and Y
                // becomes 151.
                c.loc.X = hitLoc.X;
                c.loc.Z += hitLoc.Y - c.loc.Y;
                c.loc.Y = hitLoc.Y + 1;
                c.charUpdate.airJuggleVec = c.loc;
                c.cAnim.SetAnimation("wallspiked", true);
                c.slow = 0;
                if (left)
                {
                    c.face = 0;
                }
                if (right)
                {
                    c.face = 1;
                }
                if (c.loc.Z < 50)
                {
                    c.loc.Z = 50;
                    c.charUpdate.airJuggleVec.Z = 50;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the H-spike hit box and pinning. It also applies CRIPPLE on top of WOUNDING and
        /// lays floor blood 50 units off the hazard rather than 20, with no 25-unit shift of the
        /// pin point.
        /// </summary>
        private bool CheckZapHit(Character c)
        {
            bool left = false;
            bool right = false;
            Vector3 hitLoc = new Vector3();
            if (c.traj.X > 0)
            {
                for (int i = 0; i < leftZap.Count; i++)
                {
                    Vector3 hitLoc2 = c.loc - leftZap[i];
                    if (hitLoc2.X > -150 && hitLoc2.X < 150 &&
                        hitLoc2.Y > -150 && hitLoc2.Y < 250 &&
                        hitLoc2.Z < 0 && hitLoc2.Z > -250)
                    {
                        if (hitLoc2.Z > -100)
                        {
                            c.loc.Z -= hitLoc2.Z - (-100);
                        }

                        left = true;
                        hitLoc = leftZap[i];
                        break;
                    }
                }
            }
            if (c.traj.X < 0)
            {
                for (int i = 0; i < rightZap.Count; i++)
                {
                    Vector3 hitLoc2 = c.loc - rightZap[i];
                    if (hitLoc2.X > -150 && hitLoc2.X < 150 &&
                        hitLoc2.Y > -150 && hitLoc2.Y < 250 &&
                        hitLoc2.Z < 0 && hitLoc2.Z > -250)
                    {
                        if (hitLoc2.Z > -100)
                        {
                            c.loc.Z -= hitLoc2.Z - (-100);
                        }
                        right = true;
                        hitLoc = rightZap[i];
                        break;
                    }
                }
            }

            if ((left || right) && c.cAnim.canWallSpiked)
            {
                Game1.pMan.AddParticle(ParticleCatalog.BLOOD, new Vector3(hitLoc.X, c.loc.Y + 5, hitLoc.Z),
                    new Vector3((left ? -1 : 1) * Rand.GetRandomFloat(100, 500), 0, 0), 2, 0, c.creature, c.ID);
                Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SPRAY, new Vector3(hitLoc.X, c.loc.Y + 5, hitLoc.Z),
                    new Vector3((left ? -1 : 1) * Rand.GetRandomFloat(100, 500), 0, 0), 2, 0, c.creature, c.ID);
                c.Debuff(ClothesEdit.clothes.ClothesAttribs.AttribSpecial.WOUNDING, 100, c.lastHitBy, 1f);
                c.Debuff(ClothesEdit.clothes.ClothesAttribs.AttribSpecial.CRIPPLE, 100, c.lastHitBy, 1f);
                Game1.pMan.AddFloorBlood(new Vector2(hitLoc.X + (left ? 50 : -50), hitLoc.Y - hitLoc.Z), c.creature, 2);
                Sound.PlaySnd(Sound.Category.FX, "crunch");
                Sound.PlaySnd(Sound.Category.FX, "crush");
                Sound.PlaySnd(Sound.Category.FX, "hit");
                QuakeManager.SetQuake(0.4f);

                c.charUpdate.thrown = false;
                c.charUpdate.thrownBy = -1;
                c.hp = -1;
                c.charUpdate.airJuggleFrame = 10;
                c.loc.X = hitLoc.X;
                c.loc.Z += hitLoc.Y - c.loc.Y;
                c.loc.Y = hitLoc.Y + 1;
                c.charUpdate.airJuggleVec = c.loc;
                c.cAnim.SetAnimation("wallspiked", true);
                c.slow = 0;
                if (left)
                {
                    c.face = 0;
                }
                if (right)
                {
                    c.face = 1;
                }
                if (c.loc.Z < 50)
                {
                    c.loc.Z = 50;
                    c.charUpdate.airJuggleVec.Z = 50;
                }

                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Fixed pool of 60 streaks. Update revives at most one dead streak per call and ages the live
    /// ones. Both Update and Draw do nothing while the grindhouse alpha is zero or below.
    /// </summary>
    public class GrindDraw
    {
        GrindBit[] grindBit;
        public GrindDraw()
        {
            // GrindBit is a struct, so the array already holds default elements. Init and Update
            // called through grindBit[i] change the array slot itself.
            grindBit = new GrindBit[60];
            for (int i = 0; i < grindBit.Length; i++)
            {
                grindBit[i].Init();
                // Starting each bit partway through its 0.5 s life staggers their expiry, so the
                // pool does not all die on the same update.
                grindBit[i].frame = Rand.GetRandomFloat(0, 0.5f);
            }
        }

        internal void Update()
        {
            float alpha = Game1.map.transMgr.GetGrindhouseAlpha();
            if (alpha <= 0)
            {
                return;
            }

            // The loop breaks after the first revival, so refilling an emptied pool takes one
            // update per bit.
            for (int i = 0; i < grindBit.Length; i++)
            {
                if (grindBit[i].exists == false)
                {
                    grindBit[i].Init();
                    break;
                }
            }

            for (int i = 0; i < grindBit.Length; i++)
            {
                if (grindBit[i].exists == true)
                {
                    grindBit[i].Update();
                }
            }
        }

        struct GrindBit
        {
            public bool exists;
            public float x;
            public float xd;
            public float frame;
            internal void Init()
            {
                exists = true;
                x = Rand.GetRandomFloat(0, MapEdit.ScrollManager.screenSize.X);
                // The horizontal drift is between -90 and 90 screen units per second, applied
                // through frameTime.
                xd = Rand.GetRandomFloat(-1, 1) * (90);
                frame = 0;
            }

            internal void Update()
            {
                x += xd * Game1.frameTime;
                frame += Game1.frameTime;
                // A bit lives for half a second of accumulated frameTime and is then free for
                // reuse by Update.
                if (frame > 0.5f)
                {
                    exists = false;
                }
            }
            internal void Draw(float a)
            {
                // Opacity grows with horizontal distance from screen centre, reaching full at 400
                // units: on a 1280-wide screen, x 100 is 540 away, which gives 1.35 and is clamped
                // to 1. A streak exactly at the centre is invisible.
                float sca = x - MapEdit.ScrollManager.screenSize.X / 2;
                if (sca < 0)
                {
                    sca = 0 - sca;
                }
                sca /= 400;
                if (sca > 1)
                {
                    sca = 1;
                }
                // The fade rises linearly to 0.25 at a quarter second and falls back to 0 at half
                // a second. It is then multiplied by the grindhouse alpha and the edge factor, and
                // the sprite is drawn with a scale of 0.1 by 10.
                Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(x, MapEdit.ScrollManager.screenSize.Y / 2), Rand.GetRandomInt(9, 14),
                    new Vector2(0.1f, 10), 0, 0, 0, 0, (frame < 0.25f ? frame : 0.5f - frame) * 1 * a * sca);
            }
        }

        /// <summary>
        /// Draws the live streaks first, then 32 specks at fresh random screen positions on every
        /// call, so the specks change place each frame.
        /// </summary>
        internal void Draw()
        {
            float alpha = Game1.map.transMgr.GetGrindhouseAlpha();
            if (alpha <= 0)
            {
                return;
            }
            for (int i = 0; i < grindBit.Length; i++)
            {
                if (grindBit[i].exists == true)
                {
                    grindBit[i].Draw(alpha);
                }
            }
            for (int i = 0; i < 32; i++)
            {
                Vector2 l = Rand.GetRandomVec2(0, MapEdit.ScrollManager.screenSize.X, 0, MapEdit.ScrollManager.screenSize.Y);
                // Speck opacity is the squared distance from the screen centre divided by 300000
                // and is not clamped: a point 600 units out gives 1.2 times alpha.
                float p = (l - MapEdit.ScrollManager.screenSize / 2).LengthSquared();
                p /= 300000;
                Game1.drawMgr.GetSpritesTexture().Draw(l, Rand.GetRandomInt(9, 14),
                    new Vector2(1, 1) * Rand.GetRandomFloat(0.01f, 0.1f), Rand.GetRandomFloat(0, 2 * MathHelper.Pi), 0, 0, 0, alpha * p);
            }
        }
    }

    public class MapClearCatalog
    {
        /// <summary>
        /// Maps the currentMap key to the indices recorded for it; AddSmashClear keeps each index
        /// at most once per key.
        /// </summary>
        public Dictionary<string, List<int>> smashClear;
        public string currentMap;

        public MapClearCatalog()
        {
            Reset();
        }

        /// <summary>
        /// Negative indices are ignored, as is any call while specialModeMgr.NoSmashAdd() returns
        /// true. The list for a key is created on its first accepted index.
        /// </summary>
        public void AddSmashClear(int mapIdx)
        {
            if (mapIdx >= 0 && !Game1.map.specialModeMgr.NoSmashAdd())
            {
                if (!smashClear.ContainsKey(currentMap))
                {
                    smashClear.Add(currentMap, new List<int>());
                }
                if (!smashClear[currentMap].Contains(mapIdx))
                {
                    smashClear[currentMap].Add(mapIdx);
                }
            }
        }

        /// <summary>
        /// Returns false for a key that has no entry yet, and otherwise tests the index against
        /// that key's list.
        /// </summary>
        public bool CheckSmashClear(int mapIdx)
        {
            if (!smashClear.ContainsKey(currentMap))
            {
                return false;
            }
            return smashClear[currentMap].Contains(mapIdx);
        }

        /// <summary>
        /// Replaces the dictionary with an empty one and leaves currentMap unchanged. The
        /// constructor calls this so smashClear is never null.
        /// </summary>
        internal void Reset()
        {
            smashClear = new Dictionary<string, List<int>>();
        }

        /// <summary>
        /// Has the same effect as Reset: all keys are dropped, not only the current map's.
        /// </summary>
        internal void ResetMap()
        {
            smashClear = new Dictionary<string, List<int>>();

        }
    }
}
