/*
 * Shows an end-of-demo screen with AI, inventory, bucket and HUD blocked. After frame 1 a black
 * overlay gains 0.25 alpha per unit and is opaque at 5. Three text lines fade in from 5, and after
 * 10 Update requests the map's exit transition on every update.
 */
using CharlieWin.character;
using CharlieWin.text;
using MapEdit.map;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
	public class DemoEnd : SpecialMode
	{
		private System.Text.StringBuilder[] stuff;

		internal override bool GetBlockAI()
		{
			return true;
		}

		public override bool CanShowInv(int ID)
		{
			return false;
		}

		public override void Init()
		{
			frame = 0f;
			stuff = new[]
			{
				new System.Text.StringBuilder("Thanks for playing!"),
				new System.Text.StringBuilder("Punk rock post-apocalypse in 2012!"),
				new System.Text.StringBuilder("www.gamemaker.example")
			};
			base.Init();
		}

		public override bool IsAnimatedInvUse()
		{
			return false;
		}

		internal override bool GetBucketBlock()
		{
			return true;
		}

		internal override void DrawFore()
		{
			if (!(frame <= 1f))
			{
				SpriteTools.BeginAlpha();
				SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(0f, 0f, 0f, (frame - 1f) * 0.25f));
				for (int i = 0; i < stuff.Length; i++)
				{
					// Line i appears at 5 + 2i (5, 7, 9), 60 pixels below the previous line,
					// starting 100 above screen centre.
					float lineAge = frame - 5f - i * 2;
					if (lineAge > 0f)
					{
						// Text is fully opaque 0.2 s after it appears (lineAge times 5).
						Text.DrawText(stuff[i], MapEdit.ScrollManager.screenSize / 2f + new Vector2(0f, -100f) + new Vector2(0f, i * 60), new Color(1f, 1f, 1f, lineAge * 5f), 1f, 1);
					}
				}
				SpriteTools.End();
			}
		}

		public override int GetCharMove(int ID)
		{
			return 3;
		}

		public override void Update()
		{
			frame += Game1.frameTime;
			if (frame > 10f)
			{
				Game1.map.transMgr.DoExitTrans();
			}
			base.Update();
		}

		internal override bool GetHideHUD()
		{
			return true;
		}
	}
}
