/*
 * Animates and moves one drawn figure built from a CharDef's key-framed parts and a MonsterDef's
 * texture variant. Init fills the object, marks it existing and picks the animation by name.
 * Update steps the key frame and, for the two running types, slides the figure along X until it
 * leaves the map, then clears exists. Draw resolves the current frame, plus the next one for
 * lerped keys, and DrawCharacter places each part through ScrollManager, using the layer for both
 * screen position and size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CharlieWin.character.fore
{
    public class ForeChar
    {
        xCharEdit.Character.CharDef cDef;
        MonsterEdit.monsters.MonsterDef mDef;
        int texVar;
        /// <summary>
        /// Base draw scale, multiplied in DrawCharacter by ScrollManager.GetSize(layer).
        /// </summary>
        float scale = .71f;
        float layer = -6;
        public int ID;

        const int FACE_LEFT = 0;
        const int FACE_RIGHT= 1;

        public Vector3 loc;

        int key;
        int face;
        /// <summary>
        /// Time spent in the current key frame, counted as frameTime × 30, the same unit as a key
        /// frame's duration.
        /// </summary>
        float cFrame;
        int anim;
        public int type = 0;
        public const int TYPE_STAND = 0;
        public const int TYPE_RUN_LEFT = 1;
        public const int TYPE_RUN_RIGHT = 2;
        public const int TYPE_MAP = 3;
        public bool exists;
        float speed;

        public ForeChar(int ID) {
            this.ID = ID;
            exists = false;
        }

        public void Init(Vector3 loc, string anim, int type, int face, float layer, xCharEdit.Character.CharDef cDef, MonsterEdit.monsters.MonsterDef mDef, int texVar, float speed) {
            this.loc = loc;
            this.layer = layer;
            this.cDef = cDef;
            this.mDef = mDef;
            this.texVar = texVar;

            this.type = type;
            this.face = face;
            this.speed = speed;

            exists = true;

            SetAnim(anim);
        }
         
        public void Update(GameTime gameTime) {
            xCharEdit.Character.Animation curAnim = cDef.GetAnimation(anim);

			// Advances at most one key per update even if cFrame overshoots by more than a whole
			// duration, and the remainder carries over. E.g. with duration 2 and cFrame reaching
			// 2.5, the key moves on and cFrame becomes 0.5; past the last key it wraps to 0.
			if ((cFrame += Game1.frameTime * 30f) > curAnim.keyFrame[key].duration) {
                cFrame -= curAnim.keyFrame[key].duration;
                if (++key >= curAnim.getKeyFrameArray().Length) {
                    key = 0;
                }
            }

            // A negative frameRef ends the loop early by jumping back to key 0, while cFrame is
            // kept.
            if (curAnim.keyFrame[key].frameRef < 0) {
                key = 0;
            }
            switch (type) {
                case TYPE_RUN_LEFT:
                    loc.X -= Game1.frameTime * speed;
                    if (loc.X < 0) {
                        exists = false;
                    }
                    break;
                case TYPE_RUN_RIGHT:
                    loc.X += Game1.frameTime * speed;
                    // The map is xSize widths of 1280 units. The figure is dropped once it passes
                    // that on the right, or passes 0 on the left.
                    if (loc.X > Game1.Map().xSize * 1280f) {
                        exists = false;
                    }
                    break;
            }
        }

        public void SetAnim(string anim) {
            // Linear search by name over the def's animations, skipping null slots. If no name
            // matches, anim, key and cFrame stay as they were.
            for (int i = 0; i < cDef.GetAnimationArray().Length; i++) {
                xCharEdit.Character.Animation a = cDef.GetAnimation(i);
                if(a!=null){
                if (a.name == anim) {
                    this.anim = i;
                    key = 0;
                    cFrame = 0;
                    return;
                }
                }
            }
        }

        public void Draw(Dictionary<string, SheetEdit.TextureSheet.XTexture> textures, float brite) {
            // Any exception while resolving or drawing the frame is caught, and the figure is
            // skipped for this frame.
            try {
                int frm = 0;
                if (cDef.GetAnimation(anim).keyFrame[key].lerp) {
                    frm = cDef.GetAnimation(anim).keyFrame[key].frameRef;
                    if (frm < 0) frm = 0;
                    // The next key wraps to 0, so the last lerped key blends into the first. Its
                    // frameRef is passed even if negative, and DrawCharacter blends only when it
                    // is 0 or more.
                    int next = key + 1;
                    if (next >= cDef.GetAnimation(anim).keyFrame.Length) {
                        next = 0;
                    }
                    DrawCharacter(frm, cDef.GetAnimation(anim).keyFrame[next].frameRef, textures, brite);
                } else {
                    frm = cDef.GetAnimation(anim).keyFrame[key].frameRef;
                    if (frm < 0) frm = 0;
                    DrawCharacter(frm, -1, textures, brite);
                }
            } catch (Exception) {

            }
        }

        public void DrawCharacter(int frameIdx, int next, Dictionary<string, SheetEdit.TextureSheet.XTexture> textures, float brite) {
            if (cDef == null) return;
            xCharEdit.Character.Frame frm = cDef.GetFrame(frameIdx);
            float bright = 1f;
            // elFace is the opposite of face, so a face of 0 draws with the right-facing rules.
            int elFace = 1 - face;
            float scl = scale;
            scl = scale * MapEdit.ScrollManager.GetSize(layer);
            Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(loc,layer);
            for (int i = 0; i < frm.GetPartArray().Length; i++) {
                if (frm.part[i].idx <= -1 ) continue;
                float rotation = frm.part[i].rotation;
                // NaN locations are zeroed in the def's shared frame data, not just locally, so
                // the zero persists for later draws.
                if (float.IsNaN(frm.part[i].location.X)) frm.part[i].location.X = 0;
                if (float.IsNaN(frm.part[i].location.Y)) frm.part[i].location.Y = 0;
                Vector2 elPos = frm.part[i].location;
                Vector2 position = elPos * scl + screenLoc;
                Vector2 scaling = frm.part[i].scaling * scl;
                bool flipit = false;
                // A part is flipped when its own facing differs from the draw facing.
                if ((elFace == FACE_RIGHT && frm.part[i].flip == FACE_LEFT) || (elFace == FACE_LEFT && frm.part[i].flip == FACE_RIGHT)) flipit = true;
                if (elFace == FACE_LEFT) {
                    rotation = -rotation;
                    // Mirrors the part about the character's origin: subtracting 2·x·scl turns +x
                    // into -x, e.g. x of 10 at scale 0.71 moves from +7.1 to -7.1.
                    position.X -= elPos.X * scl * 2f;
                }
                if (next > -1) {
                    xCharEdit.Character.Frame nextFrm = cDef.GetFrame(next);
                    if (xCharEdit.Character.Frame.CanLerp(frm, nextFrm, i)) {
                        xCharEdit.Character.Animation curAnim = cDef.GetAnimation(anim);
                        // Fraction of the current key that has elapsed, from 0 at its start to 1
                        // at its end, used to blend position, rotation and scale toward the next
                        // frame.
                        float lerp = cFrame / curAnim.keyFrame[key].duration;
                        Vector2 loc = frm.part[i].location;
                        Vector2 loc2 = nextFrm.part[i].location;
                        float r1 = frm.part[i].rotation;
                        float r2 = nextFrm.part[i].rotation;
                        if (elFace == FACE_LEFT) {
                            r1 = -r1;
                            r2 = -r2;
                            loc.X -= frm.part[i].location.X * 2f;
                            loc2.X -= nextFrm.part[i].location.X * 2f;
                        }
                        position = xCharEdit.Character.Frame.LerpLoc(loc, loc2, lerp) * scl + screenLoc;
                        rotation = xCharEdit.Character.Frame.LerpRotation(r1, r2, lerp);
                        scaling = xCharEdit.Character.Frame.LerpScale(frm.part[i].scaling, nextFrm.part[i].scaling, lerp) * scl;
                    }
                }
                Color color = new Color(brite, brite, brite, bright);
                Microsoft.Xna.Framework.Graphics.Texture2D partTex = null;
                Rectangle spriteRect = new Rectangle();
                Vector2 spriteOrigin = new Vector2();
                // bright is always 1 here, so the test passes only for idx below 1000. Indexes 64
                // to 255 get no texture and draw nothing. Indexes 0 to 63 pick that sprite, and
                // indexes from 256 pick idx minus 256, e.g. 260 uses sprite 4. A texture key
                // missing from the dictionary also draws nothing.
                if (frm.part[i].idx < 1000 || bright < 1f) {
                    if (frm.part[i].idx >= 64 && frm.part[i].idx < 256) {
                        partTex = null;
                        if (frm.part[i].idx >= 192) {
                            partTex = null;
                        }
                    } else if (textures.ContainsKey(mDef.tex[texVar])) {
                        partTex = textures[mDef.tex[texVar]].GetTexture();
                        spriteRect = textures[mDef.tex[texVar]].GetSpriteRect(frm.part[i].idx < 64 ? frm.part[i].idx : frm.part[i].idx - 256);
                        spriteOrigin = textures[mDef.tex[texVar]].GetSpriteOrigin(frm.part[i].idx < 64 ? frm.part[i].idx : frm.part[i].idx - 256);
                        // The origin is made relative to the sprite rectangle. Unflipped parts
                        // mirror it across the width because they are drawn with FlipHorizontally
                        // below.
                        spriteOrigin.X -= spriteRect.X;
                        spriteOrigin.Y -= spriteRect.Y;
                        if (!flipit) spriteOrigin.X = spriteRect.Width - spriteOrigin.X;
                    } else {
                        partTex = null;
                    }
                    if (partTex != null) {
                        SpriteTools.sprite.Draw(partTex, position, spriteRect, color, rotation, spriteOrigin, scaling, flipit ? Microsoft.Xna.Framework.Graphics.SpriteEffects.None : Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, 1f);
                    }
                }
            }
        }



    }
}
