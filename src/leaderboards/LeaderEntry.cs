/*
 * Holds one leaderboard row and draws it. Init fills the fields and turns a time given in
 * hundredths into text. Draw prints the rank, the name and either the score or the time, with a
 * drop shadow. A row shows the score when it is not negative, otherwise the formatted time if
 * there is one.
 */
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using CharlieWin.text;

namespace CharlieWin.leaderboards
{
    public class LeaderEntry
    {
        public StringBuilder name;
        public long score;
        public StringBuilder time;
        public long rank;

        /// <summary>
        /// Set to true by Init; nothing in this class clears it.
        /// </summary>
        public bool exists;

        /// <summary>
        /// Both Init overloads store these; the short one passes -1 for each.
        /// </summary>
        public int w1, w2;
        public int character;

        public Gamer gamer;

        public void Init(long rank, Gamer gamer, string name, long score, long ntime)
        {
            Init(rank, gamer, name, score, ntime, -1, -1, -1);
        }

        /// <summary>
        /// ntime is in hundredths. Below 0, time stays null; long.MaxValue shows "--:--"; anything
        /// else becomes minutes:seconds.hundredths. Example: 6250 gives 62.5, so "1:02.50".
        /// </summary>
        public void Init(long rank, Gamer gamer, string name, long score, long ntime, int w1, int w2, int character)
        {
            exists = true;
            this.rank = rank;
            float totalTime = ntime / 100.0f;

            if (ntime > -1)
            {
                if (ntime == long.MaxValue)
                {
                    this.time = new StringBuilder("--:--");
                }
                else
                {
                    string time = "";
                    // Seconds are zero-padded to two digits; minutes are not padded.
                    int seconds = (int)totalTime;
                    int remainder = seconds % 60;
                    time += remainder.ToString();

                    if (remainder < 10)
                    {
                        time = "0" + time;
                    }

                    time = (seconds / 60).ToString() + ":" + time;

                    // The hundredths come from the float fraction, so they are truncated, not
                    // rounded.
                    int milli = (int)(((totalTime - (int)totalTime)) * 100);
                    string milliString = milli.ToString();

                    if (milli < 10)
                    {
                        milliString = "0" + milliString;
                    }

                    if (milli == 0)
                    {
                        milliString = "00";
                    }

                    time += "." + milliString;

                    this.time = new StringBuilder(time);
                }
            }
            else
            {
                this.time = null;
            }

            this.name = new StringBuilder(name);
            this.score = score;
            this.w1 = w1;
            this.w2 = w2;
            this.character = character;
            this.gamer = gamer;
        }

        /// <summary>
        /// line steps 28 pixels down from orig. The loop draws twice: first a black shadow at 40%
        /// alpha offset by (3, 3), then the text in white, or in red when selected.
        /// </summary>
        public void Draw(Vector2 orig, int line, float alpha, bool selected)
        {
            Vector2 loc = orig + new Vector2(0, line * 28);

            float scale = 0.6f;

            for (int i = 0; i < 2; i++)
            {
                Vector2 offset = (i == 0) ? new Vector2(3, 3) : new Vector2(0, 0);
                Color color = (i == 0) ? new Color(0, 0, 0, alpha * 0.4f) : new Color(1, 1, 1, alpha);

                if (i == 1 & selected)
                {
                    color = new Color(1f, 0f, 0f, alpha);
                }

                // place rank
                Text.DrawScore((int)rank, loc + offset, color, scale, 2);

                // place name
                Text.DrawText(name, loc + offset + new Vector2(40, 0), color, scale);

                // Score takes precedence; the time shows only on rows with a negative score.
                if (score > -1)
                {
                    // place score
                    Text.DrawLongScore(score, loc + offset + new Vector2(560, 0), color, scale, 2);
                }
                else if (time != null)
                {
                    // place time
                    Text.DrawText(time, loc + offset + new Vector2(560, 0), color, scale);
                }
            }
        }
    }
}
