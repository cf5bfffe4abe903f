/*
 * Draws text and numbers with SpriteTools.sprite from one glyph sheet that Init stores, cut into
 * 64x64 cells. Characters below U+00A0 find their cell by arithmetic on (c - 32) over 8 columns,
 * characters from U+00A0 up are looked up in GetSpecialRect, and characters at or above 12000 are
 * drawn as single-character strings from Game1.jpTextTex. GetLength supplies the unscaled advance
 * width of each glyph, and both the measuring (GetStringSpace) and the pen movement use it, so
 * alignment and drawn width agree. The number routines first move the pen right by the digits'
 * width and then draw digits from the ones place leftwards. PrepareExtraText sets a one-shot
 * prefix that the next DrawText call uses up.
 */
using System;
using System.Text;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CharlieWin.text
{
	/// <summary>
	/// All members are static, so the sheet, the pending prefix and the language setting are shared
	/// by every caller and every frame.
	/// </summary>
	public class Text
	{
		/// <summary>
		/// Glyph sheet read by every Draw call below; it is null until Init runs, so Init must come
		/// first.
		/// </summary>
		public static Texture2D texture;
		
		/// <summary>
		/// Horizontal anchor for DrawText and the number routines. In DrawText any value other than
		/// ALIGN_CENTER or ALIGN_RIGHT leaves loc as the left edge.
		/// </summary>
		public const int ALIGN_LEFT = 0;
		public const int ALIGN_CENTER = 1;
		public const int ALIGN_RIGHT = 2;
		
		/// <summary>
		/// Modes for DrawDamage. PLUS_PLUS draws extra cell 114 beside the digits. PLUS_FOLLOWERS
		/// switches the digits to the alternate row (+11) and draws cells 125 and 126. PLUS_LEVEL
		/// uses the alternate digits and draws only cell 126.
		/// </summary>
		public const int PLUS_NONE = 0;
		public const int PLUS_PLUS = 1;
		public const int PLUS_FOLLOWERS = 2;
		public const int PLUS_LEVEL = 3;
		
		public static int language;
		public static int LANGUAGE_EURO = 0;
		public static int LANGUAGE_JAPAN = 1;
		
		/// <summary>
		/// Each of these characters, when it appears inside a string, is drawn as an icon cell
		/// instead of a letter. All of them lie above CHAR_FIRST_SPECIAL and below CHAR_JPN, so
		/// DrawText sends them through GetSpecialRect.
		/// </summary>
		public const char CHAR_DPAD_LEFT = 'ȶ';
		public const char CHAR_DPAD_RIGHT = 'ȷ';
		public const char CHAR_DPAD_UP = 'ȸ';
		public const char CHAR_DPAD_DOWN = 'ȹ';
		public const char CHAR_LT = 'Ⱥ';
		public const char CHAR_RT = 'Ȼ';
		public const char CHAR_LB = 'ȼ';
		public const char CHAR_RB = 'Ƚ';
		public const char CHAR_X = 'Ⱦ';
		public const char CHAR_Y = 'ȿ';
		public const char CHAR_A = 'ɀ';
		public const char CHAR_B = 'Ɂ';
		public const char CHAR_BACK = 'ɂ';
		public const char CHAR_START = 'Ƀ';
		
		public const char CHAR_LS = 'ɚ';
		public const char CHAR_RS = 'ɛ';
		
		/// <summary>
		/// These map to fixed indices 16 to 37 in GetSpecialRect, which places them in the right
		/// half of the sheet's upper area. For example CHAR_STRENGTH gives 16, so x = 0*64 + 512 =
		/// 512 and y = 2*64 = 128.
		/// </summary>
		public const char CHAR_STRENGTH = 'Ʉ';
		public const char CHAR_DEFENSE = 'Ʌ';
		public const char CHAR_SPEED = 'Ɇ';
		public const char CHAR_ANARCHI = 'ɇ';
		
		public const char CHAR_HP = 'Ɉ';
		public const char CHAR_MP = 'ɉ';
		
		public const char CHAR_FIRE = 'Ɋ';
		public const char CHAR_LIGHTNING = 'ɋ';
		public const char CHAR_POISON = 'Ɍ';
		public const char CHAR_ACID = 'ɍ';
		
		public const char CHAR_DEF_FIRE = 'Ɏ';
		public const char CHAR_DEF_LIGHTNING = 'ɐ';
		public const char CHAR_DEF_POISON = 'ɑ';
		public const char CHAR_DEF_ACID = 'ɒ';
		
		public const char CHAR_LEECH = 'ɓ';
		public const char CHAR_KNOCKBACK = 'ɔ';
		
		public const char CHAR_PERCING = 'ɕ';
		public const char CHAR_WOUNDING = 'ɏ';
		public const char CHAR_ICE = 'ɖ';
		public const char CHAR_DARK_FIRE = 'ɗ';
		public const char CHAR_CRIPPLING = 'ɘ';
		public const char CHAR_CRITS = 'ə';
		
		/// <summary>
		/// Boundary between the two ways of finding a cell. A character below this value uses the
		/// (c - 32) grid, and one at or above it is looked up in GetSpecialRect.
		/// </summary>
		private const char CHAR_FIRST_SPECIAL = '\u00A0';
		
		/// <summary>
		/// Characters with a code at or above this value are never taken from texture. They are
		/// drawn through Game1.jpTextTex with DrawString, and each one advances by a fixed block.
		/// </summary>
		const int CHAR_JPN = 12000;
		
		/// <summary>
		/// Fixed pen advance, before size, for each character at or above CHAR_JPN, used in place
		/// of GetLength.
		/// </summary>
		const float JPN_CHAR_BLOCK = 40f;
		/// <summary>
		/// Extra scale applied to the DrawString glyphs on top of the caller's size.
		/// </summary>
		const float JPN_SCALE = 0.84f;
		/// <summary>
		/// Vertical origin passed to DrawString for those glyphs. Sheet glyphs use 32, half a
		/// 64-pixel cell.
		/// </summary>
		const float JPN_ORIG_Y = 21;
		
		/// <summary>
		/// Stores the sheet reference used by all later draws. It is called once before any text is
		/// drawn and can be called again to swap sheets.
		/// </summary>
		public static void Init(Texture2D _texture)
		{
			texture = _texture;
			return;
		}
		
		//[global.char_special_start]
		static Rectangle GetSpecialRect(char c)
		{
			// Stays -1 when no case matches. C# remainder keeps the sign, so -1 % 8 = -1 and -1 /
			// 8 = 0, and the last formula gives the cell at (448, 0).
			int idx = -1;
			
			switch (c)
			{
			case CHAR_DPAD_LEFT:
			case CHAR_DPAD_RIGHT:
			case CHAR_DPAD_UP:
			case CHAR_DPAD_DOWN:
			case CHAR_LT:
			case CHAR_RT:
			case CHAR_LB:
			case CHAR_RB:
			case CHAR_X:
			case CHAR_Y:
			case CHAR_A:
			case CHAR_B:
			case CHAR_BACK:
			case CHAR_START:
			case CHAR_LS:
			case CHAR_RS:
				// The cell for a button glyph comes from melvelinPort, so the icon can change with
				// the controller layout.
				idx = melvelinPort.GetButtonIdx(c);
				break;
				
			case CHAR_STRENGTH:
				idx = 16;
				break;
			case CHAR_DEFENSE:
				idx = 17;
				break;
			case CHAR_SPEED:
				idx = 18;
				break;
			case CHAR_ANARCHI:
				idx = 19;
				break;
				
			case CHAR_HP:
				idx = 20;
				break;
			case CHAR_MP:
				idx = 21;
				break;
				
			case CHAR_FIRE:
				idx = 22;
				break;
			case CHAR_LIGHTNING:
				idx = 23;
				break;
			case CHAR_POISON:
				idx = 24;
				break;
			case CHAR_ACID:
				idx = 25;
				break;
				
			case CHAR_DEF_FIRE:
				idx = 26;
				break;
			case CHAR_DEF_LIGHTNING:
				idx = 27;
				break;
			case CHAR_DEF_POISON:
				idx = 28;
				break;
			case CHAR_DEF_ACID:
				idx = 29;
				break;
				
			case CHAR_LEECH:
				idx = 30;
				break;
			case CHAR_KNOCKBACK:
				idx = 31;
				break;
				
			case CHAR_PERCING:
				idx = 32;
				break;
			case CHAR_WOUNDING:
				idx = 33;
				break;
			case CHAR_ICE:
				idx = 34;
				break;
			case CHAR_DARK_FIRE:
				idx = 35;
				break;
			case CHAR_CRIPPLING:
				idx = 36;
				break;
			case CHAR_CRITS:
				idx = 37;
				break;
				
			case '¡':
				idx = 100;
				break;
			case '¿':
				idx = 101;
				break;
				
			case '«':
				idx = 102;
				break;
			case '»':
				idx = 103;
				break;
				
			case 'Ñ':
				idx = 104;
				break;
			case 'ñ':
				idx = 105;
				break;
			case 'Ç':
				idx = 106;
				break;
			case 'ç':
				idx = 107;
				break;
				
			case 'ß':
				idx = 108;
				break;
				
			case 'À':
				idx = 116;
				break;
			case 'Á':
				idx = 117;
				break;
			case 'Â':
				idx = 118;
				break;
			case 'Ã':
				idx = 119;
				break;
			case 'Ä':
				idx = 120;
				break;
			case 'Æ':
				idx = 121;
				break;
			case 'È':
				idx = 122;
				break;
			case 'É':
				idx = 123;
				break;
			case 'Ê':
				idx = 124;
				break;
			case 'Ë':
				idx = 126;
				break;
			case 'Ì':
				idx = 127;
				break;
			case 'Í':
				idx = 128;
				break;
			case 'Î':
				idx = 129;
				break;
			case 'Ï':
				idx = 131;
				break;
			case 'Ò':
				idx = 132;
				break;
			case 'Ó':
				idx = 133;
				break;
			case 'Ô':
				idx = 134;
				break;
			case 'Õ':
				idx = 135;
				break;
			case 'Ö':
				idx = 136;
				break;
			case 'Œ':
				idx = 137;
				break;
			case 'Ù':
				idx = 138;
				break;
			case 'Ú':
				idx = 139;
				break;
			case 'Û':
				idx = 140;
				break;
			case 'Ü':
				idx = 142;
				break;
			case 'Ý':
				idx = 143;
				break;
			case 'Ÿ':
				idx = 144;
				break;
			case 'à':
				idx = 148;
				break;
			case 'á':
				idx = 149;
				break;
			case 'â':
				idx = 150;
				break;
			case 'ã':
				idx = 151;
				break;
			case 'ä':
				idx = 152;
				break;
			case 'æ':
				idx = 153;
				break;
			case 'è':
				idx = 154;
				break;
			case 'é':
				idx = 155;
				break;
			case 'ê':
				idx = 156;
				break;
			case 'ë':
				idx = 158;
				break;
			case 'ì':
				idx = 159;
				break;
			case 'í':
				idx = 160;
				break;
			case 'î':
				idx = 161;
				break;
			case 'ï':
				idx = 163;
				break;
			case 'ò':
				idx = 164;
				break;
			case 'ó':
				idx = 165;
				break;
			case 'ô':
				idx = 166;
				break;
			case 'õ':
				idx = 167;
				break;
			case 'ö':
				idx = 168;
				break;
			case 'œ':
				idx = 169;
				break;
			case 'ù':
				idx = 170;
				break;
			case 'ú':
				idx = 171;
				break;
			case 'û':
				idx = 172;
				break;
			case 'ü':
				idx = 174;
				break;
			case 'ý':
				idx = 175;
				break;
			case 'ÿ':
				idx = 176;
				break;
				
			case 'Ё':
				idx = 180;
				break;
			case 'Ђ':
				idx = 181;
				break;
			case 'Ѓ':
				idx = 182;
				break;
			case 'Є':
				idx = 183;
				break;
			case 'Ѕ':
				idx = 184;
				break;
			case 'І':
				idx = 185;
				break;
			case 'Ї':
				idx = 186;
				break;
			case 'Ј':
				idx = 187;
				break;
			case 'Љ':
				idx = 188;
				break;
			case 'Њ':
				idx = 189;
				break;
			case 'Ћ':
				idx = 190;
				break;
			case 'Ќ':
				idx = 191;
				break;
			case 'Ѝ':
				idx = 192;
				break;
			case 'Ў':
				idx = 193;
				break;
			case 'Џ':
				idx = 194;
				break;
			case 'А':
				idx = 195;
				break;
			case 'Б':
				idx = 196;
				break;
			case 'В':
				idx = 197;
				break;
			case 'Г':
				idx = 198;
				break;
			case 'Д':
				idx = 199;
				break;
			case 'Е':
				idx = 200;
				break;
			case 'Ж':
				idx = 201;
				break;
			case 'З':
				idx = 202;
				break;
			case 'И':
				idx = 203;
				break;
			case 'Й':
				idx = 204;
				break;
			case 'К':
				idx = 205;
				break;
			case 'Л':
				idx = 206;
				break;
			case 'М':
				idx = 207;
				break;
			case 'Н':
				idx = 208;
				break;
			case 'О':
				idx = 209;
				break;
			case 'П':
				idx = 210;
				break;
			case 'Р':
				idx = 211;
				break;
			case 'С':
				idx = 212;
				break;
			case 'Т':
				idx = 213;
				break;
			case 'У':
				idx = 214;
				break;
			case 'Ф':
				idx = 215;
				break;
			case 'Х':
				idx = 216;
				break;
			case 'Ц':
				idx = 217;
				break;
			case 'Ч':
				idx = 218;
				break;
			case 'Ш':
				idx = 219;
				break;
			case 'Щ':
				idx = 220;
				break;
			case 'Ъ':
				idx = 221;
				break;
			case 'Ы':
				idx = 222;
				break;
			case 'Ь':
				idx = 223;
				break;
			case 'Э':
				idx = 224;
				break;
			case 'Ю':
				idx = 225;
				break;
			case 'Я':
				idx = 226;
				break;
			case 'а':
				idx = 227;
				break;
			case 'б':
				idx = 228;
				break;
			case 'в':
				idx = 229;
				break;
			case 'г':
				idx = 230;
				break;
			case 'д':
				idx = 231;
				break;
			case 'е':
				idx = 232;
				break;
			case 'ж':
				idx = 233;
				break;
			case 'з':
				idx = 234;
				break;
			case 'и':
				idx = 235;
				break;
			case 'й':
				idx = 236;
				break;
			case 'к':
				idx = 237;
				break;
			case 'л':
				idx = 238;
				break;
			case 'м':
				idx = 239;
				break;
			case 'н':
				idx = 240;
				break;
			case 'о':
				idx = 241;
				break;
			case 'п':
				idx = 242;
				break;
			case 'р':
				idx = 243;
				break;
			case 'с':
				idx = 244;
				break;
			case 'т':
				idx = 245;
				break;
			case 'у':
				idx = 246;
				break;
			case 'ф':
				idx = 247;
				break;
			case 'х':
				idx = 248;
				break;
			case 'ц':
				idx = 249;
				break;
			case 'ч':
				idx = 250;
				break;
			case 'ш':
				idx = 251;
				break;
			case 'щ':
				idx = 252;
				break;
			case 'ъ':
				idx = 253;
				break;
			case 'ы':
				idx = 254;
				break;
			case 'ь':
				idx = 255;
				break;
			case 'э':
				idx = 256;
				break;
			case 'ю':
				idx = 257;
				break;
			case 'я':
				idx = 258;
				break;
			case 'ѐ':
				idx = 259;
				break;
			case 'ё':
				idx = 260;
				break;
			case 'ђ':
				idx = 261;
				break;
			case 'ѓ':
				idx = 262;
				break;
			case 'є':
				idx = 263;
				break;
			case 'ѕ':
				idx = 264;
				break;
			case 'і':
				idx = 265;
				break;
			case 'ї':
				idx = 266;
				break;
			case 'ј':
				idx = 267;
				break;
			case 'љ':
				idx = 268;
				break;
			case 'њ':
				idx = 269;
				break;
			case 'ћ':
				idx = 270;
				break;
			case 'ќ':
				idx = 271;
				break;
			case 'ѝ':
				idx = 272;
				break;
			case 'ў':
				idx = 273;
				break;
			case 'џ':
				idx = 274;
				break;
				
			// Returns the top-left cell directly and skips the index math. The grid formula gives
			// the same cell (0,0) for a plain space, because (32 - 32) is 0.
			case '\u00A0':
				return new Rectangle(0, 0, 64, 64);
			}
			
			// No case in the switch sets an index of 300 or more, so this region is reached only
			// through the value melvelinPort.GetButtonIdx returns.
			if (idx >= 300)
				return new Rectangle(((idx - 300) % 8) * 64, 1728 + ((idx - 300) / 8) * 64, 64, 64);
			
			if (idx >= 100)
				return new Rectangle(((idx - 100) % 16) * 64, 1024 + ((idx - 100) / 16) * 64, 64, 64);
			
			// Indices below 100 land from x 512 onward and below y 1024. DrawText draws that area
			// white with the caller's alpha.
			return new Rectangle(((idx) % 8) * 64 + 512, ((idx) / 8) * 64, 64, 64);
		}
		//[global.char_special_end]	
		
		static string extraText;
		/// <summary>
		/// Saves a prefix that the next DrawText call, of either overload, puts in front of its
		/// text and then clears. The prefix is added after alignment has been measured from s
		/// alone, so centering and right alignment ignore its width. A null or empty prefix changes
		/// nothing.
		/// </summary>
		public static void PrepareExtraText(string extra)
		{
			extraText = extra;
		}
		
		/// <summary>
		/// Draws a string left to right. The steps are: scale the size, move loc for alignment, add
		/// the pending prefix, expand button tags, then draw one glyph per character and move the
		/// pen by that glyph's width.
		/// </summary>
		public static void DrawText(StringBuilder s, Vector2 loc, Color color, float size, int align = ALIGN_LEFT)
		{
			// The caller's size is scaled by 0.8 first, so size 1 draws each 64-pixel cell 51.2
			// pixels wide. Every width below uses this scaled value.
			size *= 0.8f;
			
			switch (align)
			{
			case ALIGN_CENTER:
				// The width comes from GetStringSpace on the raw text, before tags are expanded.
				// For s = "ab" at size 1 (0.8 after scaling) the width is (26 + 25) * 0.8 = 40.8,
				// so loc.X moves back 20.4.
				loc.X -= GetStringSpace(s, size) * 0.5f;
				break;
			case ALIGN_RIGHT:
				loc.X -= GetStringSpace(s, size);
				break;
			}
			
			string resultString;
			
			// Clearing extraText after use means only one draw gets the prefix.
			if (string.IsNullOrEmpty(extraText))
				resultString = s.ToString();
			else
			{
				resultString = extraText + s.ToString();
				extraText = null;
			}
			
			StringBuilder result = new StringBuilder(resultString);
			
			// Each bracket tag is replaced with whatever string melvelinPort.GetButtonIcon returns
			// for the listed input action. The Contains check skips all sixteen replacements for
			// strings without a '['.
			if (resultString.Contains('['))
			{
				result.Replace("[a]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.JumpAccept) );
				result.Replace("[b]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.GrabCancel) );
				result.Replace("[x]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.NormalAttack) );
				result.Replace("[y]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.HeavyAttack) );
				result.Replace("[lt]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.Block) );
				result.Replace("[rt]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.AnarChi) );
				result.Replace("[lb]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.UseCooldownItem) );
				result.Replace("[rb]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.UseHealthItem) );
				result.Replace("[dl]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.Releveler) );
				result.Replace("[dr]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.Email) );
				result.Replace("[du]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.NotTwitter) );
				result.Replace("[dd]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.Camera) );
				result.Replace("[k]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.Inventory) );
				result.Replace("[s]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.PauseConfirm) );
				result.Replace("[ls]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.DefibLeft) );
				result.Replace("[rs]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.DefibRight) );
			}
			
			for (int loop = 0; loop < result.Length; ++loop)
			{
				// Characters at or above CHAR_JPN skip the sheet entirely.
				if (result[loop] >= CHAR_JPN)
				{
					// If jpTextTex is null nothing is drawn, but the pen still moves, so the
					// layout keeps the same width.
					if (Game1.jpTextTex != null)
						SpriteTools.sprite.DrawString(Game1.jpTextTex, result[loop].ToString(), loc, color, 0f, new Vector2(0f, JPN_ORIG_Y), size * JPN_SCALE, SpriteEffects.None, 1f);
					
					loc.X += JPN_CHAR_BLOCK * size;
				}
				else
				{
					// Default grid cell. For example 'A' (65) gives 33, so x = 1*64 = 64 and y =
					// 4*64 = 256. Characters in this path are below 160, so x never exceeds 448
					// and y stays below 1728.
					Rectangle rect = new Rectangle((result[loop] - 32) % 8 * 64, (result[loop] - 32) / 8 * 64, 64, 64);
					if (result[loop] >= CHAR_FIRST_SPECIAL)
					{
						rect = GetSpecialRect(result[loop]);
					}
					
					// Only rectangles from GetSpecialRect can meet either test: icon cells with an
					// index below 100, or the region at y 1728 and below. Those are tinted white,
					// so the sheet's own colors show, and they keep only the caller's alpha. The
					// -1 fallback cell at x 448 is not included.
					bool whiteOverride = rect.X >= 512 && rect.Y < 1024;
					whiteOverride |= rect.Y >= 1728;
					
					// An origin of y 32 puts loc.Y at the vertical middle of the 64-pixel cell.
					SpriteTools.sprite.Draw(texture, loc
					             , rect
					             , whiteOverride ? new Color(255, 255, 255, (int)color.A) : color
					             , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
					
					// The pen moves by the glyph's listed width, not the 64-pixel cell, which
					// gives proportional spacing.
					loc.X += GetLength(result[loop]) * size;
				}
			}
			
			return;
		}
		
		/// <summary>
		/// Changes the builder in place and returns the same instance. For each lowercase vowel it
		/// picks one accented form at random and replaces every occurrence of that vowel with it,
		/// so all 'a's in one call become the same letter. Uppercase vowels are left alone. If
		/// Rand.GetRandomInt returns a value that no case lists, that vowel stays unchanged. Every
		/// replacement character is one that GetSpecialRect and GetLength handle.
		/// </summary>
		public static StringBuilder EuroTestify(StringBuilder s)
		{
			switch (Rand.GetRandomInt(0, 5))
			{
			case 0:
				s.Replace('a', 'à');
				break;
			case 1:
				s.Replace('a', 'á');
				break;
			case 2:
				s.Replace('a', 'â');
				break;
			case 3:
				s.Replace('a', 'ã');
				break;
			case 4:
				s.Replace('a', 'ä');
				break;
			}
			
			switch (Rand.GetRandomInt(0, 4))
			{
			case 0:
				s.Replace('e', 'è');
				break;
			case 1:
				s.Replace('e', 'é');
				break;
			case 2:
				s.Replace('e', 'ê');
				break;
			case 3:
				s.Replace('e', 'ë');
				break;
			}
			
			switch (Rand.GetRandomInt(0, 4))
			{
			case 0:
				s.Replace('i', 'ì');
				break;
			case 1:
				s.Replace('i', 'í');
				break;
			case 2:
				s.Replace('i', 'î');
				break;
			case 3:
				s.Replace('i', 'ï');
				break;
			}
			
			switch (Rand.GetRandomInt(0, 5))
			{
			case 0:
				s.Replace('o', 'ò');
				break;
			case 1:
				s.Replace('o', 'ó');
				break;
			case 2:
				s.Replace('o', 'ô');
				break;
			case 3:
				s.Replace('o', 'õ');
				break;
			case 4:
				s.Replace('o', 'ö');
				break;
			}
			
			switch (Rand.GetRandomInt(0, 4))
			{
			case 0:
				s.Replace('u', 'ù');
				break;
			case 1:
				s.Replace('u', 'ú');
				break;
			case 2:
				s.Replace('u', 'û');
				break;
			case 3:
				s.Replace('u', 'ü');
				break;
			}
			
			return s;
		}
		
		/// <summary>
		/// Same as the other DrawText, but the whole line is squeezed horizontally so it fits in
		/// maxLen. The squeeze factor applies to the alignment offset, each glyph's X scale and the
		/// pen advance, while height keeps the full size.
		/// </summary>
		public static void DrawText(StringBuilder s, Vector2 loc, Color color, float size, int align, float maxLen)
		{
			size *= 0.8f;
			
			float stringSpace = GetStringSpace(s, size);
			// An empty s measures 0, so this returns before extraText is read, and a pending
			// prefix waits for a later call.
			if (stringSpace <= 0)
				return;
			
			// For example a 200-unit string with maxLen 150 gives shrink 0.75, and centering then
			// moves loc.X back 75. Strings that already fit stay at 1, so text is never stretched.
			float shrink = maxLen / stringSpace;
			if (shrink > 1f)
				shrink = 1f;
			
			switch (align)
			{
			case ALIGN_CENTER:
				loc.X -= stringSpace * 0.5f * shrink;
				break;
			case ALIGN_RIGHT:
				loc.X -= stringSpace * shrink;
				break;
			}
			
			string resultString;
			
			if (string.IsNullOrEmpty(extraText))
				resultString = s.ToString();
			else
			{
				resultString = extraText + s.ToString();
				extraText = null;
			}
			
			StringBuilder result = new StringBuilder(resultString);
			if (resultString.Contains('['))
			{
				result.Replace("[a]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.JumpAccept) );
				result.Replace("[b]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.GrabCancel) );
				result.Replace("[x]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.NormalAttack) );
				result.Replace("[y]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.HeavyAttack) );
				result.Replace("[lt]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.Block) );
				result.Replace("[rt]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.AnarChi) );
				result.Replace("[lb]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.UseCooldownItem) );
				result.Replace("[rb]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.UseHealthItem) );
				result.Replace("[dl]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.Releveler) );
				result.Replace("[dr]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.Email) );
				result.Replace("[du]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.NotTwitter) );
				result.Replace("[dd]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.Camera) );
				result.Replace("[k]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.Inventory) );
				result.Replace("[s]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.PauseConfirm) );
				result.Replace("[ls]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.DefibLeft) );
				result.Replace("[rs]", melvelinPort.GetButtonIcon(melvelinPort.InputAction.DefibRight) );
			}
			
			for (int loop = 0; loop < result.Length; ++loop)
			{
				if (result[loop] >= CHAR_JPN)
				{
					if (Game1.jpTextTex != null)
						SpriteTools.sprite.DrawString(Game1.jpTextTex, result[loop].ToString(), loc, color, 0f, new Vector2(0f, JPN_ORIG_Y), size * JPN_SCALE * new Vector2(shrink, 1f), SpriteEffects.None, 1f);
					
					loc.X += JPN_CHAR_BLOCK * size * shrink;
				}
				else
				{
					Rectangle rect = new Rectangle((result[loop] - 32) % 8 * 64, (result[loop] - 32) / 8 * 64, 64, 64);
					if (result[loop] >= CHAR_FIRST_SPECIAL)
					{
						rect = GetSpecialRect(result[loop]);
					}
					
					bool whiteOverride = rect.X >= 512 && rect.Y < 1024;
					whiteOverride |= rect.Y >= 1728;
					
					SpriteTools.sprite.Draw(texture, loc
					             , rect
					             , whiteOverride ? new Color(255, 255, 255, (int)color.A) : color
					             , 0f, new Vector2(0f, 32f), size * new Vector2(shrink, 1f), SpriteEffects.None, 1f);
					
					loc.X += GetLength(result[loop]) * size * shrink;
				}
			}
			
			return;
		}

		/// <summary>
		/// Draws a non-negative int. The first loop moves the pen right by the full digit width
		/// (left), half of it (center) or nothing (right). The digits are then drawn from the ones
		/// place leftwards, each one after stepping back by its width. For 42 at size 1 (0.8 after
		/// scaling), '2' is 27.2 and '4' is 20.8, so the pen moves right 48 and the two digits end
		/// back at the original x.
		/// </summary>
		public static void DrawScore(int s, Vector2 loc, Color color, float size, int align)
		{
			size *= 0.8f;
			
			if (align != ALIGN_RIGHT)
			{
				for (int loop = s; loop > 0; loop /= 10)
				{
					int curNum = loop % 10;
					char c = (char) (curNum + '0');
					loc.X += GetLength(c) * size * (align == ALIGN_LEFT ? 1f : 0.5f);
				}
			}
			
			// For 0 the width loop above does not run, so this branch adds the single '0' width
			// itself before stepping back to draw. A negative s draws nothing, because the while
			// loop below never runs.
			if ( s == 0 )
			{
				int curNum = s % 10;
				char c = (char) (curNum + '0');
				// The source is 60 pixels wide, dropping the last 4 pixels of the 64-pixel cell.
				Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60, 64);
				if (align != ALIGN_RIGHT)
					loc.X += GetLength(c) * size * (align == ALIGN_LEFT ? 1f : 0.5f);
				loc.X -= GetLength(c) * size;
				SpriteTools.sprite.Draw(texture, loc
	                             , letter
	                             , color
	                             , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
			}
			else
			{
				while ( s > 0 )
				{
					int curNum = s % 10;
					char c = (char) (curNum + '0');
					Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60 , 64);
					loc.X -= GetLength(c) * size;
					SpriteTools.sprite.Draw(texture, loc
	                             , letter
	                             , color
	                             , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
	                s /= 10;
				}
			}
		}
		
		/// <summary>
		/// Same layout as DrawScore but for long values. Each digit fits in a char after adding '0'
		/// because the remainder is 0 to 9.
		/// </summary>
		public static void DrawLongScore(long s, Vector2 loc, Color color, float size, int align)
		{
			size *= 0.8f;
			
			if (align != ALIGN_RIGHT)
			{
				for (long loop = s; loop > 0; loop /= 10)
				{
					long curNum = loop % 10;
					char c = (char) (curNum + '0');
					loc.X += GetLength(c) * size * (align == ALIGN_LEFT ? 1f : 0.5f);
				}
			}
			
			if (s == 0)
			{
				long curNum = s % 10;
				char c = (char) (curNum + '0');
				Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60, 64);
				if (align != ALIGN_RIGHT)
					loc.X += GetLength(c) * size * (align == ALIGN_LEFT ? 1f : 0.5f);
				loc.X -= GetLength(c) * size;
				SpriteTools.sprite.Draw(texture, loc
                             , letter
                             , color
                             , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
			}
			else
			{
				while ( s > 0 )
				{
					long curNum = s % 10;
					char c = (char) (curNum + '0');
					Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60 , 64);
					loc.X -= GetLength(c) * size;
					SpriteTools.sprite.Draw(texture, loc
                             , letter
                             , color
                             , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
                    s /= 10;
				}
			}
		}

		/// <summary>
		/// DrawScore with the maxLen squeeze. The squeeze factor is the ratio of maxLen to the
		/// measured digit width, capped at 1, and it scales only the X of each digit and its step.
		/// </summary>
		public static void DrawScore(int s, Vector2 loc, Color color, float size, int align, float maxLen)
		{
			size *= 0.8f;
			
			float stringSpace = GetStringSpace(s, size);
			if (stringSpace <= 0)
				return;
			
			float shrink = maxLen / stringSpace;
			if (shrink > 1f)
				shrink = 1f;
			
			if (align != ALIGN_RIGHT)
			{
				// The alignment shift uses the squeezed width, so right-to-left drawing ends back
				// at loc for ALIGN_LEFT.
				loc.X += stringSpace * (align == ALIGN_LEFT ? 1f : 0.5f) * shrink;
			}
			
			if ( s == 0 )
			{
				int curNum = s % 10;
				char c = (char) (curNum + '0');
				Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60 , 64);
				loc.X -= GetLength(c) * size * shrink;
				SpriteTools.sprite.Draw(texture, loc
	                             , letter
	                             , color
	                             , 0f, new Vector2(0f, 32f), new Vector2(size * shrink, size), SpriteEffects.None, 1f);
			}
			else
			{
				while ( s > 0 )
				{
					int curNum = s % 10;
					char c = (char) (curNum + '0');
					Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60 , 64);
					loc.X -= GetLength(c) * size * shrink;
					SpriteTools.sprite.Draw(texture, loc
	                             , letter
	                             , color
	                             , 0f, new Vector2(0f, 32f), new Vector2(size * shrink, size), SpriteEffects.None, 1f);
	                s /= 10;
				}
			}
			
			return;
		}
		
		/// <summary>
		/// Adds up the scaled widths of the decimal digits of s. The loop body never runs when s is
		/// 0 or below.
		/// </summary>
		static float GetStringSpace(int s, float size)
		{
			float result = 0f;
			
			for (int loop = s; loop > 0; loop /= 10)
			{
				int curNum = loop % 10;

				char c = (char) (curNum + '0');
				result += GetLength(c) * size;
			}
			
			return result;
		}
		
		/// <summary>
		/// Draws the damage number with no extra cells.
		/// </summary>
		public static void DrawDamage(int s, Vector2 loc, Color color, Vector2 size)
		{
			DrawDamage(s, loc, color, size, PLUS_NONE);
		}
		
		/// <summary>
		/// Always centers the digits on loc: the pen first moves right by half their width and then
		/// draws digits leftwards.
		/// </summary>
		public static void DrawDamage(int s, Vector2 loc, Color color, Vector2 size, int plus)
		{
			size *= 0.8f;
			
			for (int loop = s; loop > 0; loop /= 10)
			{
				int curNum = loop % 10;
				char c = (char) (curNum + '0');
				loc.X += GetLength(c) * size.X * 0.5f;
			}
			
			// The digit cells are offset by 88 character codes from the ordinary digits, or by 99
			// when plus is greater than 1.
			int innerOffset = 32 + 56;
			
			while ( s > 0 )
			{
				int curNum = s % 10;
				char c = (char) (curNum + '0');
				// The pen steps back by the plain digit's width before c is changed below, so the
				// substitute cells use the normal digit spacing.
				loc.X -= GetLength(c) * size.X;
				
				innerOffset = 32 + 56;
				if (plus > 1)
				{
					innerOffset += 11;
				}
				
				// For example digit 5 becomes 53 + 88 = 141, then 141 - 32 = 109, so x = 5*64 =
				// 320 and y = 13*64 = 832. With plus > 1 it becomes 152, giving x 0 and y 960.
				c = (char) (curNum + '0' + innerOffset);
				
				Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 64, 64);
				SpriteTools.sprite.Draw(texture, loc
                                        , letter
                                        , color
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
                s /= 10;
			}
			
			// After the loop, loc sits at the leftmost digit, so the extra cells go to its left.
			// Unlike the digits, these indices are used without subtracting 32, so 114 gives cell
			// (128, 896) and 125 gives (320, 960). If s is 0 or below no digits are drawn, but the
			// extra cells still appear around loc.
			if (plus > 0)
			{
				int curNum = 114;
				if (plus > 1)
				{
					curNum += 11;
				}
				
				if (plus == 1 || plus == 2)
				{
					SpriteTools.sprite.Draw(texture, loc - new Vector2(size.X * 30f, 0f)
                                        , new Rectangle((curNum % 8) * 64, (curNum / 8) * 64, 64, 64)
                                        , color
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
				}
				if (plus == 2 || plus == 3)
				{
					curNum++;
					// The second cell sits 80 scaled units left when a first cell was also drawn,
					// and 50 units left when it is the only one.
					SpriteTools.sprite.Draw(texture, loc - new Vector2(size.X * (plus == 2 ? 80f : 50f), 0f)
                                        , new Rectangle((curNum % 8) * 64, (curNum / 8) * 64, 64, 64)
                                        , color
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
				}
			}
			
			return;
		}
		
		/// <summary>
		/// Passes the float size on as an equal X and Y scale.
		/// </summary>
		public static void DrawPrice(int s, Vector2 loc, Color color, float size)
		{
			DrawPrice(s, loc, color, new Vector2(size, size));
		}
		
		/// <summary>
		/// Draws s as cents, right-aligned so it ends at loc. For 100 and up the output is a dollar
		/// sign, the whole part, a '.', then two digits: 1234 gives "$12.34" and 100 gives "$1.00".
		/// Below 100 it draws cell 128 at loc and then only the digits to its left, with no '.' or
		/// '$': 5 gives "5", 0 gives "0".
		/// </summary>
		public static void DrawPrice(int s, Vector2 loc, Color color, Vector2 size)
		{
			size *= 0.8f;
			
			int placeCount = 0;
			
			bool littlePrice = s < 100;
			
			if (littlePrice)
			{
				// Code 128 maps to grid cell 96, at x 0 and y 768. It has no entry in GetLength,
				// so its width is the default 20.
				char c = (char) 128;
				Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 64, 64);
				SpriteTools.sprite.Draw(texture, loc
                                        , letter
                                        , color
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
                loc.X -= GetLength(c) * size.X;
			}
			
			// The loop continues while digits remain or fewer than four places have been drawn.
			// The '.' takes the third place.
			for (; s > 0 || placeCount < 4; ++placeCount)
			{
				int curNum = s % 10;
				char c = (char) (curNum + '0');
				
				// At the third place the digit already read is not consumed: s is not divided, so
				// the same digit is drawn on the next pass to the left of the '.'.
				if (placeCount == 2)
					c = '.';
				else
					s /= 10;
					
				Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60 , 64);
				loc.X -= GetLength(c) * size.X;
				SpriteTools.sprite.Draw(texture, loc
                                        , letter
                                        , color
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
                // Small prices stop after their last digit. This also makes 0 draw one '0',
                // because the loop runs once while placeCount is below 4.
                if (littlePrice && s == 0)
                	return;
			}
			
			// The dollar sign is drawn last, at the far left of the number.
			char c2 = '$';
			Rectangle letter2 = new Rectangle(((c2 - 32) % 8) * 64, ((c2 - 32) / 8) * 64, 60 , 64);
			loc.X -= GetLength(c2) * size.X;
			SpriteTools.sprite.Draw(texture, loc
                                    , letter2
                                    , color
                                    , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
            
		}
		
		/// <summary>
		/// Passing -1 for lVal draws only the first value.
		/// </summary>
		public static void DrawPercent(int s, Vector2 loc, Color color, Vector2 size, int statUp)
		{
			DrawPercent(s, loc, color, size, statUp, -1);
		}
		
		/// <summary>
		/// Draws s followed by '%', with its left edge at loc. Color comes from statUp: 11 or 12
		/// gives yellow, any other positive value green, and a negative value red. If lVal is -1 or
		/// more, the first value turns dark red and a second value is drawn after it.
		/// </summary>
		public static void DrawPercent(int s, Vector2 loc, Color color, Vector2 size, int statUp, int lVal)
		{
			if (statUp == 11 || statUp == 12)
				color = new Color(1f, 1f, 0.1f, 1f);
			else if (statUp > 0)
				color = new Color(0.1f, 1f, 0.1f, 1f);
			else if (statUp < 0)
				color = new Color(1f, 0.1f, 0.1f, 1f);
			// From here on size holds 0.8 of the caller's value. The recursive call below divides
			// by 0.8 so that the callee's own scaling returns it to the same size.
			size *= 0.8f;
			
			int placeCount = 0;
			if (lVal > -1)
				color = new Color(0.8f, 0f, 0f, 1f);
			
			float offstLen = loc.X;
			int moveNum = s;
			// Moves the pen to the right edge of the digits. The loop always runs at least once,
			// so 0 still gets one digit's width. A negative s gets no width.
			while (moveNum > -1)
			{
				int curNum = moveNum % 10;
				char c = (char) (curNum + '0');
				loc.X += GetLength(c) * size.X;
				moveNum /= 10;
				if (moveNum <= 0)
					break;
			}
			
			offstLen = loc.X;
			
			// statUp 11 hides the '%'. Otherwise it is drawn 4 scaled units right of the digits.
			if (statUp != 11)
			{
				char c = '%';
				Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60, 64);
				SpriteTools.sprite.Draw(texture, loc + new Vector2(4f, 0f) * size.X
                                        , letter
                                        , color
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
			}
			// Draws digits leftwards from the right edge, always at least one, so 0 appears as
			// "0". A negative s skips the loop.
			while ( s > -1 )
			{
				int curNum = s % 10;
				char c = (char) (curNum + '0');
				s = s / 10;
				Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60 , 64);
				loc.X -= GetLength(c) * size.X;
				SpriteTools.sprite.Draw(texture, loc
                                        , letter
                                        , color
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
                placeCount++;
                if (s <= 0)
                    break;
			}
			
			// statUp is positive inside this branch, so the glyph is a '+'. It sits 1.25 times its
			// own width left of the leftmost digit.
			if (statUp == 11 || statUp == 12)
			{
				char c = statUp > 0 ? '+' : '-';
				Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60, 64);
				loc.X -= GetLength(c) * size.X * 1.25f;
				SpriteTools.sprite.Draw(texture, loc
                                        , letter
                                        , color
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
			}
			
			if (lVal > -1)
			{
				// The second value starts just after the '%'. Sprite 107 is centered halfway
				// between the current pen x and that start, at (loc.X + offstLen) / 2. The second
				// value is drawn white with statUp 12, so it gets a '+' and then its color becomes
				// yellow.
				offstLen += GetLength('%') * size.X;
				Game1.drawMgr.GetSpritesTexture().Draw(loc + new Vector2((offstLen - loc.X) * 0.5f, 0f), 107, new Vector2(0.35f, 0.25f), 0f, 1f, 1f, 1f, 1f);
				DrawPercent(lVal, new Vector2(offstLen, loc.Y), new Color(1f,1f,1f,1f), size / 0.8f, 12, -1);
			}
			
			return;
		}
		
		/// <summary>
		/// Draws a size with a unit. Values below 1000 appear as digits then "kb", and larger
		/// values are divided by 100 and shown with one decimal then "MB". For example 2560 becomes
		/// 25 and is drawn as "2.5MB", 999 as "999kb" and 1000 as "1.0MB". Dividing a value of 1000
		/// or more by 100 leaves at least two digits, so the '.' always has a digit on its left.
		/// Colors follow statUp as in DrawPercent.
		/// </summary>
		public static void DrawMegs(int s, Vector2 loc, Color color, Vector2 size, int statUp)
		{
			if (statUp > 0)
				color = new Color(0.1f, 1f, 0.1f, 1f);
			else if (statUp < 0)
				color = new Color(1f, 0.1f, 0.1f, 1f);
			
			size *= 0.8f;
			
			int placeCount = 0;
			
			bool largeSize = s >= 1000;
			
			int moveNum = s;
			
			if (largeSize)
				moveNum /= 100;
			
			// Moves the pen to the right edge of the number, and adds the '.' width for large
			// values so the unit letters clear it.
			while (moveNum > -1)
			{
				int curNum = moveNum % 10;
				char c = (char) (curNum + '0');
				loc.X += GetLength(c) * size.X;
				moveNum /= 10;
				if (moveNum <= 0)
					break;
			}
			
			if (largeSize)
				loc.X += GetLength('.') * size.X;
			
			char mc = largeSize ? 'M' : 'k';
			char bc = largeSize ? 'B' : 'b';
			// Unit letters start 4 units right of the number. offst is multiplied by size.X when
			// drawn, so the second letter sits at (4 + width of the first letter) * size.X: 41 for
			// "MB" and 24 for "kb".
			float offst = 4;
			
			for (int loop = 0; loop < 2; ++loop)
			{
				Rectangle letter = new Rectangle((((loop == 0 ? mc: bc)) - 32) % 8 * 64, (((loop == 0 ? mc: bc)) - 32) / 8 * 64, 60, 64);
				SpriteTools.sprite.Draw(texture, loc + new Vector2(offst, 0f) * size.X
                                        , letter
                                        , color
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
                                        
                offst += GetLength(mc);
			}
			
			if (largeSize)
				s /= 100;
			
			while ( s > -1 )
			{
				int curNum = s % 10;
				char c = (char) (curNum + '0');
				
				// For large values the second place is the '.', and s is not divided there, so the
				// tens digit is drawn next. For 25 the output runs '5', '.', '2' from right to
				// left.
				if (largeSize && placeCount == 1)
					c = '.';
				else
					s = s / 10;
				
				Rectangle letter = new Rectangle(((c - 32) % 8) * 64, ((c - 32) / 8) * 64, 60 , 64);
				loc.X -= GetLength(c) * size.X;
				SpriteTools.sprite.Draw(texture, loc
                                        , letter
                                        , color
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
                placeCount++;
                if (s <= 0)
                    break;
			}
			
			return;
		}
			
		/// <summary>
		/// Measures a string with the same widths DrawText uses. Characters at or above CHAR_JPN
		/// count as JPN_CHAR_BLOCK. A '[' counts as a fixed 32 and skips the next two characters,
		/// so "[a]" adds 32. The result is scaled by size, so callers pass the size they will draw
		/// with.
		/// </summary>
		public static float GetStringSpace(StringBuilder s, float size)
		{
			float result = 0;
			
			for (int loop = 0; loop < s.Length; ++loop)
			{
				if (s[loop] == '[')
				{
					result += 32f;
					loop += 2;
					continue;
				}
				
				result += (s[loop] < CHAR_JPN) ? GetLength(s[loop]) * size: JPN_CHAR_BLOCK * size;
			}
			
			return result;
		}
		
		/// <summary>
		/// Draws a white frame with rarity 0, no highlight and full-thickness edges.
		/// </summary>
		public static void DrawBubble(Rectangle rect, float size, float a)
		{
			DrawBubble(rect, size, a, 0, false, false);
		}
		
		/// <summary>
		/// Draws with statUp 0, which keeps the digits and sprite white.
		/// </summary>
		public static void DrawStat(int t, int amt, Vector2 loc, float size, float a)
		{
			DrawStat(t, amt, loc, size, a, 0);
		}
		
		/// <summary>
		/// Draws an icon for stat t and the amount amt, centered on loc. The box width is (digit
		/// count + 1) * 50 * size * step + 20 * size, where step is 0.8 for exactly three digits
		/// and 1 otherwise. For amt 45 at size 1 the box is 3*50 + 20 = 170, so loc moves left 85
		/// and the digits are drawn leftwards from 170 units further right.
		/// </summary>
		public static void DrawStat(int t, int amt, Vector2 loc, float size, float a, int statUp)
		{
			int oriAmt = amt;
			
			int loop = 0;
			// Counts decimal digits. The count is 0 for an amt of 0 or below, and then no digits
			// are drawn.
			while (oriAmt > 0)
			{
				oriAmt /= 10;
				loop++;
			}
			
			float cxPerNum = 1f;
			if (loop == 3)
				cxPerNum = 0.8f;
			
			float boxSize = (loop + 1) * size * 50 * cxPerNum + size * 20f;
			
			loc.X -= boxSize / 2;
			Vector2 writeSpt = loc + new Vector2(boxSize, 0f);
			
			float cR = 1f;
			float cG = 1f;
			float cB = 1f;
			
			// A positive statUp tints green and a negative one red. The tint applies to the digits
			// and to sprite 14, but not to the stat icon.
			if (statUp > 0)
			{
				cR = 0.1f;
				cB = 0.1f;
			}
			if (statUp < 0)
			{
				cG = 0.1f;
				cB = 0.1f;
			}
			
			while (amt > 0)
			{
				writeSpt.X -= size * 50 * cxPerNum;
				
				// Digit cells for this routine sit in their own block: x = (digit % 8) * 64 + 512
				// and y = (digit / 8) * 64 + 704. The width drops to 59 on the next line.
				int curNum = amt % 10;
				Rectangle letter = new Rectangle(
                                        (curNum % 8) * 64 + (64 * 8),
                                        (curNum / 8) * 64 + (64 * 11),
                                        60, 64);
				letter.Width--;
				SpriteTools.sprite.Draw(texture, writeSpt
                                        , letter
                                        , new Color(cR, cG, cB, 0.9f)
                                        , 0f, new Vector2(0f, 32f), new Vector2(cxPerNum, 1f) * size, SpriteEffects.None, 1f);
				
				amt /= 10;
			}
			
			// InvFunc.AttribToChar turns the stat id into one of the icon characters, and
			// GetSpecialRect finds its cell on the glyph sheet.
			char c = CharlieWin.player.InvFunc.AttribToChar(t);
			
			Rectangle letter2 = GetSpecialRect(c);
            
            Game1.drawMgr.GetSpritesTexture().Draw(loc + new Vector2(32, 0) * size, 14, new Vector2(1f, 1f) * size, 0f, cR, cG, cB, 1f);

			// Only the icon uses the caller's alpha a. The digits are drawn with a fixed alpha of
			// 0.9.
			SpriteTools.sprite.Draw(texture, loc
                                        , letter2
                                        , new Color(1f, 1f, 1f, a)
                                        , 0f, new Vector2(0f, 32f), size, SpriteEffects.None, 1f);
		}

		/// <summary>
		/// Draws a frame of nine pieces from Game1.attribsTex. The center is stretched to rect,
		/// four edges lie outside it, and four corners fill the gaps. Each piece is a 64x64 source
		/// scaled to the edge thickness. The rarity values 1 to 4 and -1 set the tint, any other
		/// value leaves it white, and a sets the alpha.
		/// </summary>
		public static void DrawBubble(Rectangle rect, float size, float a, int rarity, bool itemHighlight, bool black)
		{
			Color cur = new Color(1f, 1f, 1f, a);
			
			switch (rarity)
			{
			case 1:
				cur = new Color(0.7f, 0.75f, 1.00f, a);
				break;
			case 2:
				cur = new Color(0.8f, 1.00f, 0.8f, a);
				break;
			case 3:
				cur = new Color(1.0f, 1.00f, 0.8f, a);
				break;
			case 4:
				cur = new Color(1.0f, 0.8f, 1.00f, a);
				break;
			
			case -1:
				cur = new Color(0.8f, 0.8f, 0.8f, a);
				break;
			}
			
			// With itemHighlight, only the bottom edge and bottom-right corner take their source
			// from 514 pixels further right and 126 pixels higher, at y 450 instead of 576.
			int yAdd = itemHighlight ? 514 : 0;
			int yAddTo = itemHighlight ? -126 : 0;
			
			int sizeAdd = 32;
			
			// black halves the edge and corner thickness from 32 to 16 pixels.
			if (black)
				sizeAdd /= 2;
			
			// The source rows 512, 448 and 576 are written as multiples of 2: the center row, the
			// top row and the bottom row of the frame pieces.
			SpriteTools.sprite.Draw(Game1.attribsTex, rect, new Rectangle(512, 256 * 2, 64, 64), cur, 0f, new Vector2(), SpriteEffects.None, 1f);
			SpriteTools.sprite.Draw(Game1.attribsTex, new Rectangle(rect.Left, rect.Top - sizeAdd, rect.Width, sizeAdd), new Rectangle(512, 224 * 2, 64, 64), cur, 0f, new Vector2(), SpriteEffects.None, 1f);
			SpriteTools.sprite.Draw(Game1.attribsTex, new Rectangle(rect.Left, rect.Bottom, rect.Width, sizeAdd), new Rectangle(512 + yAdd, 288 * 2 + yAddTo, 64, 64), cur, 0f, new Vector2(), SpriteEffects.None, 1f);
			SpriteTools.sprite.Draw(Game1.attribsTex, new Rectangle(rect.Left - sizeAdd, rect.Top, sizeAdd, rect.Height), new Rectangle(448, 256 * 2, 64, 64), cur, 0f, new Vector2(), SpriteEffects.None, 1f);
			SpriteTools.sprite.Draw(Game1.attribsTex, new Rectangle(rect.Right, rect.Top, sizeAdd, rect.Height), new Rectangle(576, 256 * 2, 64, 64), cur, 0f, new Vector2(), SpriteEffects.None, 1f);
			SpriteTools.sprite.Draw(Game1.attribsTex, new Rectangle(rect.Right, rect.Top - sizeAdd, sizeAdd, sizeAdd), new Rectangle(576, 224 * 2, 64, 64), cur, 0f, new Vector2(), SpriteEffects.None, 1f);

			SpriteTools.sprite.Draw(Game1.attribsTex, new Rectangle(rect.Left - sizeAdd, rect.Top - sizeAdd, sizeAdd, sizeAdd), new Rectangle(448, 224 * 2, 64, 64), cur, 0f, new Vector2(), SpriteEffects.None, 1f);
			SpriteTools.sprite.Draw(Game1.attribsTex, new Rectangle(rect.Left - sizeAdd, rect.Bottom, sizeAdd, sizeAdd), new Rectangle(448, 288 * 2, 64, 64), cur, 0f, new Vector2(), SpriteEffects.None, 1f);
			SpriteTools.sprite.Draw(Game1.attribsTex, new Rectangle(rect.Right, rect.Bottom, sizeAdd, sizeAdd), new Rectangle(576 + yAdd, 288 * 2 + yAddTo, 64, 64), cur, 0f, new Vector2(), SpriteEffects.None, 1f);
		}
		
		/// <summary>
		/// Returns a glyph's advance width in unscaled units, and callers multiply it by their
		/// size. Any character with no case returns 20, a space included. Accented letters return
		/// their base letter's width through a recursive call, so 'É' gives GetLength('E') = 27.
		/// Every icon character listed at the end returns 50.
		/// </summary>
		static float GetLength(char c)
		{
			switch (c)
			{
			case 'i':
				return 10f;
				break;
			case 'j':
				return 14f;
				break;
			case 'l':
				return 10f;
				break;
			case 'a':
				return 26f;
				break;
			case 'b':
				return 25f;
				break;
			case 'c':
				return 28f;
				break;
			case 'd':
				return 26f;
				break;
			case 'e':
				return 29f;
				break;
			case 'f':
				return 20f;
				break;
			case 'g':
				return 29f;
				break;
			case 'h':
				return 28f;
				break;
			case 'k':
				return 20f;
				break;
			case 'm':
				return 30f;
				break;
			case 'n':
				return 28f;
				break;
			case 'o':
				return 32f;
				break;
			case 'p':
				return 25f;
				break;
			case 'q':
				return 25f;
				break;
			case 'r':
				return 21f;
				break;
			case 's':
				return 25f;
				break;
			case 't':
				return 27f;
				break;
			case 'u':
				return 27f;
				break;
			case 'v':
				return 29f;
				break;
			case 'w':
				return 28f;
				break;
			case 'x':
				return 28f;
				break;
			case 'y':
				return 28f;
				break;
			case 'z':
				return 31f;
				break;
			case '\'':
				return 7f;
				break;
				
			case 'A':
				return 24f;
				break;
			case 'B':
				return 33f;
				break;
			case 'C':
				return 33f;
				break;
			case 'D':
				return 31f;
				break;
			case 'E':
				return 27f;
				break;
			case 'F':
				return 27f;
				break;
			case 'H':
				return 28f;
				break;
			case 'J':
				return 29f;
				break;
			case 'K':
				return 32f;
				break;
			case 'L':
				return 27f;
				break;
			case 'M':
				return 37f;
				break;
			case 'N':
				return 35f;
				break;
			case 'O':
				return 35f;
				break;
			case 'P':
				return 37f;
				break;
			case 'Q':
				return 35f;
				break;
			case 'R':
				return 35f;
				break;
			case 'S':
				return 27f;
				break;
			case 'T':
				return 35f;
				break;
			case 'U':
				return 35f;
				break;
			case 'V':
				return 35f;
				break;
			case 'W':
				return 38f;
				break;
			case 'X':
				return 35f;
				break;
			case 'Y':
				return 30f;
				break;
			case 'Z':
				return 35f;
				break;
			case 'G':
				return 39f;
				break;
			case '1':
				return 16f;
				break;
			case 'I':
				return 16f;
				break;
			case '0':
				return 34f;
				break;
			case '2':
				return 34f;
				break;
			case '3':
				return 34f;
				break;
			case '4':
				return 26f;
				break;
			case '5':
				return 34f;
				break;
			case '6':
				return 30f;
				break;
			case '7':
				return 30f;
				break;
			case '8':
				return 38f;
				break;
			case '9':
				return 31f;
				break;
			case '\u00A0':
				return 10f;
				break;
			case ',':
			case '.':
				return 10f;
				break;
			case '$':
				return 36f;
				break;
			case '\u0081':
				return 32f;
				break;
				
			case '¡':
				return GetLength('I');
				break;
			case '¿':
				return 24f;
				break;
				
			case 'À':
			case 'Á':
			case 'Â':
			case 'Ã':
			case 'Ä':
				return GetLength('A');
				break;
				
			case 'Æ':
				return 48f;
				break;
				
			case 'È':
			case 'É':
			case 'Ê':
			case 'Ë':
				return GetLength('E');
				break;
				
			case 'Ì':
			case 'Í':
			case 'Î':
			case 'Ï':
				return GetLength('I');
				break;
				
			case 'Ò':
			case 'Ó':
			case 'Ô':
			case 'Õ':
			case 'Ö':
				return GetLength('O');
				break;
				
			case 'Œ':
				return 48f;
				break;
				
			case 'Ù':
			case 'Ú':
			case 'Û':
			case 'Ü':
				return GetLength('U');
				break;
				
			case 'Ý':
			case 'Ÿ':
				return GetLength('Y');
				break;
				
			case 'à':
			case 'á':
			case 'â':
			case 'ã':
			case 'ä':
				return GetLength('a');
				break;
				
			case 'æ':
				return 42f;
				break;
				
			case 'è':
			case 'é':
			case 'ê':
			case 'ë':
				return GetLength('e');
				break;
				
			case 'ì':
			case 'í':
			case 'î':
			case 'ï':
				return GetLength('i');
				break;
				
			case 'ò':
			case 'ó':
			case 'ô':
			case 'õ':
			case 'ö':
				return GetLength('o');
				break;
				
			case 'œ':
				return 42f;
				break;
				
			case 'ù':
			case 'ú':
			case 'û':
			case 'ü':
				return GetLength('u');
				break;
				
			case 'ý':
			case 'ÿ':
				return GetLength('y');
				break;
				
			case '«':
			case '»':
				return GetLength('o');
				break;
				
			
			case 'Ñ':
				return 35f;
				break;
			case 'ñ':
				return 28f;
				break;
			case 'Ç':
				return GetLength('C');
				break;
			case 'ç':
				return GetLength('c');
				break;
				
			case 'ß':
				return GetLength('B');
				break;
				
			case 'Ё':
				// Resolves to 27, the width given for 'Е' below.
				return GetLength('Е');
				break;
				
			case 'Ђ':
				return 38f;
				break;
				
			case 'Ѓ':
			case 'Ѕ':
				return 27f;
				break;
				
			case 'Є':
				return 29f;
				break;
				
			case 'І':
			case 'Ї':
				return 16f;
				break;
				
			case 'Ј':
				return 27f;
				break;
				
			case 'Љ':
				return 45f;
				break;
				
			case 'Њ':
				return 39f;
				break;
				
			case 'Ћ':
				return 37f;
				break;
				
			case 'Ќ':
				return 32f;
				break;
				
			case 'Ѝ':
				return 32f;
				break;
				
			case 'Ў':
				return 27f;
				break;
				
			case 'Џ':
				return 31f;
				break;
				
			case 'А':
				return 25f;
				break;
				
			case 'Б':
			case 'В':
				return 27f;
				break;
				
			case 'Г':
			case 'Е':
				return 27f;
				break;
				
			case 'Д':
				return 38f;
				break;
				
			case 'Ж':
				return 36f;
				break;
				
			case 'З':
				return 31f;
				break;
				
			case 'И':
				return 33f;
				break;
				
			case 'Й':
				return GetLength('И');
				break;
				
			case 'К':
				return 32f;
				break;
				
			case 'Л':
				return 34f;
				break;
				
			case 'М':
				return 37f;
				break;
				
			case 'Н':
				return 28f;
				break;
				
			case 'О':
				return GetLength('O');
				break;
				
			case 'П':
				return 32f;
				break;
				
			case 'Р':
				return 37f;
				break;
				
			case 'С':
				return 33f;
				break;
				
			case 'Т':
				return 35f;
				break;
				
			case 'У':
				return GetLength('Y');
				break;
				
			case 'Ф':
				return 33f;
				break;
				
			case 'Х':
				return 30f;
				break;
				
			case 'Ц':
				return 35f;
				break;
				
			case 'Ч':
				return 33f;
				break;
				
			case 'Ш':
				return 43f;
				break;
				
			case 'Щ':
				return 43f;
				break;
				
			case 'Ъ':
				return 33f;
				break;
				
			case 'Ы':
				return 36f;
				break;
				
			case 'Ь':
				return 30f;
				break;
				
			case 'Э':
				return 30f;
				break;
				
			case 'Ю':
				return 38f;
				break;
				
			case 'Я':
				return 30f;
				break;
				
			case 'а':
				return 26f;
				break;
				
			case 'б':
				return 29f;
				break;
				
			case 'в':
				return 26f;
				break;
				
			case 'г':
				return 20f;
				break;
				
			case 'д':
				return 32f;
				break;
				
			case 'е':
				return 28f;
				break;
				
			case 'ж':
				return 36f;
				break;
				
			case 'з':
				return 30f;
				break;
				
			case 'и':
			case 'й':
				return 28f;
				break;
				
			case 'к':
				return 28f;
				break;
				
			case 'л':
				return 29f;
				break;
				
			case 'м':
				return 35f;
				break;
				
			case 'н':
				return 28f;
				break;
				
			case 'о':
				return 34f;
				break;
				
			case 'п':
				return 27f;
				break;
				
			case 'р':
				return 28f;
				break;
				
			case 'с':
				return 28f;
				break;
				
			case 'т':
				return 29f;
				break;
				
			case 'у':
				return 27f;
				break;
				
			case 'ф':
				return 32f;
				break;
				
			case 'х':
				return 27f;
				break;
				
			case 'ц':
				return 27f;
				break;
				
			case 'ч':
				return 26f;
				break;
				
			case 'ш':
				return 36f;
				break;
				
			case 'щ':
				return 36f;
				break;
				
			case 'ъ':
				return 31f;
				break;
				
			case 'ы':
				return 30f;
				break;
				
			case 'ь':
				return 26f;
				break;
				
			case 'э':
				return 26f;
				break;
				
			case 'ю':
				return 32f;
				break;
				
			case 'я':
			case 'ѐ':
				return 26f;
				break;
				
			case 'ё':
				return 29f;
				break;
				
			case 'ђ':
			case 'ѓ':
			case 'є':
			case 'ѕ':
				return 26f;
				break;
				
			case 'і':
			case 'ї':
				return 10f;
				break;
				
			case 'ј':
				return 14f;
				break;
				
			case 'љ':
				return 38f;
				break;
				
			case 'њ':
				return 33f;
				break;
				
			case 'ћ':
			case 'ќ':
			case 'ѝ':
			case 'ў':
				return 26f;
				break;
				
			case 'џ':
				return 16f;
				break;
				
			case CHAR_DPAD_LEFT:
			case CHAR_DPAD_RIGHT:
			case CHAR_DPAD_UP:
			case CHAR_DPAD_DOWN:
			case CHAR_LT:
			case CHAR_RT:
			case CHAR_LB:
			case CHAR_RB:
			case CHAR_X:
			case CHAR_Y:
			case CHAR_A:
			case CHAR_B:
			case CHAR_BACK:
			case CHAR_START:
			
			case CHAR_STRENGTH:
			case CHAR_DEFENSE:
			case CHAR_SPEED:
			case CHAR_ANARCHI:
			
			case CHAR_HP:
			case CHAR_MP:
			
			case CHAR_FIRE:
			case CHAR_LIGHTNING:
			case CHAR_POISON:
			case CHAR_ACID:
			
			case CHAR_DEF_FIRE:
			case CHAR_DEF_LIGHTNING:
			case CHAR_DEF_POISON:
			case CHAR_DEF_ACID:
			
			case CHAR_LEECH:
			case CHAR_KNOCKBACK:
			
			case CHAR_PERCING:
			case CHAR_WOUNDING:
			case CHAR_ICE:
			case CHAR_DARK_FIRE:
			case CHAR_CRIPPLING:
			case CHAR_CRITS:
				// This shared 50 is wider than any letter, and it is the width both DrawText and
				// GetStringSpace use for icon glyphs.
				return 50f;
				break;
			}
			
			return 20f;
		}
	}
}
