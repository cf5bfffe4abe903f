/*
 * Holds one feed message for the phone screen: a squipper index and its text, word-wrapped to 22
 * characters and split into plain and highlighted runs. The constructor wraps through WordWrap and
 * BreakLine and tags runs that begin with '#' or '@'; DrawSquip then draws the squipper's icon and
 * name and lays the runs out line by line. EmailWordWrap is a separate wrapper that also honours
 * escaped newline sequences.
 */
using CharlieWin;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.text;

namespace CharlieWin.player.squiddlus
{
    public class PlayerSquip
    {
        public const string SQUIDDLUS = "squiddlus";

		protected const string _newline = "\n";
		protected const string _cr = "\r";

        private int idx;
        /// <summary>
        /// One list of runs per wrapped line.
        /// </summary>
        private List<List<Word>> s;
        /// <summary>
        /// Number of wrapped lines; PlayerSquiddlus.Prepare uses it to space the feed.
        /// </summary>
        public int lines;

        /// <summary>
        /// Splits text at each "\n" and wraps every segment to at most width characters, breaking
        /// at the last whitespace that fits and dropping whitespace at the start of the next line.
        /// For "aaa bbb ccc" with width 5 this yields "aaa", "bbb", "ccc". Empty segments between
        /// consecutive newlines produce no entry; a width below 1 returns the text whole.
        /// </summary>
        public static string[] WordWrap (string text, int width)
        {
            List<string> list = new List<string> ();

            if (width < 1)
                /* width is infinite */
                return new string[] { text };

            int pos = 0;
            while (pos < text.Length)
            {

                int hardBreak = text.IndexOf (_newline, pos);
                int actualBreak = (hardBreak == -1) ? text.Length : hardBreak + _newline.Length;
                if (hardBreak == -1) hardBreak = text.Length;
                while (hardBreak > pos)
                {
                    int len = hardBreak - pos;
                    if (len > width)
                        len = BreakLine (text, pos, width);

                    list.Add (text.Substring (pos, len));

                    pos += len;
                    while (pos < hardBreak && Char.IsWhiteSpace (text[pos]))
                        pos++;
                }
                pos = actualBreak;
            }

            return list.ToArray ();
        }

        /// <summary>
        /// Like WordWrap, but first turns literal backslash-n and backslash-r sequences into real
        /// characters, then breaks at whichever of '\n' or '\r' comes first. A '\n' break adds an
        /// empty row after its text while a '\r' break does not. Output stops growing once past
        /// 1000 rows.
        /// </summary>
        public static string[] EmailWordWrap(string text, int width)
        {
            List<string> list = new List<string>();

            if (width < 1)
                /* width is infinite */
                return new string[] { text };

            while (text.Contains("\\n"))
            {
                text = text.Replace("\\n", "\n");
            }

            while (text.Contains("\\r"))
            {
                text = text.Replace("\\r", "\r");
            }

            int pos = 0;
            while (pos < text.Length)
            {
                bool appendBlankRow = false;
                int nIdx = text.IndexOf(_newline, pos);
                int rIdx = text.IndexOf(_cr, pos);
                int hardBreak = -1;
                int actualBreak = 0;
                if (nIdx == -1 && rIdx == -1)
                {
                    actualBreak = hardBreak = text.Length;
                }
                else if ((nIdx > -1 && nIdx < rIdx) || rIdx == -1)
                {
                    hardBreak = nIdx;
                    actualBreak = hardBreak + _newline.Length;
                    appendBlankRow = true;
                }
                else
                {
                    hardBreak = rIdx;
                    actualBreak = hardBreak + _newline.Length;
                }

                while (hardBreak > pos)
                {
                    int len = hardBreak - pos;
                    if (len > width)
                        len = BreakLine(text, pos, width);

                    list.Add(text.Substring(pos, len));

                    pos += len;
                    while (pos < hardBreak && Char.IsWhiteSpace(text[pos]))
                        pos++;
                }
                if(appendBlankRow) {
                    list.Add("");
                }
                pos = actualBreak;

                if (list.Count > 1000) return list.ToArray();
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns how many characters from pos form the next line of at most max: it scans back
        /// from the last allowed character to a whitespace, then back over that whitespace run,
        /// ending the line before it. With no whitespace in range the word is cut at max. Callers
        /// use it only when more than max characters remain before the break, so indexing stays
        /// inside the text.
        /// </summary>
        public static int BreakLine(string text, int pos, int max)
        {
            int c = max - 1;
            while (c >= 0 && !Char.IsWhiteSpace(text[pos + c])) c--;
            if (c < 0) return max;
            while (c >= 0 && Char.IsWhiteSpace(text[pos + c])) c--;
            return c + 1;
        }

        public PlayerSquip (int idx, string str)
        {
            string[] words = WordWrap(str, 22);
            this.idx = idx;
            this.lines = words.Length;
            this.s = new List<List<Word>>();
            for (int i = 0; i < words.Length; i++)
            {
                List<Word> l = new List<Word>();
                int last = 0;
                bool color = false;
                for (int j = 0; j < words[i].Length; j++)
                {
                    if (!color)
                    {
                        char a = words[i][j];
                        if (a == '#' || a == '@')
                        {
                            color = true;
                            if (j > 0) l.Add(new Word(false, words[i].Substring(last, j - last)));
                            last = j;
                        }
                    }
                    else
                    {
                        char a = words[i][j];
                        if (a == ' ')
                        {
                            color = false;
                            if (j > 0) l.Add(new Word(true, words[i].Substring(last, j - last)));
                            last = j;
                        }
                    }
                }
                l.Add(new Word(color, words[i].Substring(last)));
                s.Add(l);
            }
        }

        public void DrawSquip(Vector2 loc)
        {
            float scale = 1;
            try
            {
                float b = 0;
                SpriteTools.sprite.Draw(Game1.textures[PlayerSquip.SQUIDDLUS].GetTexture(), loc, new Rectangle((idx % 32) * 32 + 1, 1192 - (idx / 32) * 32 + 1, 30, 30), new Color(1f, 1f, 1f, 1f), b, new Vector2(), 0.9f, SpriteEffects.None, 1);
                loc.X += 32;
                SpriteFont f = Game1.font;
                SpriteTools.sprite.DrawString(f, SquiddleCatalog.squipper[idx], loc, new Color(0f, 0f, 0f, 1f), b, new Vector2(), scale, SpriteEffects.None, 1);
                SpriteTools.sprite.DrawString(f, SquiddleCatalog.squipper[idx], loc + new Vector2(1, 0), new Color(0f, 0f, 0f, 1f), b, new Vector2(), scale, SpriteEffects.None, 1);
                for (int i = 0; i < s.Count; i++)
                {
                    List<Word> l = s[i];
                    Vector2 v = loc + new Vector2(0, (i + 1) * 14);
                    for (int j = 0; j < l.Count; j++)
                    {
                        SpriteTools.sprite.DrawString(f, l[j].str, v, l[j].color ? new Color(0.15f, 0.75f, 0.93f, 1) : new Color(0f, 0f, 0f, 1f), b, new Vector2(), scale, SpriteEffects.None, 1);
                        v.X += f.MeasureString(l[j].str).X * scale;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes only the squipper index.
        /// </summary>
        internal void Write(BinaryWriter w)
        {
            w.Write(idx);
        }

        /// <summary>
        /// A run of text with a flag for the highlight colour, kept as a StringBuilder for
        /// DrawString and MeasureString.
        /// </summary>
        private class Word
        {
            public bool color;
            public StringBuilder str;

            public Word(bool color, string str)
            {
                this.color = color;
                this.str = new StringBuilder(str);
            }
        }
    }
}
