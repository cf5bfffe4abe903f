/*
 * Runs a scripted doll event driven by how far the camera has scrolled right. In mode 0 a progress
 * value, delta, follows scroll X past 1000 and then grows on its own, darkening layers and gamma
 * and limiting movement as it rises. When delta reaches 1, dolls fill slots 4–11 beyond the right
 * screen edge, and mode 2 runs a timeline in which the camera cycles through them and they walk
 * left. The dolls are then removed, and mode 1 brightens from 0 to 1 before Kill ends the mode.
 * The getters read mode, delta and frame to decide forced dolls, slowdown and darkening.
 */
using CharlieWin.sfx;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
    public class HelloDolls : SpecialMode
    {
        /// <summary>
        /// Progress value for mode 0; Update only ever raises it.
        /// </summary>
        private float delta;
        public override void Init()
        {
            mode = 0;
            frame = 0;
            delta = 0;
            base.Init();
        }
        internal override float GetLayerBrite(int l)
        {
            // Mode 1 fade-in: brightness equals the clock, rising from 0 when the dolls vanish to
            // 1 when Kill runs.
            if (mode == 1)
            {
                return frame;
            }
            else if (delta >= 1) return 1;
            else
            {
                // Before the dolls appear, layers darken with delta: 0.4 gives 0.8.
                float ret = 1 - delta * 0.5f;
                if (ret < 0.1f) ret = 0.1f;
                return ret;
            }

        }
        internal override bool GetHideCharMarkers()
        {
            return true;
        }
        internal override bool GetHideHUD()
        {
            return true;
        }
        public override bool GetNoSprintOrJump()
        {
            if (mode == 1) return false;
            // Sprint and jump stop once delta passes 0.1 (scroll X 1300); slowdown starts past 0.6
            // (scroll X 2800).
            return delta > 0.1f;
        }
        internal override bool GetSlowDown()
        {
            if (mode == 1) return false;
            return delta > 0.6f;
        }
        internal override void SetGradients(MapEdit.map.MapFX mapFx)
        {
            // Once the dolls are active, two independent 10% chances each add 0.01 brightness per
            // call, making it flicker; the first applies only once frame reaches 1.
            if (delta >= 1)
            {
                if (frame >= 1 && Rand.CoinToss(0.1f))
                {
                    mapFx.brite += 0.01f;

                }
                if (Rand.CoinToss(0.1f))
                {
                    mapFx.brite += 0.01f;

                }
            }
            float adj = 0;
            if (mode == 1)
            {
                adj = 0;
            }
            if (delta >= 1)
            {
                adj = 0;
            }
            float tmpD = delta;
            if (tmpD > 0.9f) tmpD = 0.9f;
            adj *= 0.5f;
            mapFx.burnR -= adj;
            mapFx.burnG -= adj;
            mapFx.burnB -= adj;
            // Gamma drops with delta in mode 0, steeply after 0.9: at delta 0.95 it falls by 0.225
            // + 0.25 = 0.475.
            if (mode == 0 && delta > 0.5f)
            {
                mapFx.gamma -= (delta - 0.5f) * 0.5f;
                if (delta > 0.9f)
                {
                    mapFx.gamma -= (delta - 0.9f) * 5f;
                }
            }
            // Between the doll spawn and the start of the timeline (frame −1 to 0), gamma is
            // forced to −2.
            if (mode == 2 && frame <= 0)
            {
                mapFx.gamma = -2f;
            }
            base.SetGradients(mapFx);
        }
        internal override float GetBright()
        {
            if (mode == 1)
            {
                return frame;
            }
            else if (delta >= 1) return 1;
            else if (delta > 0.7f)
            {
                // Past 0.7, brightness follows 1 − (1 − delta) × 6: delta 0.9 gives 0.4, reaching
                // 1 at delta 1.
                return 1 - (1 - delta) * 6;
            }
            else return 1;
        }
        internal override bool GetGrindDraw()
        {
            return true;
        }
        /// <summary>
        /// Forces dolls only while mode 2's timeline runs (delta at 1, frame not negative).
        /// GetNoForcedDolls covers mode 1 and mode 0 before delta reaches 1, so in the frame −1 to
        /// 0 gap neither returns true.
        /// </summary>
        internal override bool GetForcedDolls()
        {
            if (mode == 1)
            {
                return false;
            }
            else if (delta >= 1 && frame >= 0)
            {
                return true;
            }
            else return false;
        }

        internal override bool GetNoForcedDolls()
        {
            if (mode == 1)
            {
                return true;
            }
            else if (delta < 1 && frame >= 0)
            {
                return true;
            }
            else return false;
        }
        internal override bool GetBlockAI()
        {
            return true;
        }
        public override void Update()
        {
            frame += Game1.frameTime;
            if (mode == 1)
            {
                // Mode 1 lasts one unit of frame before Kill.
                if (frame > 1)
                {
                    Kill();
                }
            }
            else
            {
                float prvDelta = delta;
                if (MapEdit.ScrollManager.scroll.X > 1000)
                {
                    // delta follows the farthest scroll: X 2500 gives (2500 − 1000) / 3000 = 0.5,
                    // and taking the maximum keeps it from falling when the view scrolls back.
                    float adj = (MapEdit.ScrollManager.scroll.X - 1000);
                    adj/= 3000;
                    if (adj > delta) delta = adj;
                }
                if (delta > 0)
                {
                    // Once started, delta grows by 0.01 per frameTime unit even without scrolling.
                    delta += Game1.frameTime * 0.01f;
                }
                // Runs once, on the tick delta crosses 1. Eight dolls spawn with X from the world
                // X of the screen's right edge to 1500 beyond it, Y 600–1500 and a random
                // animation key; setting frame to −1 delays the timeline by one unit.
                if (delta >= 1 && prvDelta < 1)
                {
                    for (int i = 4; i < 12; i++)
                    {
                        float bX = MapEdit.ScrollManager.GetRealLoc(new Microsoft.Xna.Framework.Vector2(MapEdit.ScrollManager.screenSize.X, 0), 0).X;
                        Game1.character[i].Init(Rand.GetRandomVec3(bX, bX + 1500, 600, 1500, 0, 0), -1, "doll", CharlieWin.character.Character.Team.BadGuys);
                        Game1.character[i].cAnim.key = Rand.GetRandomInt(0, 10);
                    }
                    mode = 2;
                    frame = -1;
                }
                if (delta >= 1 && frame >= 0)
                {
                    for (int i = 4; i < 12; i++)
                    {
                        // Each tick the dolls are held in AI job 0, ethereal and facing the same
                        // way.
                        Game1.character[i].charAI.job = 0;
                        Game1.character[i].charAI.jobFrame = 1;
                        Game1.character[i].ethereal = true;
                        Game1.character[i].face = 0;
                        // Each doll starts walking left 0.04 after the previous one: slot 4 at
                        // 1.7, slot 11 at 1.98. Four Update calls per tick move them four times as
                        // fast.
                        if (frame > 1.7f + (i-4) * 0.04f)
                        {
                            Game1.character[i].charKeys.keyLeft = true;
                            for (int idx = 0; idx < 4; idx++)
                            {
                                Game1.character[i].Update();
                            }
                        }
                    }
                    if (frame > 1)
                    {
                        MapEdit.ScrollManager.scroll = new Microsoft.Xna.Framework.Vector2(Game1.character[4].loc.X, Game1.character[4].loc.Y - Game1.character[4].loc.Z - 100);
                        MapEdit.ScrollManager.zoom = -5;
                    }
                    else
                    {
                        // Before frame 1 the camera cuts between the dolls in slots 4 to 7, one
                        // per quarter, so frame 0.5 shows slot 6; the height offset always uses
                        // slot 4's Z.
                        int focus = 4 + (int)(frame * 4);
                        MapEdit.ScrollManager.scroll = new Microsoft.Xna.Framework.Vector2(Game1.character[focus].loc.X, Game1.character[focus].loc.Y - Game1.character[4].loc.Z - 100);
                        MapEdit.ScrollManager.zoom = -7;
                    }

                    // At 2 the dolls are removed, and mode 1 begins its fade-in with a sound.
                    if (frame > 2)
                    {
                        for (int i = 4; i < 12; i++)
                        {
                            Game1.character[i].exists = false;
                        }
                        mode = 1;
                        frame = 0;
                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "poweron");
                    }
                }
            }
            base.Update();
        }
    }
}
