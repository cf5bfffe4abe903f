using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit.TextureSheet;
using CharlieWin;
using CharlieWin.clothes;
using MapEdit;

namespace ClothesEdit.character
{
    /// <summary>
    /// A figure the map places that does not fight: shopkeepers, racks, inkers, props and wires.
    /// It plays one looping animation of its char def, drawn with its monster def's texture, and
    /// may carry one thing for sale (clothes, food, a misc item or a relic).
    /// </summary>
    public class Actor
    {
        public bool exists;
        public Vector3 loc;
        public int face;

        public MonsterEdit.monsters.MonsterDef mDef;
        xCharEdit.Character.CharDef cDef;
        public int texVar;

        public int anim;
        public int key;
        public float cFrame;

        /// <summary>
        /// Slot of the layer-0 seg this actor stands in, drawn among that layer's scenery at
        /// bLayer depth; -1 for actors sorted with the characters.
        /// </summary>
        public int bIdx;
        public float bLayer;

        /// <summary>
        /// Taken from the monster def's flags. The wire hazards use 5 and 7 unpowered, 6 and 8
        /// powered.
        /// </summary>
        public int actorFlag;
        public int ink;
        public int weapIdx;
        public bool buyer;

        public ClothesEdit.clothes.Clothes clothes;
        public FoodEdit.food.Food food;
        public int miscItem;
        public int relic;

        public void Init(Vector3 loc, MonsterEdit.monsters.MonsterDef mDef, xCharEdit.Character.CharDef cDef, int face, string anim, ClothesCatalog clothes, int bIdx)
        {
            this.loc = loc;
            this.mDef = mDef;
            this.cDef = cDef;
            this.face = face;
            this.bIdx = bIdx;
            texVar = mDef.GetNextTexVar();
            actorFlag = mDef.flags;
            bLayer = 0f;
            ink = -1;
            weapIdx = -1;
            buyer = false;
            this.clothes = null;
            food = null;
            miscItem = -1;
            relic = -1;
            this.anim = 0;
            key = 0;
            cFrame = 0f;
            exists = true;

            SetAnim(anim, clothes);
        }

        /// <summary>
        /// An anim name the def lacks keeps the current anim.
        /// </summary>
        public void SetAnim(string anim, ClothesCatalog clothes)
        {
            for (int i = 0; i < cDef.GetAnimationArray().Length; i++)
            {
                xCharEdit.Character.Animation a = cDef.GetAnimation(i);
                if (a != null && a.name == anim)
                {
                    this.anim = i;
                    key = 0;
                    cFrame = 0f;
                    return;
                }
            }
        }

        /// <summary>
        /// cFrame counts in 1/30 s units, like key durations; the anim loops unless a key sets another.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            xCharEdit.Character.Animation curAnim = cDef.GetAnimation(anim);
            if (curAnim == null || curAnim.keyFrame.Length == 0)
                return;
            if (key >= curAnim.keyFrame.Length)
                key = 0;
            if ((cFrame += Game1.frameTime * 30f) > curAnim.keyFrame[key].duration)
            {
                cFrame -= curAnim.keyFrame[key].duration;
                if (++key >= curAnim.keyFrame.Length)
                    key = 0;
                // A key's setanim ends the animation here as it does for fighters (the inker's
                // "ink" returns to idle, which CharInk waits for).
                foreach (CharlieWin.chars.script.ScriptCommand s in curAnim.keyFrame[key].scriptCommand)
                    if (s != null && s.command == CharlieWin.chars.script.ScriptCommandParser.COMMAND_SETANIM)
                    {
                        SetAnim(s.sParam, Game1.clothes);
                        return;
                    }
            }
        }

        /// <summary>
        /// Draws the current key's frame. Parts below 64 come from the monster texture; trigger
        /// and other parts are not drawn. Clothes on a rack are drawn over the same frame when a
        /// catalog is given.
        /// </summary>
        public void Draw(Dictionary<string, XTexture> textures, float brite, ClothesCatalog catalog)
        {
            xCharEdit.Character.Animation curAnim = cDef.GetAnimation(anim);
            if (curAnim == null || key >= curAnim.keyFrame.Length)
                return;
            int frameIdx = curAnim.keyFrame[key].frameRef;
            if (frameIdx < 0)
                frameIdx = 0;
            xCharEdit.Character.Frame frame = cDef.GetFrame(frameIdx);

            float scale = mDef.size / 100f * ScrollManager.GetSize(bLayer);
            Vector2 drawLoc = ScrollManager.GetScreenLoc(loc, bLayer);
            Color color = new Color(brite, brite, brite, 1f);

            // A texture a group change has unloaded (the old map still draws until the new one is
            // read) is skipped, as the loader's own draw skips one not yet loaded.
            if (textures.ContainsKey(mDef.tex[texVar]) && textures[mDef.tex[texVar]].IsContentLoaded())
            {
                XTexture xTex = textures[mDef.tex[texVar]];
                for (int i = 0; i < frame.parts; i++)
                {
                    if (frame.part[i].idx <= -1 || frame.part[i].idx >= 64)
                        continue;
                    float rotation = frame.part[i].rotation;
                    Vector2 position = frame.part[i].location * scale + drawLoc;
                    bool doFlip = frame.part[i].flip == face;
                    if (face == 1)
                    {
                        rotation = -rotation;
                        position.X -= frame.part[i].location.X * scale * 2f;
                    }
                    Rectangle dest = xTex.GetSpriteRect(frame.part[i].idx);
                    Vector2 origin = xTex.GetSpriteOrigin(frame.part[i].idx);
                    origin.X -= dest.X;
                    origin.Y -= dest.Y;
                    if (!doFlip)
                        origin.X = dest.Width - origin.X;
                    SpriteTools.sprite.Draw(xTex.GetTexture(), position, dest, color, rotation, origin,
                        frame.part[i].scaling * scale, doFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                }
            }

            if (clothes != null && catalog != null)
                GameClothesDraw.Draw(clothes, drawLoc, scale, frameIdx, face, textures, catalog);
        }

        /// <summary>
        /// A flat translucent shadow on the floor under the actor.
        /// </summary>
        public void DrawGroundShadow()
        {
            XTexture tex = Game1.drawMgr.GetSpritesTexture();
            Rectangle r = tex.GetSpriteRect(46);
            Vector2 p = tex.GetSpriteOrigin(46);
            p.X -= r.X;
            p.Y -= r.Y;
            SpriteTools.sprite.Draw(tex.GetTexture(), ScrollManager.GetScreenLoc(new Vector3(loc.X, loc.Y, Game1.Map().GetGround(loc)), bLayer), r,
                new Color(0, 0, 0, 0.4f), 0, p, ScrollManager.GetSize(bLayer) * new Vector2(1, 0.5f), SpriteEffects.None, 1);
        }
    }
}
