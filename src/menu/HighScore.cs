/*
 * Keeps a static ten-entry high score table whose names are three small integer codes, not text.
 * Init seeds the table with default entries, and Read and Write load and save it as a flat binary
 * block. AddScore inserts a new result in descending order and pushes the lowest entry off the
 * end. SetName converts a short string into the same codes that AddScore and the binary format
 * use.
 */
using Microsoft.Xna.Framework;
using System.IO;
using CharlieWin.text;

namespace CharlieWin.menu
{
    public class HighScore
    {
        /// <summary>
        /// Three character codes. Letters are 0 to 25, and SetName uses 39 to 44 for six
        /// punctuation marks.
        /// </summary>
        public int[] name;
        public long score;
        
        public HighScore(int n1, int n2, int n3, long score)
        {
            name = new int[3]{n1, n2, n3};
            this.score = score;
        }

        /// <summary>
        /// Reads exactly the first three characters, so the string must have at least three.
        /// Lowercase 'a' to 'z' become 0 to 25 (for example "lem" becomes 11, 4, 12). The six
        /// listed symbols get fixed codes. Any other character, including uppercase, leaves that
        /// slot's previous code unchanged.
        /// </summary>
        public void SetName(string name)
        {
            for (int i = 0; i < 3; i++)
            {
                char c = name[i];
                byte b = (byte)c;
                // Worked only for the default branch: 'q' gives 16. Symbols and uppercase fall
                // outside 0 to 25 here, which is why they are handled by the explicit cases or
                // ignored.
                int v = b - 'a';
                switch (c)
                {
                    case ' ':
                        {
                            this.name[i] = 39;
                            break;
                        }
                    case '*':
                        {
                            this.name[i] = 42;
                            break;
                        }
                    case '}':
                        {
                            this.name[i] = 44;
                            break;
                        }
                    case '&':
                        {
                            this.name[i] = 40;
                            break;
                        }
                    case '@':
                        {
                            this.name[i] = 41;
                            break;
                        }
                    case '%':
                        {
                            this.name[i] = 43;
                            break;
                        }
                    default:
                        {
                            if (v >= 0 && v < 26)
                            {
                                this.name[i] = v;
                            }
                            break;
                        }
                }
            }
        }
    }

    public class HighScores
    {
        /// <summary>
        /// Slot 0 holds the best score. AddScore relies on the scores staying in descending order.
        /// </summary>
        public static HighScore[] highScore = new HighScore[10];

        public static void Init()
        {
            for (int i = 0; i < highScore.Length; i++)
            {
                // Every slot gets its own object and name array, because AddScore later copies
                // values between slots rather than swapping references.
                highScore[i] = new HighScore(0, 0, 0, 0);
            }

            // Defaults run from 1000 down to 100 in steps of 100, which sets up the descending
            // order AddScore assumes.
            highScore[0].score = 1000;
            highScore[1].score = 900;
            highScore[2].score = 800;
            highScore[3].score = 700;
            highScore[4].score = 600;
            highScore[5].score = 500;
            highScore[6].score = 400;
            highScore[7].score = 300;
            highScore[8].score = 200;
            highScore[9].score = 100;

            highScore[0].SetName("qix");
            highScore[1].SetName("vor");
            highScore[2].SetName("lem");
            highScore[3].SetName("q&@");
            highScore[4].SetName("qix");
            highScore[5].SetName("vor");
            highScore[6].SetName("lem");
            highScore[7].SetName("q%}");
            highScore[8].SetName("qix");
            highScore[9].SetName("vor");
        }

        /// <summary>
        /// The order must mirror Write exactly. For each of the ten entries it reads three Int32
        /// name codes, then one Int64 score, for 20 bytes per entry and 200 in total. Each slot is
        /// replaced with a fresh HighScore.
        /// </summary>
        public static void Read(BinaryReader reader)
        {
            for (int i = 0; i < 10; i++)
            {
                highScore[i] = new HighScore(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt64());
            }
        }

        /// <summary>
        /// Writes ten records of three Int32 codes followed by an Int64 score, in the layout Read
        /// expects.
        /// </summary>
        public static void Write(BinaryWriter writer)
        {
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    writer.Write(highScore[i].name[j]);
                }

                writer.Write(highScore[i].score);
            }
        }

        /// <summary>
        /// Finds the insertion slot by walking up from the bottom while the new score is at least
        /// the slot's score, so a tie ranks above the existing equal entry. Example with the
        /// default table and a score of 650: slots 9 down to 4 pass, slot 3 (700) stops the loop,
        /// so index is 4. Entries 4 to 8 then shift down one, the old 100 falls off, and 650 goes
        /// into slot 4.
        /// </summary>
        public static void AddScore(int n1, int n2, int n3, long score)
        {
            int index = 9;
            int slot = 9;

            while (slot >= 0 && score >= highScore[slot].score)
            {
                index = slot;
                slot--;
            }

            // Runs from the bottom up so that each entry is copied before it is overwritten. Name
            // codes are copied element by element so that slots never share an array.
            for (int j = 8; j >= index; j--)
            {
                for (int i = 0; i < 3; i++)
                {
                    highScore[j + 1].name[i] = highScore[j].name[i];
                }

                highScore[j + 1].score = highScore[j].score;
            }

            highScore[index].name[0] = n1;
            highScore[index].name[1] = n2;
            highScore[index].name[2] = n3;
            highScore[index].score = score;
        }

        public static void DrawScores(Vector2 loc)
        {
        }

        public static void DrawScore(Vector2 loc, long score, Color c, float scale)
        {
        }
    }
}
