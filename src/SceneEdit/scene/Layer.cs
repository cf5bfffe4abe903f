/*
 * A named layer owning an ordered keyframe list, with GetKey picking one keyframe for a time step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SceneEdit.scene
{
    public class Layer
    {
        public string name = "";
        public List<Keyframe> keyframe;

        public Layer()
        {
            keyframe = new List<Keyframe>();
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(keyframe.Count);
            foreach (var item in keyframe)
                item.Write(writer);
        }

        internal Keyframe GetKey(int time)
        {
            // Steps are 5 time units apart: step 2 is 10, which matches a key whose time lies
            // strictly between 9.9 and 10.1, and the first such key in list order wins.
            float realTime = time * 5;

            foreach (var item in keyframe)
            {
                if (item.time > realTime - .1f && item.time < realTime + .1f)
                    return item;
            }
            // With no match, a step above 0 takes the second key if there are two or more;
            // otherwise the first key is used, and an empty list gives null.
            if (time > 0 && keyframe.Count > 1)
                return keyframe[1];
            else if (keyframe.Count > 0)
                return keyframe[0];

            return null;
        }

        internal void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            int count = reader.ReadInt32();
            keyframe = new List<Keyframe>();
            for (int i = 0; i < count; i++)
            {
                Keyframe key = new Keyframe();
                key.Read(reader);
                keyframe.Add(key);
            }
        }
    }
}
