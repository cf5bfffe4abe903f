/*
 * Plays the good-ending sequence before the end screen. Init marks the game as won, awards
 * achievements according to the playthrough count and sets music; Update keeps players 0–3 alive
 * and standing. The frame timer also fades the screen to white through DrawFore and SetGradients,
 * and after 12 it starts the end game and kills the mode.
 */
using CharlieWin;
using CharlieWin.character;
using CharlieWin.map.bucket;
using CharlieWin.particles;
using CharlieWin.sfx;
using CharlieWin.xdktools.achievements;
using MapEdit;

namespace CharlieWin.map.specialModes.mode
{
	
	public class GoodCreditsStart : SpecialMode
	{
		public override void Init()
		{
			frame = 0f;

			mode = 0;

			Game1.player.SetFlags("***wongame***");
		
			AchievementAwarder.AwardAll(0);

			// Each threshold is checked on its own, so a playthrough count of 2 or more grants
			// both of the extra awards.
			if (GameStateManager.playthrough >= 1)
			{
				AchievementAwarder.AwardAll(18);
			}
			if (GameStateManager.playthrough >= 2)
			{
				AchievementAwarder.AwardAll(17);
			}
			

			CharlieWin.sfx.Music.SetMusic(37);

			base.Init();
		}

		
		public override bool CanShowInv(int ID)
		{
			return false;
		}

		public override void Update()
		{
			frame += Game1.frameTime;

			// Only the first four character slots are touched. Any dying, damaged or defib state
			// is undone each tick so nobody can fall during the ending.
			for (int p=0;p<4;p++)
			{
				if (Game1.character[p].exists == true)
				{
					if (Game1.character[p].dyingFrame > 0f)
					{
						Game1.character[p].dyingFrame = 0f;
					}
					if (Game1.character[p].hp < Game1.character[p].GetMaxHP())
					{
						Game1.character[p].hp = Game1.character[p].GetMaxHP();
					}

					if (Game1.character[p].charDefib.active == true)
					{
						Game1.character[p].charDefib.active = false;
						Game1.character[p].cAnim.SetAnimation("idle");
					}
				}
			}

			if (frame > 12f)
			{
				Game1.endGame.Init(true);
				Kill();
			}
			

			base.Update();
		}
		



		internal override bool GetHideHUD()
		{
			return true;
		}

		internal override bool GetHideCharMarkers()
		{
			return true;
		}		

		internal override void DrawFore()
		{
			SpriteTools.BeginAlpha();
			// Full-screen white overlay whose alpha is frame/10, so it is fully opaque by frame
			// 10.
			SpriteTools.sprite.Draw(Game1.nullTex, new Microsoft.Xna.Framework.Rectangle(0,0,(int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Microsoft.Xna.Framework.Color(1f,1f,1f,frame/10f));
			SpriteTools.End();

			base.DrawFore();
		}
		internal override void SetGradients(MapEdit.map.MapFX mapFx)
		{
			float colorMix = frame/10f;
			if (colorMix > 1f)
			{
				colorMix = 1f;
			}
			// Desaturation grows to at most 0.1 by frame 10.
			mapFx.sat -= colorMix*0.1f;
			if (frame < 0.2f)
			{
				// A brief flash at the start: +2 brightness at frame 0, fading to nothing by 0.2.
				mapFx.brite += (0.2f - frame)*10f;
			}

			mapFx.brite += frame*0.1f;
			// After 10, gamma drops by one unit per second; for example, at frame 12 it is 2
			// lower.
			if (frame > 10f)
			{
				float b = frame - 10f;
				mapFx.gamma -= b;
			}

			base.SetGradients(mapFx);
		}
	}
}
