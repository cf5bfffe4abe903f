/*
 * Draws a full-screen map background chosen by index, loading each texture from content on first
 * use and keeping it in catalog. A camera brightness effect in slot 5 can dim the background and
 * lay a row of animated sprites over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace CharlieWin.map.back
{
	public class MapBack
	{
		public const int BACK_WOODS = 0;
		public const int BACK_SUNRISE = 1;
		public const int BACK_DAY = 2;
		public const int BACK_AGUA = 3;
		public const int BACK_BONES = 4;
		public const int BACK_MOUNTAIN = 5;
		public const int BACK_CITY = 6;

		public Texture2D[] catalog;
		private ContentManager Content;
		/// <summary>
		/// Sizes catalog only at construction; Draw accepts indices 0 to TOTAL - 1.
		/// </summary>
		public int TOTAL = 7;

		public MapBack(ContentManager Content)
		{
			catalog = new Texture2D[TOTAL];
			this.Content = Content;
		}

		public void Draw(int idx, float brite = 1f)
		{
			SpriteBatch sprite = SpriteTools.sprite;
			if (catalog[idx] == null)
			{
				catalog[idx] = Content.Load<Texture2D>("gfx/mapback/mapback" + idx);
			}
			if (Game1.camMgr.fxBrite[5].GetBrite() > 0f)
			{
				float fade = Game1.camMgr.fxBrite[5].GetBrite();
				// The background dims as the effect grows: brite 1 with fade 0.25 draws at 0.75,
				// and fade 1 skips the background.
				brite *= 1f - fade;
				if (brite > 0f)
				{
					sprite.Draw(catalog[idx], new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(brite, brite, brite, 1f));
				}
				for (int i = 0; i < 6; i++)
				{
					float x = 256 * i;
					float phase = Game1.Map().delta + (float)i;
					Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(x, 360f), 52 + i % 4, new Vector2(3f, 3f + (float)Math.Sin(phase * 4f)), phase, 1f, 0.2f, 1f, fade);
				}
			}
			else
			{
				sprite.Draw(catalog[idx], new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(brite, brite, brite, 1f));
			}
		}
	}
}
