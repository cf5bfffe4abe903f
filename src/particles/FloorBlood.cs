/*
 * A floor stain that lives for twenty units of time: Init places it at ground level and picks a
 * random variant, Update ages it faster as Game1.pMan.totalFloorBlood grows and scrolls it in
 * highway mode, and Draw fades, tints and scales it by type and creature. If Init's conditions
 * fail, the instance keeps whatever state it had before.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using SheetEdit.TextureSheet;

namespace CharlieWin.particles
{
    public class FloorBlood
    {
        public const int TYPE_NORMAL = 0;
        public const int TYPE_BRAINSMASH = 1;
        public const int TYPE_WALL_SPIKE = 2;

        public Vector2 loc;
        public float frame;
        public int idx;
        public bool exists;
        private int flags;
        private int creature;
        private int type;

        public void Init( Vector2 loc, int creature, int type )
        {
            // Nothing is set unless the creature is neither 11 nor 15 and either the type is a
            // wall spike or the map reports no collision at height 1000 above the point.
            if ( creature != 11 && creature != 15 && ( type == FloorBlood.TYPE_WALL_SPIKE || !Game1.Map().TestCol( new Vector3( loc.X, loc.Y, 1000.0f ) ) ) )
            {
                // Y is offset by the ground height at this spot so the stain is drawn at that
                // surface level.
                loc.Y -= Game1.Map().GetGround( new Vector3( loc.X, loc.Y, 0 ) );
                this.loc = loc;
                frame = 20.0f;
                exists = true;
                idx = Rand.GetRandomInt( 0, 9 );
                // Flags 1 and 2 select a horizontal or vertical flip in Draw; any other value
                // draws unflipped.
                flags = Rand.GetRandomInt( 0, 3 );
                this.creature = creature;
                // Blood setting 1 forces the creature 4 palette whatever the source creature was.
                if ( Game1.settings.bloodType == 1 )
                {
                    this.creature = 4;
                }
                this.type = type;
            }
        }

        public void Update()
        {
            // The first 0.2 of life always ages at the normal rate, so the grow-in in Draw is not
            // cut short when many stains exist.
            if ( frame > 19.8f )
            {
                frame -= Game1.frameTime;
            }
            else
            {
                frame -= Game1.frameTime;
                // Each threshold passed adds two more frame times, so with 25 stains one ages at 1
                // + 2 + 2 = 5 times the normal rate, and above 40 at 9 times.
                if ( Game1.pMan.totalFloorBlood > 10 )
                {
                    frame -= Game1.frameTime * 2;
                }
                if ( Game1.pMan.totalFloorBlood > 20 )
                {
                    frame -= Game1.frameTime * 2;
                }

                if ( Game1.pMan.totalFloorBlood > 30 )
                {
                    frame -= Game1.frameTime * 2;
                }

                if ( Game1.pMan.totalFloorBlood > 40 )
                {
                    frame -= Game1.frameTime * 2;
                }
            }

            // In highway mode stains drift left at the highway speed so they move with the
            // scrolling road.
            if ( Game1.map.specialModeMgr.IsHighway() )
            {
                loc.X -= Game1.frameTime * Game1.map.specialModeMgr.HighwaySpeed();
            }

            if ( frame <= 0 )
            {
                exists = false;
            }
        }

        public void Draw()
        {
            SpriteEffects flip = SpriteEffects.None;
            if ( flags == 1 )
            {
                flip = SpriteEffects.FlipHorizontally;
            }
            if ( flags == 2 )
            {
                flip = SpriteEffects.FlipVertically;
            }

            int texIndex = idx + 128;

            XTexture tex = Game1.drawMgr.GetSpritesTexture();

            float a = 1.0f;

            // Alpha rises from 0 to 1 over the first 0.1 and falls to 0 over the last 1; levelA
            // grows the normal stain over the first 0.2, e.g. frame 19.9 gives levelA (20 - 19.9)
            // * 5 = 0.5.
            if ( frame > 19.9f )
            {
                a = ( 20.0f - frame ) * 10.0f;
            }

            if ( frame < 1.0f )
            {
                a = frame;
            }

            float levelA = 1.0f;
            if ( frame > 19.8f )
            {
                levelA = ( 20.0f - frame ) * 5.0f;
            }

            // The default tint is teal; creatures 4, 2 and 15 override it.
            float r = 0.06f;
            float g = 0.5f;
            float b = 0.5f;
            switch ( creature )
            {
                case 4:
                    r = 0.7f;
                    g = 0.5f;
                    b = 0.7f;
                    break;
                case 2:
                    r = 0.50f;
                    g = 0.5f;
                    b = 0.5f;
                    break;
                case 15:
                    r = 0.1f;
                    g = 0.1f;
                    b = 0.1f;
                    break;
            }

            if ( type == FloorBlood.TYPE_BRAINSMASH )
            {
                texIndex = 137; //strokes
                // Scale is cannedDepth[0] doubled horizontally, and the origin is the cell origin
                // made relative to its source rectangle. Alpha is doubled, so stroke stains stay
                // fully opaque until frame falls to 0.5.
                SpriteTools.sprite.Draw( tex.GetTexture(), MapEdit.ScrollManager.GetScreenLoc( loc, 1.0f ), tex.cell[texIndex].srcRect, new Color( r, g, b, a * 2.0f ), 0.0f, tex.cell[texIndex].origin - new Vector2( tex.cell[texIndex].srcRect.X, tex.cell[texIndex].srcRect.Y ), MapEdit.ScrollManager.cannedDepth[0] * new Vector2( 2, 1 ) * 1.0f, flip, 1 );
            }
            else if ( type == FloorBlood.TYPE_WALL_SPIKE )
            {
                texIndex = 137; //strokes
                // Same stroke cell, turned a quarter turn so it lies along a wall.
                SpriteTools.sprite.Draw( tex.GetTexture(), MapEdit.ScrollManager.GetScreenLoc( loc, 1.0f ), tex.cell[texIndex].srcRect, new Color( r, g, b, a * 2.0f ), MathHelper.PiOver2, tex.cell[texIndex].origin - new Vector2( tex.cell[texIndex].srcRect.X, tex.cell[texIndex].srcRect.Y ), MapEdit.ScrollManager.cannedDepth[0] * new Vector2( 2, 1 ) * 1.0f, flip, 1 );
            }
            else
            {
                // Normal stains cap at 0.8 alpha and draw 1.15 times larger, scaled by levelA as
                // they grow in.
                float f = a * 1.0f;
                if ( f > 0.8f )
                {
                    f = 0.8f;
                }
                SpriteTools.sprite.Draw( tex.GetTexture(), MapEdit.ScrollManager.GetScreenLoc( loc, 1.0f ), tex.cell[texIndex].srcRect, new Color( r, g, b, f ), 0.0f, tex.cell[texIndex].origin - new Vector2( tex.cell[texIndex].srcRect.X, tex.cell[texIndex].srcRect.Y ), MapEdit.ScrollManager.cannedDepth[0] * new Vector2( 2, 1 ) * 1.15f * levelA, flip, 1 );
            }
        }
    }
}
