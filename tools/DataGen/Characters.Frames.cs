/*
 * Turns the pose strings, plus one generated pose per gun, into Frame objects appended to the
 * shared frames list. It records each frame's index in frameOf under the pose name and under the
 * name plus "!". Pose builds each frame from the Body cells, applies the pose's moves, and adds
 * trigger parts. MonsterTextures maps each charDef to a sheet texture read from the monster master
 * file.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using xCharEdit.Character;

namespace DataGen
{
    public static partial class Characters
    {
        /// <summary>
        /// Turns the pose table into frames: each pose gives a frame with its hold triggers only
        /// (named as the pose) and, if it has others, one with all its triggers (pose + "!").
        /// </summary>
        static void BuildFrames()
        {
            var moves = new Dictionary<string, List<string>>();
            // A gun pose is built in the same format, e.g. gun 30 gives "gun30|2 -50 -45 1.57;T30
            // -140 -175 3.14".
            var list = Poses.Concat(Guns.Select(g => "gun" + g + "|2 -50 -45 1.57;T" + g + " -140 -175 3.14"));
            foreach (string p in list)
            {
                string[] h = p.Split('|')[0].Split('<');
                // A "name<base" pose starts from base's moves and then appends its own, so base
                // must come earlier in the list; holdpunch<hold gets hold's moves, then its own.
                moves[h[0]] = (h.Length > 1 ? moves[h[1]] : new List<string>())
                    .Concat(p.Split('|')[1].Split(';').Where(m => m != "")).ToList();
                // True when some trigger is not a hold, e.g. punch's T0, but false for hold, whose
                // only trigger is T8.
                bool more = moves[h[0]].Any(m => m[0] == 'T' && !Holds.Contains(int.Parse(m.Split(' ')[0].Substring(1))));
                // Setting the "!" name here keeps it valid when there is no second frame, so
                // "hold!" resolves to hold's plain frame.
                frameOf[h[0]] = frameOf[h[0] + "!"] = frames.Count;
                frames.Add(Pose(moves[h[0]], false));
                if (more)
                {
                    frameOf[h[0] + "!"] = frames.Count;
                    frames.Add(Pose(moves[h[0]], true));
                }
            }
        }

        static Frame Pose(List<string> moves, bool allTriggers)
        {
            var parts = new List<Part>();
            // With "=" moves only the listed cells are kept, and no weapon part is added; headonly
            // keeps just cell 0.
            var only = moves.Where(m => m[0] == '=').Select(m => int.Parse(m.Substring(1).Split(' ')[0])).ToList();
            foreach (float[] b in Body)
            {
                if (only.Count > 0 && !only.Contains((int)b[0]))
                    continue;
                // Scaling is relative to a 32-pixel cell; the torso's 64x110 gives 2 by 3.4375.
                var part = new Part { idx = (int)b[0], location = new Vector2(b[1], b[2]), scaling = new Vector2(b[3] / Cell, b[4] / Cell) };
                foreach (string m in moves.Where(m => m[0] != 'T' && m.TrimStart('=').Split(' ')[0] == b[0].ToString()))
                {
                    float[] v = m.TrimStart('=').Split(' ').Skip(1).Select(F).ToArray();
                    // Offsets add to the body position while rotation is replaced; if a cell has
                    // several moves, the last one wins.
                    part.location = new Vector2(b[1] + v[0], b[2] + v[1]);
                    part.rotation = v[2];
                }
                parts.Add(part);
                // The held weapon (weapon slot 0, part 64) goes in the front hand.
                if (only.Count == 0 && part.idx == 2)
                    parts.Add(new Part { idx = 64, location = part.location, rotation = part.rotation });
            }
            foreach (string m in moves.Where(m => m[0] == 'T'))
            {
                float[] v = m.Substring(1).Split(' ').Select(F).ToArray();
                if (allTriggers || Holds.Contains((int)v[0]))
                    parts.Add(new Part { idx = 1000 + (int)v[0], location = new Vector2(v[1], v[2]), rotation = v[3] });
            }
            return new Frame { parts = parts.Count, part = parts.ToArray() };
        }

        static float F(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A def's sheet is the texture of the first monster (monster/data/master.zmx, written by
        /// Catalogs) that uses it.
        /// </summary>
        static Dictionary<string, string> MonsterTextures()
        {
            var tex = new Dictionary<string, string>();
            using (var r = new BinaryReader(File.OpenRead(Path.Combine(Program.Root, "monster/data/master.zmx"))))
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    MonsterDef m = new MonsterDef(r, Sheets.Textures);
                    // The first charDef whose texture is in Sheets.Textures wins; unknown textures
                    // are skipped, so a later monster can still supply that charDef's texture.
                    if (!tex.ContainsKey(m.charDef) && Sheets.Textures.ContainsKey(m.texture))
                        tex[m.charDef] = m.texture;
                }
            return tex;
        }
    }
}
