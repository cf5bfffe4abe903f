/*
 * A timed splat effect: Init starts a five-unit countdown, Update drains it by the frame time
 * until it expires, and Draw fades it in and out while stacking three tinted copies of sprite cell
 * 46.
 */
using Microsoft.Xna.Framework;
using SheetEdit;

namespace CharlieWin.particles
{
    public class CamSplat
    {
        public const int TYPE_BLOOD = 0;
        public const int TYPE_DIRT = 1;

        public float frame;
        public Vector2 loc;
        public int type;
        public int flags;
        public bool exists;

        public CamSplat()
        {
            exists = false;
        }

        public void Init( Vector2 loc, int type, int flags )
        {
            exists = true;
            this.loc = loc;
            this.type = type;
            frame = 5.0f;
            this.flags = flags;
        }

        public void Update()
        {
            frame -= Game1.frameTime;

            if ( frame < 0 )
            {
                exists = false;
            }
        }

        public void Draw()
        {
            float col = frame;

            // Brightness ramps from 0 to 1 over the first 0.1 of life, holds at 1 until frame
            // reaches 1, then equals the remaining frame; e.g. frame 4.95 gives (5 - 4.95) * 10 =
            // 0.5, halved below to 0.25.
            if ( frame > 4.9f )
            {
                col = ( 5.0f - frame ) * 10.0f;
            }
            else if ( frame > 1.0f )
            {
                col = 1.0f;
            }

            col *= 0.5f;

            // Only blood splats draw anything; other types run their countdown without being
            // drawn.
            if ( type == CamSplat.TYPE_BLOOD )
            {
                float r = 0.0f;
                float g = 0.0f;
                float b = 0.0f;

                // Flags choose the tint: 4 gives green, 2 leaves every channel at zero for black,
                // and 0 or any other value gives red.
                switch ( flags )
                {
                    case 0:
                        r = 0.4f;
                        break;
                    case 4:
                        g = 0.3f;
                        break;
                    case 2:
                        break;
                    default:
                        r = 0.4f;
                        break;
                }

                // Three layers: a wide faint base at a tenth of the tint, a half-size core, and a
                // brighter copy shifted 11 units up and left.
                Game1.drawMgr.GetSpritesTexture().Draw( loc, 46, new Vector2( 1, 1 ) * 0.9f, 0.0f, r * 0.1f, g * 0.1f, b * 0.1f, col * 0.2f );
                Game1.drawMgr.GetSpritesTexture().Draw( loc, 46, new Vector2( 1, 1 ) * 0.45f, 0.0f, r, g, b, col * 0.5f );
                Game1.drawMgr.GetSpritesTexture().Draw( loc + new Vector2( -11, -11 ), 46, new Vector2( 1, 1 ) * 0.45f, 0.0f, r * 1.8f, g * 1.8f, b * 1.8f, col * 0.4f );
            }
        }
    }
}
