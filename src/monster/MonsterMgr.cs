/*
 * Loads monster definitions from one binary catalog file into a dictionary keyed by definition
 * name, then answers lookups by name or by position. Read must run before any other member,
 * because the lookups assume the catalog dictionary already exists. Positions come from the
 * dictionary's enumeration order, which GetMonsterDefIdx, GetMonsterDefAtIdx and GetDefsArray all
 * share, so an index from one matches the others.
 */
using System.IO;
using System.Collections.Generic;


using MonsterEdit.monsters;
using SheetEdit.TextureSheet;

namespace CharlieWin.monster
{
    public class MonsterMgr
    {
        Dictionary<string, MonsterDef> catalog;
        public XTexture charsTexture;

        public void Read()
        {
            // The file layout is an Int32 count followed by that many serialized definitions, each
            // parsed by MonsterDef's own reader constructor using Game1.textures.
            BinaryReader reader = new BinaryReader(File.Open("monster/data/master.zmx", FileMode.Open, FileAccess.Read));

            catalog = new Dictionary<string, MonsterDef>();

            int sum = reader.ReadInt32();

            for (int c = 0; c < sum; c++)
            {
                MonsterDef md = new MonsterDef(reader, Game1.textures);
                // Dictionary.Add throws if two definitions share a name, and that exception
                // escapes Read before the reader is closed.
                catalog.Add(md.name, md);
            }

            reader.Close();
        }

        public MonsterDef GetMonsterDef(string name)
        {
            if (catalog.ContainsKey(name))
            {
                return catalog[name];
            }

            return null;
        }

        /// <summary>
        /// Linear scan. The returned index is the position in enumeration order, or -1 if the name
        /// is absent.
        /// </summary>
        public int GetMonsterDefIdx(string name)
        {
            int idx = 0;
            foreach (KeyValuePair<string, MonsterDef> md in catalog)
            {
                if (md.Key == name)
                {
                    return idx;
                }
                idx++;
            }
            return -1;
        }

        /// <summary>
        /// Walks the enumeration to the given position. Returns null for a negative index or one
        /// past the end.
        /// </summary>
        public MonsterDef GetMonsterDefAtIdx(int idx)
        {
            int idx2 = 0;
            foreach (KeyValuePair<string, MonsterDef> md in catalog)
            {
                if (idx == idx2)
                {
                    return md.Value;
                }
                idx2++;
            }
            return null;
        }

        /// <summary>
        /// Names come out in the same order used by the index methods, so array position i
        /// corresponds to GetMonsterDefAtIdx(i).
        /// </summary>
        internal string[] GetDefsArray()
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, MonsterDef> md in catalog)
            {
                list.Add(md.Key);
            }
            return list.ToArray();            
        }
    }
}
