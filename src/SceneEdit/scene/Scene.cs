/*
 * A named scene with a duration and a layer list, read and written as name, duration, layer count
 * and then each layer in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SceneEdit.scene
{
    public class Scene
    {
        public string name = "";
        public float duration;
        public float r;
        public float g;
        public float b;

        public List<scene.Layer> layer;

        public Scene()
        {
            layer = new List<Layer>();
        }

        /// <summary>
        /// Read replaces the layer list outright; r, g and b are not in the stream, so they keep
        /// their current values.
        /// </summary>
        internal void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            duration = reader.ReadSingle();
            layer = new List<Layer>();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                scene.Layer la = new Layer();
                la.Read(reader);
                layer.Add(la);
            }
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(duration);
            writer.Write(layer.Count);
            foreach (var item in layer)
                item.Write(writer);
        }
    }
}
