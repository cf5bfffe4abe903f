/*
 * Splits glows into a floor list and a normal list, indexed by the GLOW_ constants. Add routes
 * each glow to a list by type. Draw either draws and clears both lists or only the list given by
 * idx.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MapEdit.glows
{
   public class GlowMgr
   {
      public const int GLOW_FLOOR = 0;
      public const int GLOW_NORMAL = 1;

      private GlowList[] list = new GlowList[] { new GlowList( GLOW_FLOOR ), new GlowList( GLOW_NORMAL ) };


      public void Draw(SheetEdit.TextureSheet.XTexture xt, Texture2D tex)
      {
         for (int i = 0; i < list.Length; i++)
            list[i].Draw(xt, tex);
      }

      /// <summary>
      /// type must be 0 or 1, or the array index throws.
      /// </summary>
      internal void Add( int type, Vector2 loc, float r, float g, float b, float size, float angle )
      {
         list[type].AddGlow( loc, r, g, b, size, angle );
      }

      /// <summary>
      /// An unrotated radial glow.
      /// </summary>
      internal void Add( int type, Vector2 loc, float r, float g, float b, float size )
      {
         list[type].AddGlow( loc, r, g, b, size, -1.0f );
      }

      internal void Draw(SheetEdit.TextureSheet.XTexture xt, Texture2D tex, int idx)
      {
         list[idx].Draw( xt, tex );
      }
   }
}
