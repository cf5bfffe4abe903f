/*
 * Glow stores one colored glow sprite. GlowList is a per-frame buffer of up to 128 glows: AddGlow
 * fills it, fading or skipping glows near or beyond the screen edges, and Draw renders the glows
 * and empties it. A negative angle marks an unrotated radial glow drawn from a 512×512 texture
 * around its centre. A non-negative angle draws cell 127 of the texture sheet, rotated.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MapEdit.glows
{
   public class Glow
   {
      private Vector2 loc;
      private float r;
      private float g;
      private float b;
      private float size;
      private float angle;

      internal void Init( Vector2 loc, float r, float g, float b, float size )
      {
         this.loc = loc;
         this.r = r;
         this.g = g;
         this.b = b;
         this.size = size;
         angle = -1.0f;
      }

      internal void Init( Vector2 loc, float r, float g, float b, float size, float angle )
      {
         this.loc = loc;
         this.r = r;
         this.g = g;
         this.b = b;
         this.size = size;
         this.angle = angle;
         while ( angle < 0 )
         { angle += MathHelper.TwoPi; }
      }

      internal void Draw( SheetEdit.TextureSheet.XTexture xt, Texture2D tex, int type )
      {
         if ( angle < 0 )
         {
            // Lists whose type is not GLOW_NORMAL squash the sprite to 0.6 of its height.
            CharlieWin.SpriteTools.sprite.Draw( tex, loc, new Rectangle(0, 0, 512, 512), new Color( r, g, b , 1), 0,
               new Vector2( 256, 256), 
               size * new Vector2( 1, type == GlowMgr.GLOW_NORMAL ? 1 : 0.6f ), 
               SpriteEffects.None, 1);

         }
         else
         {
            // The cell's origin is converted from sheet coordinates to coordinates relative to its
            // source rectangle, and the sprite is drawn at double size.
            CharlieWin.SpriteTools.sprite.Draw(xt.GetTexture(), loc, xt.cell[127].srcRect, new Color( r, g, b, 1 ), angle, xt.cell[127].origin - new Vector2( xt.cell[127].srcRect.X, xt.cell[127].srcRect.Y ), size * new Vector2(2,2), SpriteEffects.None, 1);
         }
      }
   }

   public class GlowList
   {
      Glow[] glow;
      public int totalGlows;
      public int idx;

      public GlowList( int idx )
      {
         this.idx = idx;
         glow = new Glow[128];
         for( int i = 0; i < glow.Length; i++ )
            glow[ i ] = new Glow();
      }

      /// <summary>
      /// Unrotated glows must lie within size × 128 of the screen. Rotated glows skip that test.
      /// Beyond an edge, the colour is scaled down linearly: with size 1 and loc.X -64, c = 1 -
      /// 64/128 = 0.5. Rotated glows fade only horizontally.
      /// </summary>
      public void AddGlow( Vector2 loc, float r, float g, float b, float size, float angle )
      {
         float adj = size * 128;
         if ( angle >= 0 || ( loc.X + adj >= 0 && loc.Y + adj >= 0 && loc.X - adj <= ScrollManager.screenSize.X && loc.Y - adj <= ScrollManager.screenSize.Y ) )
         {
            float c = 1;

            if ( loc.X < 0 )
               c *= 1 - ( 0 - loc.X ) / adj;
            if ( loc.X > ScrollManager.screenSize.X )
               c *= 1 - ( loc.X - ScrollManager.screenSize.X ) / adj;

            if ( angle < 0 )
            {
               if ( loc.Y < 0 )
                  c *= 1 - ( 0 - loc.Y ) / adj;
               if ( loc.Y > ScrollManager.screenSize.Y )
                  c *= 1 - ( loc.Y - ScrollManager.screenSize.Y ) / adj;
            }

            if ( c < 0 )
               return;

            // Once 128 glows are queued, further glows are dropped until the next Draw.
            if ( totalGlows < glow.Length )
            {
               if ( angle < 0 )
                  glow[ totalGlows ].Init( loc, r * c, g * c, b * c, size );
               else
                  glow[ totalGlows ].Init( loc, r * c, g * c, b * c, size, angle );

               totalGlows++;
            }
         }
      }

      public void Draw( SheetEdit.TextureSheet.XTexture xt, Texture2D tex )
      {
         for( int i = 0; i < totalGlows; i++ )
            glow[ i ].Draw( xt, tex, idx);

         // Resetting the count means callers must add their glows again before each Draw.
         totalGlows = 0;
      }
   }
}
