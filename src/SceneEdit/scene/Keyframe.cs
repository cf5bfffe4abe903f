/*
 * Holds one keyframe's texture, position, colour, angle, scale, time and tween switch, and writes
 * or reads them as binary fields in one fixed order.
 */
using Microsoft.Xna.Framework;
using System.IO;

namespace SceneEdit.scene
{
    public class Keyframe
    {
        public string texture;
        public Vector3 loc;
        public float r;
        public float g;
        public float b;
        public float a;
        public float angle;
        public Vector2 scale;
        public float time;

        public bool tween;

        /// <summary>
        /// Defaults are opaque white, unit scale and depth 1, with no texture.
        /// </summary>
        public Keyframe()
        {
            texture = null;
            scale = new Vector2(1, 1);
            loc.Z = 1;

            a = r = g = b = 1;
        }

        internal void Write(BinaryWriter writer)
        {
            // A null texture goes out as "master", so Read never restores null. Every field after
            // it must keep the same order and type as in Read, or all later values shift.
            if (texture == null)
                writer.Write("master");
            else
                writer.Write(texture);
            writer.Write(loc.X);
            writer.Write(loc.Y);
            writer.Write(loc.Z);
            writer.Write(r);
            writer.Write(g);
            writer.Write(b);
            writer.Write(a);
            writer.Write(angle);
            writer.Write(scale.X);
            writer.Write(scale.Y);

            writer.Write(time);
            writer.Write(tween);
        }

        internal void Read(BinaryReader reader)
        {
            // ReadString expects the length-prefixed form that BinaryWriter.Write(string)
            // produced.
            texture = reader.ReadString();
            loc = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            r = reader.ReadSingle();
            g = reader.ReadSingle();
            b = reader.ReadSingle();
            a = reader.ReadSingle();
            angle = reader.ReadSingle();
            scale = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            time = reader.ReadSingle();
            tween = reader.ReadBoolean();
        }
    }
}
