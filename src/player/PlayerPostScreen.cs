/*
 * Builds the end-of-level tally for one player, which shows kills, cash and followers counting up
 * one after another. Reset clears the totals that were gathered during play. StartShow sets each
 * displayed value below zero so that Draw hides its row until Tick starts raising it. Tick
 * advances a single counter per call, in the order kills, cash, followers, and sets complete once
 * all three have caught up.
 */
using Microsoft.Xna.Framework;
using System.Text;
using CharlieWin.sfx;
using CharlieWin.text;

namespace CharlieWin.player
{
	public class PlayerPostScreen
	{
		private Player p;

		public int kills;
		public float damage;

		public float cash;

		public int followers;

		public int displayKills;
		public int displayDamage;

		public float displayCash;

		public int displayFollowers;

		public bool complete;

		public PlayerPostScreen(Player p)
		{
			this.p=p;
		}

		public void Reset()
		{
			kills=0;
			damage=0;
			cash=0;
			followers=0;
		}

		public void StartShow()
		{
			displayKills = -1;
			displayDamage = -1;
			// Starting below zero hides the cash row until the first Tick, because Draw requires
			// displayCash >= 0.
			displayCash = -0.05f;
			displayFollowers = -1;
			complete = false;
		}

		public void Tick()
		{
			if (Game1.map.postScreen.frame < 1 ||
				Game1.map.specialModeMgr.IsRingMode() == true)
			{
				return;
			}

			if (displayKills < kills)
			{
				displayKills++;

				if (displayKills >= kills)
				{
					Sound.PlaySnd(Sound.Category.FX, "teamhost");
				}
			}
			else
			if (displayCash < cash)
			{
				displayCash += 0.05f;

				float diff = cash - displayCash;
				if (diff > 1)
				{
					displayCash += diff / 20.0f;
				}

				if (displayCash > cash)
				{
					displayCash = cash;

					Sound.PlaySnd(Sound.Category.FX, "teamhost");
				}
			}
			else
			if (displayFollowers < followers)
			{
				displayFollowers++;

				// Large gaps jump ahead by gap/20, rounded down. For example, with 100 followers
				// and a display of -1, one tick goes to 0 and then to 5.
				int diff = followers - displayFollowers;
				if (diff > 10)
				{
					displayFollowers += (int)(diff / 20.0f);
				}

				if (displayFollowers >= followers)
				{
					Sound.PlaySnd(Sound.Category.FX, "teamhost");
				}
			}
			else
			{
				complete = true;
			}
		}

		internal void DrawLine(Vector2 orig, StringBuilder str, float l, int val, float fval)
		{
			l += 0.1f;

			float sx = -80 - 00;
			float nx = 50;
			float sy = 100;
			float ny = 40;
			float sr = 20;

			float alph = 1;
			// Fades the rows out after frame 9.5 and reaches zero at frame 10; at frame 9.75, alph
			// is 0.5.
			if (Game1.map.postScreen.frame > 9.5f)
			{
				alph = (10.0f - Game1.map.postScreen.frame) * 2.0f;
			}

			// Pass 0 draws a black shadow at 30% opacity offset by (3,3), together with the
			// backing sprites. Pass 1 draws the white text on top of it.
			for(int shadow = 0; shadow < 2; shadow++)
			{
				Vector2 lOrig = orig;

				if (shadow == 0)
				{
					lOrig += new Vector2(3, 3);
				}

				Color col = new Color(shadow, shadow, shadow, (shadow * 0.7f + 0.3f) * alph);

				if (shadow == 0)
				{
					Game1.drawMgr.GetSpritesTexture().Draw(lOrig + new Vector2(sr, l * sy + ny), 14, new Vector2(2.5f, 1), 0, 0, 0, 0, 0.5f * alph);

					Game1.drawMgr.GetSpritesTexture().Draw(lOrig + new Vector2(-50, l * sy), 2 + shadow, new Vector2(1.5f, 1.0f), 0.1f, 0.5f, 0, 0, 0.5f * alph);
				}

				Text.DrawText(str, lOrig + new Vector2(sx, l * sy), col, 1.0f, 0);

				// A NaN fval selects the integer score display. Otherwise fval is passed to
				// DrawPrice as hundredths.
				if (float.IsNaN(fval) == true)
				{
					Text.DrawScore(val, lOrig + new Vector2(nx, l * sy + ny), col, 1.0f, 2);
				}
				else
				{
					Text.DrawPrice((int)(fval*100), lOrig + new Vector2(nx, l * sy + ny), col, 1.0f);
				}
			}
		}

		internal void Draw(Vector2 orig)
		{
			if(Game1.map.specialModeMgr.IsRingMode() == true)
			{
				return;
			}

			if(displayKills > -1)
			{
				DrawLine(orig, Game1.map.postScreen.killsStr, 2, displayKills, float.NaN);
			}

			if (displayCash >= 0)
			{
				DrawLine(orig, Game1.map.postScreen.cashStr, 3, 0, displayCash);
			}

			if (displayFollowers >= 0)
			{
				DrawLine(orig, Game1.map.postScreen.followersStr, 4, displayFollowers, float.NaN);
			}
		}
	}
}
