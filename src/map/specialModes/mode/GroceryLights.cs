/*
 * Dims the map and raises music volume for a lights-out effect, then reverses it when Outit is
 * called. Mode 2, set by Init, counts the frame up with no limit. Mode 1, set by Outit, starts at
 * 5 and runs at four times speed, and Kill is called at 10. Gradients and layer brightness read
 * the frame in mode 2 and 10 − frame in mode 1 as the darkness amount, so the reversal mirrors the
 * fade. The left map limit also creeps right while it is off-screen.
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.sfx;

namespace CharlieWin.map.specialModes.mode
{
	public class GroceryLights : SpecialMode
	{
		public override void Init()
		{
			frame = 0f;
			mode = 2;

			base.Init();
		}

		public override void Outit()
		{
			// Starting at 5 makes the mode 1 values continue from a fully dark state; at 4× speed,
			// the return to 10 takes 1.25 seconds.
			frame = 5f;
			mode = 1;

			base.Outit();
		}


		public override float GetMusicVol()
		{
			float lightsOut = 0f;
	
			switch(mode)
			{
			default:
				break;

			case 2:
				// The volume factor rises from 1 to 1.85 over the first 5 units; at frame 2.5 it
				// is 1 + 0.5*0.85 = 1.425. Mode 1 takes it from 1.85 back to 1.
				lightsOut = frame < 5f ? frame / 5f : 1f;
				break;

			case 1:
				lightsOut = (10.0f-frame)/5.0f;
				break;
			}

			return 1f+lightsOut*0.85f;
		}

		internal override bool LootDropOk()
		{
			return true;
		}
		
		
		public override void Update()
		{

			// xMin moves right at 100 units per second only while it stays 2600 short of xLim and
			// projects more than 20 pixels left of the screen.
			if (Game1.map.xMin < Game1.map.xLim-2600f && MapEdit.ScrollManager.GetScreenLoc(new Vector2(Game1.map.xMin,0f),1f).X < -20f)
			{
				Game1.map.xMin += Game1.frameTime*100f;
			}

			float oldFrame = frame;

		
			switch(mode)
			{
			default:
				break;
			case 2:
				frame += Game1.frameTime;

				if (frame > 0.5f)

				{
					// Once past 0.5, the left transition is disabled again on every tick.
					Game1.map.transMgr.canTransLeft = false;
				}

				if (oldFrame <= 0.5f && frame > 0.5f)
				{
					Sound.PlaySnd(Sound.Category.FX, "poweroff");
				}

				if (oldFrame <= 1.5f && frame > 1.5f)
				{
					Sound.PlaySnd(Sound.Category.FX, "poweroff");
				}
				break;

			case 1:
				frame += Game1.frameTime*4f;

				if (oldFrame < 6f && frame >= 6f)
				{
					Sound.PlaySnd(Sound.Category.FX, "poweron");
				}

				if (frame >= 10f)
				{
					Kill();
				}
				break;
			}

			base.Update();
		}

		internal override void SetGradients(MapEdit.map.MapFX mapFx)
		{
			float colorMix = frame;
			if (mode == 1)
			{
				colorMix = 10f - frame;
			}

			// The effect starts once the amount passes 1 and reaches full strength at 3. For
			// example, an amount of 2 gives a draw of 0.5, which lowers each burn channel by 1.
			float colorFrame = colorMix - 1f;

			if (colorFrame > 0f)
			{
				float colorDraw = colorFrame/2f;
				if (colorDraw > 1f)
				{
					colorDraw = 1f;
				}

				mapFx.burnR -= colorDraw*2f;
				mapFx.burnG -= colorDraw*2f;
				mapFx.burnB -= colorDraw*2f;

				mapFx.brite -= colorDraw*0.1f;

				mapFx.gamma += colorDraw*0.05f;
		
			}
		}

		internal override float GetLayerBrite(int l)
		{
			float colorMix = frame;
			if (mode == 1)
			{
				colorMix = 10f - frame;
			}

			// Layers 0, 1 and 2 start dimming at amounts 0.5, 1.5 and 2.5. Each ramps over one
			// unit with a random 0–0.1 jitter for flicker, and the floors are 0.15, 0.55 and 0.2.
			// Other layers stay at 1.
			if (l == 0 && colorMix > 0.5f)
			{
				float colorFrame = colorMix-0.5f + Rand.GetRandomFloat(0f,0.1f);
				float colorDraw = colorFrame;
				if (colorDraw > 1f)
				{
					colorDraw = 1f;
				}

				return 1f - colorDraw*0.85f;
			}
			
			if (l == 1 && colorMix > 1.5f)
			{
				float colorFrame = colorMix-1.5f + Rand.GetRandomFloat(0f,0.1f);
				float colorDraw = colorFrame;
				if (colorDraw > 1f)
				{
					colorDraw = 1f;
				}


				return 1f - colorDraw*0.45f;
			}
			if (l == 2 && colorMix > 2.5f)
			{
				float colorFrame = colorMix-2.5f + Rand.GetRandomFloat(0f,0.1f);
				float colorDraw = colorFrame;
				if (colorDraw > 1f)
				{
					colorDraw = 1f;
				}

				return 1f - colorDraw*0.8f;
			}
			return 1f;
		}
	
	}
}
