/*
 * Builds and draws a per-frame list of scene objects ordered by Y, so objects with larger Y are
 * drawn later, over smaller ones. CreateList gathers characters, particles, smashables, loot, body
 * parts, map segments and actors into a fixed pool. AddObj keeps an index list sorted by Y with an
 * insertion step. Draw walks that list calling each object's own draw, switching blend mode only
 * when an object needs a different one. DrawMotionBlur reuses the same list for characters alone,
 * so CreateList has to run before either draw method each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit.TextureSheet;
using System;

namespace CharlieWin.draw
{
    public class DrawMgr
    {
        /// <summary>
        /// drawObj holds entries in insertion order, and list holds indexes into drawObj sorted by
        /// ascending y. Both are capped at MAX_OBJECTS, and totalObjs counts the entries in use.
        /// </summary>
        private DrawObj[] drawObj= new DrawObj[MAX_OBJECTS];
        private int[] list= new int[MAX_OBJECTS];

        private const int MAX_OBJECTS = 4096;

        int totalObjs;

        /// <summary>
        /// Blend mode of the open batch: 1 additive, 3 subtractive, anything else alpha.
        /// </summary>
        int drawType;

        XTexture spritesTex;
        XTexture smashbitsTex;
        XTexture weaponsTex;
        XTexture weaponGoreTex;
        XTexture smashablesTex;
        XTexture smashables2Tex;

        /// <summary>
        /// Reads from Game1.textures, so it must run after those are loaded; it also flags the
        /// sprites sheet with isSpritesTexture.
        /// </summary>
        public void InitTextures()
        {
            spritesTex = Game1.textures["sprites"];
            spritesTex.isSpritesTexture = true;
            smashbitsTex = Game1.textures["smashbits"];
            weaponsTex = Game1.textures["weapons"];
            weaponGoreTex = Game1.textures["weapongore"];
            smashablesTex = Game1.textures["smashables"];
            smashables2Tex = Game1.textures["smashables2"];
        }

        public XTexture GetSpritesTexture()
        {
            return spritesTex;
        }

        public XTexture GetSmashbitsTexture()
        {
            return smashbitsTex;
        }

        public XTexture GetSmashablesTexture()
        {
            return smashablesTex;
        }

        public XTexture GetSmashables2Texture()
        {
            return smashables2Tex;
        }

        public XTexture GetWeaponsTexture()
        {
            return weaponsTex;
        }

        public XTexture GetWeaponGoreTexture()
        {
            return weaponGoreTex;
        }

        public static bool drawBlack = true;

        /// <summary>
        /// Rebuilds from scratch on each call by resetting totalObjs; old drawObj slots are
        /// overwritten, not cleared.
        /// </summary>
        public void CreateList()
        {
            totalObjs = 0;
            bool incline = false;
            if (Game1.map != null)
            {
                incline = Game1.map.specialModeMgr.IsIncline();
            }

            // An exception stops the gathering but is swallowed, so whatever was added before it
            // is still drawn this frame.
            try
            {
                int firstChar = 0;
                // Under the plus-four focus mode the first four characters are left out.
                if (Game1.map != null && Game1.map.specialModeMgr.IsPlusFourCharFocus())
                {
                    firstChar += 4;
                }

                for (int i = firstChar; i < Game1.character.Length; i++)
                {
                    if (Game1.character[i].exists)
                    {
                        // On an incline the sort key is shifted by InclineDifY at the character's
                        // X, so depth follows the slope rather than raw Y.
                        if (incline)
                        {
                            AddObj(DrawObj.TYPE_CHARACTER, i, Game1.character[i].loc.Y+Game1.map.specialModeMgr.InclineDifY(Game1.character[i].loc.X));
                        }
                        else
                        {
                            AddObj(DrawObj.TYPE_CHARACTER, i, Game1.character[i].loc.Y);
                        }
                    }
                }

                for (int i = 0; i < Game1.pMan.particle.Length; i++)
                {
                    if (Game1.pMan.particle[i].exists)
                    {
                        AddObj(DrawObj.TYPE_PARTICLE, i,Game1.pMan.particle[i].loc.Y);
                    }
                }

                for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                {
                    // Smashables are listed only when they exist, are not carried (carried < 0)
                    // and pass CheckInScreen.
                    if (Game1.sMan.smashable[i].exists && Game1.sMan.smashable[i].carried<0 &&Game1.sMan.smashable[i].CheckInScreen())
                    {
                        AddObj(DrawObj.TYPE_SMASHABLE, i, Game1.sMan.smashable[i].GetY());
                    }
                }

                for (int i = 0; i < Game1.lootMgr.loot.Length; i++)
                {
                    if (Game1.lootMgr.loot[i].exists)
                    {
                        AddObj(DrawObj.TYPE_LOOT, i,Game1.lootMgr.loot[i].loc.Y);
                    }
                }
                
                for (int i = 0; i < Game1.pMan.bodyPartMgr.bodyPart.Length; i++)
                {
                    if (Game1.pMan.bodyPartMgr.bodyPart[i].exists&& !Game1.pMan.bodyPartMgr.bodyPart[i].carried)
                    {
                        AddObj(DrawObj.TYPE_BODYPART, i, Game1.pMan.bodyPartMgr.bodyPart[i].loc.Y);
                    }
                }

                if (Game1.map != null)
                {
                    for (int i = 0; i < Game1.Map().layer[1].seg.Length; i++)
                    {
                        // Only layer 1 segments with cVec.Y > 0 are depth-sorted with the objects.
                        if (Game1.Map().layer[1].seg[i] != null && Game1.Map().layer[1].seg[i].cVec.Y > 0f)
                        {
                            AddObj(DrawObj.TYPE_MAP, i, Game1.Map().layer[1].seg[i].loc.Y);
                        }
                    }
                    if (Game1.map.transMgr.GetDrawOther())
                    {
                        // This is the other of two maps: map[1] when curMap is 0, map[0] when it
                        // is 1. It is listed only while transMgr.GetDrawOther() holds.
                        MapEdit.map.Map m = Game1.map.map[1 - Game1.map.curMap];
                        if (m != null)
                        {
                            for (int i = 0; i < m.layer[1].seg.Length; i++)
                            {
                                if (m.layer[1].seg[i] != null && m.layer[1].seg[i].cVec.Y > 0f)
                                {
                                    AddObj(DrawObj.TYPE_OTHERMAP, i, m.layer[1].seg[i].loc.Y);
                                }
                            }
                        }
                    }
                }

                for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
                {
                    // Actors with bIdx of 0 or more are left out.
                    if (Game1.actorMgr.actor[i].exists && Game1.actorMgr.actor[i].bIdx < 0)
                    {
                        AddObj(DrawObj.TYPE_ACTOR, i, Game1.actorMgr.actor[i].loc.Y);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void AddObj(int type, int idx, float y)
        {
            // Once MAX_OBJECTS entries exist, further objects are dropped without notice.
            if (totalObjs >= drawObj.Length)
            {
                return;
            }

            int outIdx = totalObjs; 
            drawObj[outIdx].Set(type, idx, y);
            bool found =false;
            // Finds the first listed entry with a strictly larger y, shifts the tail right by one
            // and inserts there, so equal y keeps insertion order. Example: with y values 10 and
            // 30, adding 20 moves 30 to slot 2 and puts 20 in slot 1; a second 20 lands after the
            // first.
            for (int i = 0; i < totalObjs; i++)
            {
                if (drawObj[list[i]].y > y)
                {
                    found = true;
                    for (int j = totalObjs; j > i; j--)
                    {
                        list[j] = list[j - 1];
                    }
                    list[i] = outIdx;
                    break;
                }
            }
            // No larger y was found, so the new entry goes at the end.
            if (!found)
            {
                list[totalObjs] = outIdx;
            }

            totalObjs++;
        }

        /// <summary>
        /// Expects the caller to have an alpha batch open, since drawType is reset to 0 without
        /// beginning one and the first mode change ends the current batch. It finishes back in mode
        /// 0 so the caller can end that batch.
        /// </summary>
        internal void Draw(int particleDraw)
        {
            drawType = 0;
            float a = 1f;

            for (int i = 0; i < totalObjs; i++)
            {
              
                int index = drawObj[list[i]].idx;
                switch (drawObj[list[i]].type)
                {
                    case DrawObj.TYPE_CHARACTER:
                        SetDrawType(0);
                        Game1.character[index].Draw(a);
                        break;
                    case DrawObj.TYPE_PARTICLE: 
                        // Particles are the only type that picks its own mode, from their draw
                        // field; consecutive particles with the same mode share one batch.
                        SetDrawType(Game1.pMan.particle[index].draw);
                        Game1.pMan.particle[index].Draw(a);
                        break;
                    case DrawObj.TYPE_SMASHABLE: 
                        SetDrawType(0);
                        Game1.sMan.smashable[index].Draw(a);
                        break;
                    case DrawObj.TYPE_MAP: 
                        SetDrawType(0);
                        Game1.map.DrawSeg(Game1.textures, index, a );  
                        break;
                    case DrawObj.TYPE_OTHERMAP:
                        SetDrawType(0);
                        Game1.map.DrawOtherSeg(Game1.textures, index, a);
                        break;
                    case DrawObj.TYPE_BODYPART: 
                        SetDrawType(0);
                        Game1.pMan.bodyPartMgr.DrawBodyPart(index, a);
                        break;
                    case DrawObj.TYPE_ACTOR: 
                        SetDrawType(0);
                        Game1.actorMgr.actor[index].Draw(Game1.textures, a,Game1.clothes); 
                        break;
                    case DrawObj.TYPE_LOOT: 
                        SetDrawType(0);
                        Game1.lootMgr.loot[index].Draw(); 
                        break;
                }
            }

            SetDrawType(0);
        }

        /// <summary>
        /// Entry of the draw list: the object kind, its index in that kind's array, and its sort
        /// key.
        /// </summary>
        private struct DrawObj
        {
            public const int TYPE_CHARACTER = 0;
            public const int TYPE_PARTICLE = 1;
            public const int TYPE_SMASHABLE = 2;
            public const int TYPE_MAP = 3;
            public const int TYPE_ACTOR = 4;
            public const int TYPE_OTHERMAP = 5;
            public const int TYPE_LOOT=6;
            public const int TYPE_BODYPART = 7;

            public int type;
            public int idx;
            public float y;

            public void Set(int type, int idx, float y)
            {
                this.type = type;
                this.idx = idx;
                this.y = y;
            }
        }

        /// <summary>
        /// Ends and restarts the batch only when the mode changes. Values other than 1 and 3 begin
        /// an alpha batch but are still stored, so moving from such a value to 0 restarts the
        /// batch.
        /// </summary>
        private void SetDrawType(int type)
        {
            if (type != drawType)
            {
                drawType = type;
                SpriteTools.End();

                switch (drawType)
                {
                    case 1:
                        SpriteTools.BeginAdditive();
                        break;
                    case 0:
                        SpriteTools.BeginAlpha();
                        break;
                    case 3:
                        SpriteTools.BeginSubtractive();
                        break;
                    default:
                        SpriteTools.BeginAlpha();
                        break;
                }
            }
        }

        /// <summary>
        /// Each listed character gets its own batch because r and g differ per character. They hold
        /// 0.5 minus a hundredth of each motionBlur component, e.g. motionBlur.X of 20 gives r =
        /// 0.3.
        /// </summary>
        internal void DrawMotionBlur(Effect solidEffect)
        {
            for (int i = 0; i < totalObjs; i++)
            {
                int index = drawObj[list[i]].idx;
                if (drawObj[list[i]].type == DrawObj.TYPE_CHARACTER)
                {
                    solidEffect.Parameters["r"].SetValue(0.5f - Game1.character[index].draw.motionBlur.X * 0.01f);
                    solidEffect.Parameters["g"].SetValue(0.5f - Game1.character[index].draw.motionBlur.Y * 0.01f);
                    SpriteTools.BeginAlpha(solidEffect);
                    Game1.character[index].Draw(-1f);
                    SpriteTools.End();
                }
            }
        }
    }
}
