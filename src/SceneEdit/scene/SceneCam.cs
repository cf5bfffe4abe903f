/*
 * Drives a static scene camera from the first non-null layer named "cam" that has keyframes. The
 * camera's position and angle are interpolated between the keys for the scene manager's current
 * and next levels. They then get a sine and cosine sway, a menu-selection offset and look-stick
 * input from four controllers, and finally the camera either snaps or eases toward the result. The
 * result is published as SceneScroll scroll and zoom, with location.Z used as zoom. The shorter
 * overloads default to no smoothing, rotSpeed 1 and a zero delta.
 */
using CharlieWin;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;

using Keyframe = SceneEdit.scene.Keyframe;
using Layer = SceneEdit.scene.Layer;
using Scene = SceneEdit.scene.Scene;

namespace SceneEdit.scene {
    public class SceneCam {
        /// <summary>
        /// Shared camera state; with smoothing it carries over from the previous call.
        /// </summary>
        public static Vector3 location;
        public static float rotation;

        public static Vector2 GetScreenLoc(Vector3 loc) {
            return SceneScroll.GetScreenLoc(loc);
        }
        internal static void Update(Video video, Scene scene, float frameTime) {
            Update(video, scene, false, frameTime);
        }
        internal static void Update(Video video, Scene scene, bool smooth, float frameTime) {
            Update(video, scene, smooth, frameTime, 1, new Vector4());
        }
        internal static void Update(Video video, Scene scene, bool smooth, float frameTime, float rotSpeed, Vector4 delta) {
            // Without smoothing the camera resets first. If no cam layer exists it stays at this
            // reset, and SceneScroll is left unchanged.
            if(!smooth) {
                location = new Vector3(0, 0, 1);
                rotation = 0;
            }

            for(int i = 0; i < scene.layer.Count; i++) {
                Layer lay = scene.layer[i];
                if(lay == null || !(lay.name == "cam" && lay.keyframe.Count > 0))
                    continue;
                Keyframe next = lay.GetKey(Game1.sceneMgr.nextLev);
                Keyframe cur = lay.GetKey(Game1.sceneMgr.currentLev);
                Vector3 loc = cur.loc;
                Vector2 scale = cur.scale;
                float angle = cur.angle;
                // Linear blend by prog: a prog of 0.25 moves a quarter of the way from the current
                // level's key to the next level's key. Scale is read but not applied.
                loc = cur.loc + (next.loc - cur.loc) * Game1.sceneMgr.prog;
                angle = cur.angle + (next.angle - cur.angle) * Game1.sceneMgr.prog;

                loc.X += (float)Math.Cos(Game1.menu.sceneFrame) * 2;
                loc.Z += (float)Math.Cos(Game1.menu.sceneFrame / 2) * 0.05f;
                angle += (float)Math.Sin(Game1.menu.sceneFrame / 2.0f) * 0.01f;
                // Menu level 8 gets no vertical offset. Otherwise each selection step shifts 8
                // units, so selected 1 gives 0 and selected 3 gives 16.
                if(Game1.menu.curLev != 8) {
                    loc.Y += ((float)Game1.menu.level[Game1.menu.curLev].selected) * 8 - (1 * 8);
                }

                // Look-stick input from controllers 0 to 3 is summed, so several pads push the
                // camera together.
                for(int j = 0; j < 4; j++) {
                    Vector2 loco = melvelinPort.GetInputStick(j, melvelinPort.InputAction.Look);
                    loc.Z += loco.Y * 0.1f;
                    angle -= loco.X * 0.1f;
                    loc.X += loco.X * 0.7f;
                }

                if(smooth) {
                    // Easing fraction per frame, capped at 1 so a long frame snaps instead of
                    // overshooting. Example: a frameTime of 0.05 closes half the gap.
                    float delta2 = frameTime * 10;
                    if(delta2 > 1)
                        delta2 = 1;
                    // Below rotSpeed 1, the delta offset is added to the target and position eases
                    // at the slower frameTime rate.
                    if(rotSpeed < 1) {
                        loc += new Vector3(delta.X, delta.Y, delta.Z);
                        location += (loc - location) * frameTime;
                    } else {
                        location += (loc - location) * delta2;
                    }
                    // The angle gap is pulled into the range -3.14 to 3.14 in steps of 3.14 before
                    // easing.
                    float d = angle - rotation;
                    while(d > 3.14f) {
                        d -= 3.14f;
                    }
                    while(d < -3.14f) {
                        d += 3.14f;
                    }
                    if(rotSpeed < 1) {
                        d += delta.W;
                    }
                    rotation += d * delta2;
                } else {
                    location = loc;
                    rotation = angle;
                }
                SceneScroll.scroll = new Vector2(location.X, location.Y);
                SceneScroll.zoom = location.Z;

                // Only the first matching cam layer is used.
                break;
            }
        }
    }
}
