using System;
using Microsoft.Xna.Framework;
using System.IO;

//smashables are environmental objects that will be deleted when near bombs
//or with weapons for example a barrel, or an air duct (inside or out)
namespace SmashEdit.smashables
{
    /// <summary>
    /// Catalog of smashable definitions, read from an Int32 count followed by that many records.
    /// </summary>
    public class SmashCatalog
    {
        public SmashDef[] smash;

        /// <summary>
        /// Writes nothing, so this catalog can only be loaded.
        /// </summary>
        public void Write(String path)
        {
        }

        public void Read(String path)
        {
            BinaryReader reader = new BinaryReader(
                File.Open(path, FileMode.Open, FileAccess.Read));
            int length = reader.ReadInt32();
            smash = new SmashDef[length];
            for (int i = 0; i < length; i++)
            {
                smash[i] = new SmashDef();
                smash[i].Read(reader);
            }
            reader.Close();
        }
    }
}
