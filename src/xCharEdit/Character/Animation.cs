/*
 * Read and Write mirror each other: the name, then the key count, then each KeyFrame in turn, so a
 * written animation reads back the same.
 */
using System.IO;

namespace xCharEdit.Character
{
    /// <summary>
    /// A named run of keyframes. Playback loops back to key 0 after the last key.
    /// </summary>
    public class Animation
    {
        public string name = "";
        public KeyFrame[] keyFrame = new KeyFrame[0];

        public KeyFrame[] getKeyFrameArray()
        {
            return keyFrame;
        }

        internal void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            // The count written first sizes a new array, so Read replaces the old keys wholesale
            // before each key is read.
            keyFrame = new KeyFrame[reader.ReadInt32()];
            for (int i = 0; i < keyFrame.Length; i++)
            {
                keyFrame[i] = new KeyFrame();
                keyFrame[i].Read(reader);
            }
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(keyFrame.Length);
            for (int i = 0; i < keyFrame.Length; i++)
                keyFrame[i].Write(writer);
        }
    }
}
