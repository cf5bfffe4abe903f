using System.Collections.Generic;
using System.IO;

namespace xCharEdit.Character
{
    /// <summary>
    /// One character's animation data, read from a .zsx file. The constructor reads only the
    /// header (texName), so every def can be made at start-up; Load reads the animations and
    /// frames the first time the def is needed. Write gives the same layout back.
    /// </summary>
    public class CharDef
    {
        string path;
        public string texName;
        public bool loaded;

        Animation[] animation;
        Frame[] frame;

        public CharDef(string path, Dictionary<string, SheetEdit.TextureSheet.XTexture> textures)
        {
            this.path = path;
            using (BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read)))
            {
                texName = reader.ReadString();
            }
        }

        /// <summary>
        /// A def built in memory, e.g. by a tool that writes .zsx files. It counts as loaded.
        /// </summary>
        public CharDef(string texName, Animation[] animation, Frame[] frame)
        {
            this.texName = texName;
            this.animation = animation;
            this.frame = frame;
            loaded = true;
        }

        /// <summary>
        /// Reads the body once; later calls return at once. Callers lock the def around it, as
        /// the background loader may reach the same def.
        /// </summary>
        public void Load()
        {
            if (loaded)
                return;
            using (BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read)))
            {
                texName = reader.ReadString();
                Animation[] newAnimation = new Animation[reader.ReadInt32()];
                for (int i = 0; i < newAnimation.Length; i++)
                {
                    if (reader.ReadBoolean())
                    {
                        newAnimation[i] = new Animation();
                        newAnimation[i].Read(reader);
                    }
                }
                Frame[] newFrame = new Frame[reader.ReadInt32()];
                for (int i = 0; i < newFrame.Length; i++)
                {
                    newFrame[i] = new Frame();
                    newFrame[i].Read(reader);
                }
                animation = newAnimation;
                frame = newFrame;
            }
            loaded = true;
        }

        /// <summary>
        /// Writes the whole def in the order the constructor and Load read it. Empty animation
        /// slots are kept, so animation indices stay the same.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(texName);
            writer.Write(animation.Length);
            for (int i = 0; i < animation.Length; i++)
            {
                writer.Write(animation[i] != null);
                if (animation[i] != null)
                    animation[i].Write(writer);
            }
            writer.Write(frame.Length);
            for (int i = 0; i < frame.Length; i++)
                frame[i].Write(writer);
        }

        /// <summary>
        /// Slots with no animation are null.
        /// </summary>
        public Animation GetAnimation(int idx)
        {
            return animation[idx];
        }

        public Animation[] GetAnimationArray()
        {
            return animation;
        }

        public Frame GetFrame(int idx)
        {
            return frame[idx];
        }

        public Frame[] GetFrameArray()
        {
            return frame;
        }
    }
}
