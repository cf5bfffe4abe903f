/*
 * Draws one clothing item over a character's animation frame. A fixed reference item for the
 * item's type supplies, through its texture cells, the flags and char_ref that belong to each body
 * part. For every clothing part in the frame, every cell of each of the item's layers that shares
 * those values is drawn, placed, rotated, scaled and mirrored with the part.
 */
using CharlieWin.chars;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit.TextureSheet;
using System.Collections.Generic;
using ClothesEdit.clothes;

namespace CharlieWin.clothes
{
	public class GameClothesDraw
	{
		#region Clothes Constants

		/// <summary>
		/// Names of the reference items whose first-layer cells define the flags and char_ref each
		/// body part maps to.
		/// </summary>
		private const string CLOTHES = "T-Shirt";
		private const string HAT = "Black Beanie";
		private const string GLOVES = "Biker Gloves";
		private const string SHOES = "Shoes";

		#endregion

		#region Cached References

		/// <summary>
		/// Catalog positions of those items. They are found by a linear scan on first use and
		/// cached for the process. While a name is absent they stay -1 and the scan repeats on
		/// every call. Because they are static, they hold only while the catalog keeps its order.
		/// </summary>
		private static int clothesCatRef = -1;
		private static int hatCatRef = -1;
		private static int glovesCatRef = -1;
		private static int shoesCatRef = -1;

		#endregion

		public static void Draw(Clothes clothes, Vector2 loc, float scale, int frameIdx, int face,
		                        Dictionary<string, XTexture> textures, ClothesCatalog catalog)
		{
			// Check this database to draw.
			Rectangle rect = new Rectangle();
			Vector2 origin = new Vector2();

			xCharEdit.Character.CharDef cdef = Game1.charDef[14];

			if (clothes.attribs.yOffset != 0)
			{
				// The offset is doubled along with the scale, so yOffset 3 at scale 1.5 adds 9 to
				// Y.
				loc.Y += clothes.attribs.yOffset * scale * 2;
			}

			if (cdef == null)
			{
				return;
			}

			xCharEdit.Character.Frame frame = cdef.GetFrame(frameIdx);

			float a = 1f;

			// Get the actual index that matches this clothes.
			int catIdx = -1;

			switch (clothes.type)
			{
				case 0: // clothes

					#region Find where the clothes is now

					if (clothesCatRef == -1)
					{
						for (int i = 0; i < catalog.catalog.Length; i++)
						{
							if (catalog.catalog[i].attribs.name.ToString() == CLOTHES)
							{
								catIdx = clothesCatRef = i;
								break;
							}

						}
					}
					else
					{
						catIdx = clothesCatRef;
					}

					#endregion

					break;
				case 1: // hats

					#region Find where the clothes is now

					if (hatCatRef == -1)
					{
						for (int i = 0; i < catalog.catalog.Length; i++)
						{

							if (catalog.catalog[i].attribs.name.ToString() == HAT)
							{
								catIdx = hatCatRef = i;
								break;
							}
						}
					}
					else
					{
						catIdx = hatCatRef;
					}

					#endregion

					break;
				case 2: // gloves

					#region Find where the clothes is now

					if (glovesCatRef == -1)
					{
						for (int i = 0; i < catalog.catalog.Length; i++)
						{

							if (catalog.catalog[i].attribs.name.ToString() == GLOVES)
							{
								catIdx = glovesCatRef = i;
								break;
							}
						}

					}
					else
					{
						catIdx = glovesCatRef;
					}

					#endregion

					break;
				case 3: // shoes

					#region Find where the clothes is now

					if (shoesCatRef == -1)
					{
						for (int i = 0; i < catalog.catalog.Length; i++)
						{

							if (catalog.catalog[i].attribs.name.ToString() == SHOES)
							{
								catIdx = shoesCatRef = i;
								break;
							}
						}
					}
					else
					{
						catIdx = shoesCatRef;
					}

					#endregion

					break;
			}

			if (catIdx < 0 || frame == null)
			{
				return;
			}

			// Loop through all the parts.
			for (int ri = 0; ri < frame.GetPartArray().Length; ri++)
			{
				// Parts with a negative idx have no sprite and are skipped.
				if (frame.part[ri].idx <= -1)
				{
					continue;
				}

				float rotation = frame.part[ri].rotation;

				// A NaN position is written back as 0 into the shared frame, so the reset persists
				// for later draws.
				if (float.IsNaN(frame.part[ri].location.X))
				{
					frame.part[ri].location.X = 0;
				}
				if (float.IsNaN(frame.part[ri].location.Y))
				{
					frame.part[ri].location.Y = 0;
				}
				
				Vector2 charLoc = frame.part[ri].location;

				Vector2 locNew = charLoc * scale + loc;

				Vector2 ct = frame.part[ri].scaling * scale;

				bool flip = false;

				if ((face == 1 && frame.part[ri].flip == 0) || (face == 0 && frame.part[ri].flip == 1))
				{
					flip = true;
				}

				// Facing 0 mirrors the part: rotation is negated and X becomes loc.X minus
				// charLoc.X*scale, so with loc.X 100, charLoc.X 10 and scale 2, X goes from 120 to
				// 80.
				if (face == 0)
				{
					rotation *= -1;
					locNew.X -= charLoc.X * scale * 2;
				}

				// Only part idx 64 to 127 counts as clothing; the cell index is idx minus 64, so
				// idx 70 reads cell 6.
				if ((frame.part[ri].idx < 1000 || a < 1f)
				    && frame.part[ri].idx >= 64 && frame.part[ri].idx < 128)
				{
					#region Drawing the clothes

					// Check if this part is clothes, if so draw clothes
					if (clothes != null)
					{
						try
						{
							Clothes c = catalog.catalog[catIdx];

							int cellIndex = frame.part[ri].idx - 64;

							// flags and char_ref come from the reference item's first layer, not
							// from the item being drawn, so any item of the type lines up with the
							// same body parts.
							if (textures[c.layer[0].name].cell[cellIndex] != null)
							{
								int flags = textures[c.layer[0].name].cell[cellIndex].flags;
								int char_ref = textures[c.layer[0].name].cell[cellIndex].char_ref;

								for (int j = 0; j < clothes.layer.Count; j++)
								{
									ClothesLayer layer = clothes.layer[j];

									if (layer == null || !textures.ContainsKey(layer.name))
									{
										continue;
									}

									XTexture texData = textures[layer.name];
                                    
									for (int k = 0; k < texData.cell.Length; k++)
									{
										// Every matching cell is drawn, so one layer may draw more
										// than one sprite per part.
										if (texData.cell[k] == null || texData.cell[k].flags != flags || texData.cell[k].char_ref != char_ref)
										{
											continue;
										}
											var layerTex = texData.GetTexture();
											// For a first layer named clothes_jacket at cell 10,
											// sprite 28 of clothes_whiteshirt is drawn first in
											// the layer's tint, so the jacket sprite then lands
											// over it.
											if (j == 0 && k == 10 && layer.name == "clothes_jacket") {
												//jacket fix.
												rect = textures["clothes_whiteshirt"].GetSpriteRect(28);
												origin = textures["clothes_whiteshirt"].GetSpriteOrigin(28);
												origin.X -= rect.X;
												origin.Y -= rect.Y;
												if (!flip)
												origin.X = rect.Width - origin.X;
												SpriteTools.sprite.Draw(textures["clothes_whiteshirt"].GetTexture(), locNew, rect, new Color(1f * layer.r, 1f * layer.g, 1f * layer.b, layer.a), rotation,
										   origin, ct, (flip) ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
											}
											rect = texData.GetSpriteRect(k);
											origin = texData.GetSpriteOrigin(k);
											// The origin is made relative to the sprite's
											// rectangle; without flip it is mirrored to suit
											// FlipHorizontally, so width 40 and origin X 10 give
											// 30.
											origin.X -= rect.X;
											origin.Y -= rect.Y;
											if (!flip)
												origin.X = rect.Width - origin.X;
											SpriteTools.sprite.Draw(layerTex, locNew, rect, new Color(1f * layer.r, 1f * layer.g, 1f * layer.b, layer.a), rotation,
								       origin, ct, (flip) ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
											

									}
								}
							}
						}
						catch (System.Exception)
						{
							// Just ignore the error and don't draw.  Many issues could cause this problem.
						}
					}
					#endregion
				}
			}
		}
	}
}
