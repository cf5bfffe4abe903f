/*
 * Plays a scripted bridge collapse. Players are steered right until all reach their goal spots or
 * 10 seconds pass, then the bridge segments are destroyed and every player is thrown into the air.
 * GetCharMove does the steering: it lines each player up on goalVec.Y before X xThing, then walks
 * them to goalVec.X. Update counts frame and fires the collapse once, on the frame that crosses
 * 10. It then either starts the "moat" transition at once (moat trap) or fades to black and starts
 * the sawed mode after 16 seconds. SetMoatTrap must come after Init, because Init resets the three
 * values it changes.
 */
using System;
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.netplay;
using CharlieWin.sfx;
using MapEdit;
using MapEdit.map;
using CharlieWin.map.specialModes;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
    public class BridgeFall : SpecialMode
    {
        /// <summary>
        /// Chooses between the two endings; it also turns off the black fade in DrawFore.
        /// </summary>
        bool moatTrap;
        /// <summary>
        /// Target of the scripted walk; only its X and Y are read.
        /// </summary>
        Vector3 goalVec;
        /// <summary>
        /// X before which players are first brought in line with goalVec.Y, then walked on to the
        /// right.
        /// </summary>
        float xThing;

        public override void Init()
        {
            frame = 0;
            mode = 0;
            goalVec = new Vector3(5500, 836, 0);
            xThing = 4260;
            moatTrap = false;
            base.Init();
        }

        internal void SetMoatTrap()
        {
            goalVec.Y = 692;
            xThing = 2966;
            moatTrap = true;
        }

        internal override bool GetHideHUD()
        {
            return true;
        }

        internal override bool GetCinemaBars()
        {
            return true;
        }

        public override void Update()
        {
            float prevFrame = frame;
            frame += Game1.frameTime;

            if (prevFrame <= 10 && frame <= 10)
            {
                // allOver is set when any existing player is still left of their goal. Goals are
                // staggered by 200 per player, so player 2 stops at 5500 - 400 = 5100.
                bool allOver = false;
                for (int n = 0; n < 4; n++)
                {
                    if (Game1.character[n].exists == true)
                    {
                        float goalLoc = 5500 - n * 200;
                        if (Game1.character[n].loc.X < goalLoc)
                        {
                            allOver = true;
                        }

                        // The creak sound is played every frame in which any player is past X
                        // 4300.
                        if (Game1.character[n].loc.X > 4300)
                        {
                            Sound.PlaySpre(Sound.SPRE_CREAK);
                        }
                    }
                }

                if (allOver == false)
                {
                    // Jumping to just past 10 ends the wait early. prevFrame is still at or below
                    // 10, so the collapse below fires in this same Update.
                    frame = 10.01f;
                }
            }

            // The collapse block runs exactly once, on the frame where frame crosses 10.
            if (frame > 10 && prevFrame <= 10)
            {
                QuakeManager.SetQuake(0.4f);

                for (int n = 0; n < Game1.Map().layer[1].seg.Length; n++)
                {
                    Seg seg = Game1.Map().layer[1].seg[n];
                    if(seg == null) { continue; }

                    // Only layer 1 segments right of X 5000 with a positive cVec.Y are broken.
                    // Each one gets two smash bits, one puff of smoke, and is then set to null in
                    // the layer.
                    if(seg.loc.X > 5000 && seg.cVec.Y > 0)
                    {
                        Vector3 tvec = new Vector3(0, 1000, 1000);
                        for (int i = 0; i < 2; i++)
                        {
                            Game1.pMan.AddParticle(ParticleCatalog.SMASH_BIT, new Vector3(seg.loc.X, seg.loc.Y + 32 + (i * 64), 0) + tvec, Rand.GetRandomVec3(-500, 500, -500, 500, 0, 0), 5, 0, Rand.GetRandomInt(187, 189));
                        }
                        Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, new Vector3(seg.loc.X, seg.loc.Y + 64, 0), Rand.GetRandomVec3(-50, 50, 0, 0, -50, 50), 5, 0, Rand.GetRandomInt(187, 189));
                        Game1.Map().layer[1].seg[n] = null;
                    }
                }

                Sound.PlaySnd(Sound.Category.FX, "wood");

                for (int n = 0; n < 4; n++)
                {
                    if (Game1.character[n].exists == true)
                    {
                        // Each player is launched with Z velocity 500 and put into the air state.
                        // From here on GetNoFloor reports no floor, so nothing stops the fall.
                        Game1.character[n].traj = new Vector3(0, 0, 500);
                        Game1.character[n].cAnim.SetAnimation("jhit", true);
                        Game1.character[n].state = Character.STATE_AIR;
                    }
                }
            }

            if (moatTrap == true)
            {
                // With the moat trap, the transition starts on the same frame as the collapse, so
                // the black fade in DrawFore is never drawn.
                if (prevFrame <= 10 && frame > 10) // End
                {
                    Game1.map.transMgr.DoBlackTrans("moat");
                }
            }
            else
            {
                if (frame > 16) // End
                {
                    Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SAWED);
                }
            }

            base.Update();
        }

        internal override bool GetNoFloor(Character c)
        {
            if (frame >= 10)
            {
                return true;
            }

            return false;
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        public override int GetCharMove(int ID)
        {
            // Outside a 10-unit band around goalVec.Y, a player left of xThing is moved up or down
            // first. Once inside the band, or past xThing, the player walks right until X reaches
            // goalVec.X, then is turned left and locked.
            if (Game1.character[ID].loc.X < xThing)
            {
                if (Game1.character[ID].loc.Y < goalVec.Y - 10)
                {
                    return CHAR_MOVE_UP;
                }
                else if (Game1.character[ID].loc.Y > goalVec.Y + 10)
                {
                    return CHAR_MOVE_DOWN;
                }
            }
            if (Game1.character[ID].loc.X < goalVec.X)
            {
                return CHAR_MOVE_RIGHT;
            }

            Game1.character[ID].face = Character.FACE_LEFT;
            return CHAR_MOVE_LOCK;
        }

        internal override bool CanJoin()
        {
            return false;
        }

        internal override void DrawFore()
        {
            if (frame > 10 && moatTrap == false)
            {
                SpriteTools.BeginAlpha();

                // Overlay alpha is (frame - 10) * 0.2, so the screen is fully black at frame 15,
                // one second before the sawed mode starts at 16.
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(0, 0, 0, (frame - 10) * 0.2f));

                SpriteTools.End();
            }
        }
    }
}
