using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin;

namespace SceneEdit.scene
{
    /// <summary>
    /// Plays the menu's background video. The "cam" layer's keys are camera spots, one per menu
    /// level (see SceneCam); SetLev starts a blend from the current spot to the new one, and prog
    /// runs that blend from 0 to 1. Every other layer is a picture moved by its keys over
    /// video.time, and the "master" layer tints the scene (see SceneMaster).
    /// </summary>
    public class SceneMgr
    {
        public Video video;
        public int curScene;

        public int currentLev;
        public int nextLev;
        public float prog;

        Dictionary<string, Texture2D> textures;

        public SceneMgr()
        {
            video = new Video();
            textures = new Dictionary<string, Texture2D>();
        }

        /// <summary>
        /// Reads a Video file (Video.Read layout) and loads every picture its keys name, as the
        /// content "gfx/scene/" + texture.
        /// </summary>
        public void Read(string path, ContentManager content)
        {
            using (BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read)))
            {
                video.Read(reader);
            }
            curScene = 0;
            video.time = 0f;
            foreach (Scene scene in video.scenes)
            {
                foreach (Layer layer in scene.layer)
                {
                    if (layer.name == "cam" || layer.name == "master")
                        continue;
                    foreach (Keyframe key in layer.keyframe)
                    {
                        if (key.texture != null && !textures.ContainsKey(key.texture))
                            textures.Add(key.texture, content.Load<Texture2D>("gfx/scene/" + key.texture));
                    }
                }
            }
        }

        public void SetLev(int lev)
        {
            if (lev == nextLev)
                return;
            currentLev = nextLev;
            nextLev = lev;
            prog = 0f;
        }

        public void Update()
        {
            video.time += Game1.frameTime;
            if (currentLev != nextLev)
            {
                prog += Game1.frameTime;
                if (prog >= 1f)
                {
                    currentLev = nextLev;
                    prog = 0f;
                }
            }
            SceneMaster.Update(video, video.scenes[curScene]);
        }

        /// <summary>
        /// Draws the picture layers in list order, back first. A layer shows its latest key at or
        /// before video.time, blended toward the next key when that key is a tween. The whole view
        /// turns by the camera's rotation about the screen centre.
        /// </summary>
        public void Draw(GraphicsDevice device)
        {
            Scene scene = video.scenes[curScene];
            Vector2 centre = SceneScroll.screenSize / 2f;
            float cos = (float)Math.Cos(SceneCam.rotation);
            float sin = (float)Math.Sin(SceneCam.rotation);

            SpriteTools.BeginAlpha();
            for (int i = 0; i < scene.layer.Count; i++)
            {
                Layer lay = scene.layer[i];
                if (lay == null || lay.keyframe.Count == 0 || lay.name == "cam" || lay.name == "master")
                    continue;
                int k = 0;
                for (int j = 0; j < lay.keyframe.Count; j++)
                {
                    if (lay.keyframe[j].time <= video.time && lay.keyframe[j].time >= lay.keyframe[k].time)
                        k = j;
                }
                Keyframe key = lay.keyframe[k];
                if (key.texture == null || !textures.ContainsKey(key.texture))
                    continue;
                Vector3 loc = key.loc;
                Vector4 col = new Vector4(key.r, key.g, key.b, key.a);
                float angle = key.angle;
                Vector2 scale = key.scale;
                if (key.tween && k < lay.keyframe.Count - 1 && lay.keyframe[k + 1].time > key.time)
                {
                    Keyframe next = lay.keyframe[k + 1];
                    float p = MathHelper.Clamp((video.time - key.time) / (next.time - key.time), 0f, 1f);
                    loc += (next.loc - key.loc) * p;
                    col += (new Vector4(next.r, next.g, next.b, next.a) - col) * p;
                    angle += (next.angle - key.angle) * p;
                    scale += (next.scale - key.scale) * p;
                }

                Vector2 pos = SceneCam.GetScreenLoc(loc) - centre;
                pos = new Vector2(pos.X * cos - pos.Y * sin, pos.X * sin + pos.Y * cos) + centre;
                Texture2D tex = textures[key.texture];
                SpriteTools.sprite.Draw(tex, pos, null,
                    new Color(col.X * scene.r, col.Y * scene.g, col.Z * scene.b, col.W),
                    angle + SceneCam.rotation, new Vector2(tex.Width, tex.Height) / 2f,
                    scale * SceneScroll.GetSize(loc.Z), SpriteEffects.None, 1f);
            }
            SpriteTools.End();
        }
    }
}
