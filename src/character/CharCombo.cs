/*
 * Counts consecutive hits for one character. AddHit extends the combo within a 2-unit window,
 * GetHit breaks it into a 2-unit fading "dead" display, UpdateCombos counts both timers down each
 * frame, and Draw shows only combos above 3.
 */
using Microsoft.Xna.Framework;
using CharlieWin.text;
using CharlieWin.menu;

namespace CharlieWin.character
{
    public class CharCombo
    {
        public int combo;
        public float comboFrame;
        public float comboDeadFrame;

        internal void AddHit(Character c)
        {
            // Hits during an active teamup are not counted.
            if (c.charTeamup != null && c.charTeamup.state == CharTeamup.STATE_ACTIVE)
                return;

            if (comboFrame <= 0)
                combo = 0;
            // A hit that lands while the broken combo is still shown starts a fresh count.
            if (comboDeadFrame > 0)
            {
                comboDeadFrame = 0;
                combo = 0;
            }
            combo++;
            comboFrame = 2;
            comboDeadFrame = 0;

            int b = c.stats.relics.GetTeamupComboReq();
            // Every b-th hit enables a teamup: with b = 10, hits 10, 20 and 30 do.
            if (combo % b == 0 && c.charTeamup != null)
            {
                c.charTeamup.SetCanTeam();
            }
        }

        internal void GetHit()
        {
            // Only a live combo breaks; the dead display then runs for 2 units.
            if (combo > 0 && comboFrame > 0)
            {
                comboDeadFrame = 2;
                comboFrame = 0;
            }
        }

        internal void UpdateCombos()
        {
            if (comboFrame > 0)
                comboFrame -= Game1.frameTime;
            if (comboDeadFrame > 0)
                comboDeadFrame -= Game1.frameTime;
        }

        internal void Draw(Character me, Vector2 loc)
        {
            if (comboDeadFrame <= 0 && comboFrame <= 0)
                return;

            float s = 0.7f;

            if (comboDeadFrame > 0)
            {
                // The broken number drops by sub squared times 50, so after 1 unit it sits 50
                // lower.
                float sub = 2 - comboDeadFrame;
                loc.Y += sub * sub * 50;
            }

            if (comboDeadFrame > 0)
            {
                if (combo > 3)
                {
                    int c2 = combo;
                    if (c2 > 999)
                        c2 = 999;
                    // Green and blue reach zero 0.2 units in, turning the number red, while alpha
                    // fades with the timer. The count is clamped to 999 before indexing.
                    Text.DrawText(Menu.comboStr[c2], loc, new Color(1, 1 - (2 - comboDeadFrame) * 5, 1 - (2 - comboDeadFrame) * 5, comboDeadFrame * 3), s, Text.ALIGN_CENTER);
                }
            }
            else if (comboFrame > 0)
            {
                if (combo > 3)
                {
                    int c2 = combo;
                    if (c2 > 999)
                        c2 = 999;
                    // The shake grows over the first 0.2 units of the window; alpha stays full
                    // until the last 0.1.
                    if (comboFrame > 1.8f)
                    {
                        loc += Rand.GetRandomVec2(-1, 1, -1, 1) * (2 - comboFrame) * 50;
                    }
                    Text.DrawText(Menu.comboStr[c2], loc, new Color(1, 1, 1, comboFrame * 10), s, Text.ALIGN_CENTER);
                }
            }
        }
    }
}
