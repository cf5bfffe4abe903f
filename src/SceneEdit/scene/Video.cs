/*
 * Holds the scenes of a video together with its duration and playback time. Write stores the
 * duration, the scene count and each scene, and Read replaces the list from that layout. Append
 * reads the same layout but keeps the current duration and adds the scenes to the existing list.
 * time and playing are not saved.
 */
using System.Collections.Generic;
using System.IO;

using Scene = SceneEdit.scene.Scene;

namespace SceneEdit.scene {

    public class Video {
        public List<Scene> scenes;
        public float duration;

        public float time;
        public bool playing;

        public Video() {
            scenes = new List<Scene>();
        }
        internal void Write(BinaryWriter writer) {
            writer.Write(duration);
            writer.Write(scenes.Count);
            for(int i = 0; i < scenes.Count; i++) {
                scenes[i].Write(writer);
            }
        }
        internal void Read(BinaryReader reader) {
            duration = reader.ReadSingle();
            int b = reader.ReadInt32();
            scenes = new List<Scene>();
            for(int i = 0; i < b; i++) {
                Scene scene = new Scene();
                scene.Read(reader);
                scenes.Add(scene);
            }
        }
        internal void Append(BinaryReader reader) {
            // The duration is read only to advance the stream and is then discarded.
            reader.ReadSingle();
            int b = reader.ReadInt32();
            for(int i = 0; i < b; i++) {
                Scene scene = new Scene();
                scene.Read(reader);
                scenes.Add(scene);
            }
        }
    }
}
