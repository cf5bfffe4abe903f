/*
 * Sets the scene's colour tint from the first non-null layer named "master" that has keyframes. It
 * holds a key's r, g and b and blends linearly toward the following key as video.time advances;
 * with no such layer the tint stays white.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Keyframe = SceneEdit.scene.Keyframe;
using Layer = SceneEdit.scene.Layer;
using Scene = SceneEdit.scene.Scene;

namespace SceneEdit.scene {
    internal class SceneMaster {

        internal static void Update(Video video, Scene scene) {
            scene.r = scene.b = scene.g = 1;
            for(int i = 0; i < scene.layer.Count; i++) {
                Layer lay = scene.layer[i];
                if(lay == null || !(lay.name == "master" && lay.keyframe.Count > 0))
                    continue;
                int key = 0;
                float t = 0;
                // Picks the latest key whose time is at or before video.time. t starts at 0 with a
                // strict comparison, so a key at time 0 is only chosen through the default index
                // 0.
                for(int j = 0; j < lay.keyframe.Count; j++) {
                    Keyframe key2 = lay.keyframe[j];
                    if(key2.time <= video.time && key2.time > t) {
                        key = j;
                        t = key2.time;
                    }
                }
                Keyframe key3 = lay.keyframe[key];
                scene.r = key3.r;
                scene.g = key3.g;
                scene.b = key3.b;
                bool tween = key3.tween;
                // Blends toward the next key in list order: key times 2 and 4 with r values 0 and
                // 1 give r 0.5 at video.time 3. The last key is held.
                if(key < lay.keyframe.Count - 1) {
                    Keyframe key4 = lay.keyframe[key + 1];
                    float progress = (video.time - key3.time) / (key4.time - key3.time);
                    scene.r = key3.r + (key4.r - key3.r) * progress;
                    scene.g = key3.g + (key4.g - key3.g) * progress;
                    scene.b = key3.b + (key4.b - key3.b) * progress;
                }
                break;
            }
        }
    }
}
