/*
 * Scripts a scene in which two characters at slots 8 and 9 walk in and call up a storm, followed
 * by a handoff to catalog mode 36. Update runs the frame timer, fast for the first stretch, and
 * fires one-shot events whenever the timer crosses set times. Between 8.5 and 18 it spawns random
 * particles and foreground characters around the camera. SetGradients and UpdateScroll both derive
 * the same storm strength from the frame, which drives the colour shift and camera shake together.
 * After 20 it cleans up and starts mode 36.
 */
using System;
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.draw;
using CharlieWin.map.bucket;
using CharlieWin.particles;
using CharlieWin.sfx;

namespace CharlieWin.map.specialModes.mode
{
	
	public class GroceryGhostMode : SpecialMode
	{
		const int TEPES_IDX = 8;
		const int CIRCE_IDX = 9;

		public override void Init()
		{
			mode = 0;

			frame = 0f;
			
			origVec = MapEdit.ScrollManager.scroll;
			origZoom = MapEdit.ScrollManager.zoom;

			destVec = new Vector2(7000f,800f);
			destZoom = -10f;
					

			Game1.character[CIRCE_IDX].Init(new Vector3(7500f,1100f,0f),-1, "circe", CharlieWin.character.Character.Team.BadGuys);
			Game1.character[CIRCE_IDX].face = 0;
			// Both characters get aiDef 0 and face 0 so they walk left only when Update presses
			// the key.
			Game1.character[CIRCE_IDX].charAI.aiDef = 0;

			Game1.character[TEPES_IDX].Init(new Vector3(7400f,900f,0f),-1, "tepes", CharlieWin.character.Character.Team.BadGuys);
			Game1.character[TEPES_IDX].face = 0;
			Game1.character[TEPES_IDX].charAI.aiDef = 0;

			base.Init();
		}


		internal override bool GetHideHUD()
		{
			return true;
		}

		public override int GetCharMove(int ID)
		{
			return 3;
		}

		internal override bool GetCinemaBars() { return true; }		
		internal override bool GetNoToasts() { return true; }
		
		public override void Update()
		{
			float oldFrame = frame;
			frame += Game1.frameTime;
				
			// Below 5 the frame gains an extra twice the frame time, so the opening runs at triple
			// speed; frame 5 comes after about 1.67 seconds.
			if (frame < 5f)
			{
				frame += Game1.frameTime*2f;
			}

			if (frame < 10f)
			{
				// Until 10, the camera target X follows the slot 9 character as it walks.
				destVec.X = Game1.character[CIRCE_IDX].loc.X;
			}

			if (frame < 7f)
			{
				Game1.character[CIRCE_IDX].charKeys.keyLeft = true;
			}
			if (frame < 6f)
			{
				Game1.character[TEPES_IDX].charKeys.keyLeft = true;
			}

	
			if (frame > 8.1f && oldFrame <= 8.1f)
			{
				Game1.character[CIRCE_IDX].cAnim.SetAnimation("activate");
			}

			if (frame > 8.2f)
			{
				if (oldFrame <= 8.2f)
				{
					Sound.PlaySnd(Sound.Category.FX, "thunder");
				}

				// Truncating frame*5 detects crossing each 0.2 step, so from 8.2 on there is a 10%
				// roll five times per timer unit, for a flash and one of two thunder sounds.
				if ((int)(oldFrame*5f) != (int)(frame*5f))
				{
					if (Rand.CoinToss(0.1f))
					{
						Game1.camMgr.fxBrite[6].Set();
						if (Rand.CoinToss(0.5f))
						{
							Sound.PlaySnd(Sound.Category.FX, "thunder");
						}
						else
						{
							Sound.PlaySnd(Sound.Category.FX, "thunder2");
						}
					}
				}

			}

			if (frame > 18f && oldFrame <= 18f)
			{
				Bucket.MakeRunningClerk();
			}
			if (frame > 18.7f && oldFrame <= 18.7f)
			{
				Bucket.MakeRunningClerk();
			}
			if (frame > 19.5f && oldFrame <= 19.5f)
			{
				Bucket.MakeRunningClerk();
			}

			if (frame > 8.5f && frame < 18f)
			{
				// Using the same truncation at ×20 gives one skull particle per 0.05 timer units.
				// Each is placed within ±800 by ±400 of the current scroll, and its frame is set
				// only if the add returns a valid index.
				if (((int)(oldFrame*20f) != (int)(frame*20f)))
				{
					int newP = Game1.pMan.AddParticle(ParticleCatalog.SOUL_SKULL, Rand.GetRandomVec3(-800f,800f,-400f,400f,0f,0f) + new Vector3(MapEdit.ScrollManager.scroll.X, MapEdit.ScrollManager.scroll.Y,0f),Rand.GetRandomVec3(-400f,400f,-100f,100f,0f,1500f),0f,0f,0,-1);
					if (newP > -1)
					{
						Game1.pMan.particle[newP].frame = 0.5f;
					}
				}
			}

			// Ten fixed one-shot times spawn foreground characters from 900 left to 100 right of
			// the scroll X, 350 below it.
			if ((frame > 12f && oldFrame <= 12f) ||
				(frame > 13.1f && oldFrame <= 13.1f) ||
				(frame > 13.2f && oldFrame <= 13.2f) ||
				(frame > 14 && oldFrame <= 14f) ||
				(frame > 15.2f && oldFrame <= 15.2f) ||
				(frame > 16f && oldFrame <= 16f) ||
				(frame > 16.2f && oldFrame <= 16.2f) ||
				(frame > 16.5f && oldFrame <= 16.5f) ||
				(frame > 16.6f && oldFrame <= 16.6f) ||
				(frame > 16.8f && oldFrame <= 16.8f))

			{
				Game1.foreCharMgr.AddChar(new Vector3(MapEdit.ScrollManager.scroll.X + Rand.GetRandomFloat(-900f,100f), MapEdit.ScrollManager.scroll.Y + 350f,0f), "spring", 0,0,-6f,"beastie",0f);
			}
		
			if (frame > 20f)
			{
				Game1.character[TEPES_IDX].exists = false;
				Game1.character[CIRCE_IDX].exists = false;

				Game1.foreCharMgr.Clear();

				// Handing over to catalog mode 36 ends this scene; the characters and foreground
				// characters are cleared first so none remain in it.
				Game1.map.specialModeMgr.Init(36);
			}

			base.Update();
		}
		

		internal override bool GetGrindDraw()
		{
			return true;
		}


		
		internal override void SetGradients(MapEdit.map.MapFX mapFx)
		{

		
			if (frame > 8.5f)
			{
				// Storm strength ramps from 0 at 8.5 to a cap of 0.9 at 9.4. After 19 it becomes
				// 20 − frame: it first steps up to 1, then falls to 0 at 20; for example, at 19.5
				// it is 0.5.
				float colorMix = frame - 8.5f;
				float colorDraw = colorMix;
				if (colorDraw > 0.9f)
				{
					colorDraw = 0.9f;
				}
				if (frame > 19f)
				{
					colorDraw = 20f - frame;
				}

				mapFx.sat -= colorDraw*0.5f;
				mapFx.brite -= colorDraw*0.85f;
				// Brightness is lowered in proportion to strength but is never allowed below 0.5.
				if (mapFx.brite < 0.5f)
				{
					mapFx.brite = 0.5f;
				}

				mapFx.gamma += colorDraw*0.1f;
				mapFx.bR += colorDraw;
				mapFx.bB += colorDraw;

				mapFx.tR -= colorDraw;
				mapFx.tG -= colorDraw;
				mapFx.tB -= colorDraw;

				// The burst centre circles the middle of the screen with radius 0.25, at an angle
				// of frame radians.
				FXDraw.SetBurst(new Vector2(0.5f,0.5f) + new Vector2((float)Math.Cos(frame),(float)Math.Sin(frame))*new Vector2(0.25f,0.25f),0.25f*colorDraw);
			}
			
			base.SetGradients(mapFx);
		}

		internal override void UpdateScroll()
		{
			if (frame < 5f)
			{
				MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X-origVec.X)*Trig.GetCosProg(frame/5f);
				MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y-origVec.Y)*Trig.GetCosProg(frame/5f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom-origZoom) * Trig.GetCosProg(frame/5f);
			}
			else if (frame < 10)
			{
				MapEdit.ScrollManager.scroll.X = destVec.X;
				MapEdit.ScrollManager.scroll.Y = destVec.Y;
				MapEdit.ScrollManager.zoom = destZoom;
			}
			else if (frame < 20)
			{
				// Eases back over 10–20. In addition, zoom dips by a sine that peaks at frame 15,
				// where sin(π/2)*5 takes 5 off the zoom.
				MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X-origVec.X)*Trig.GetCosProg((20f-frame)/10f);
				MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y-origVec.Y)*Trig.GetCosProg((20f-frame)/10f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom-origZoom) *  Trig.GetCosProg((20f-frame)/10f);
			
				MapEdit.ScrollManager.zoom -= (float)(Math.Sin(((frame-10f)/10f)*Math.PI)*5f);
			}
			else
			{
				MapEdit.ScrollManager.scroll.X = origVec.X;
				MapEdit.ScrollManager.scroll.Y = origVec.Y;
				MapEdit.ScrollManager.zoom = origZoom;
			}


			if (frame > 8.5f)
			{
				// The same strength formula as in SetGradients, so the shake follows the colour
				// shift: a random offset of up to ±10 × strength on each axis.
				float colorMix = frame - 8.5f;
				float colorDraw = colorMix;
				if (colorDraw > 0.9f)
				{
					colorDraw = 0.9f;
				}
				if (frame > 19f)
				{
					colorDraw = 20f - frame;
				}

				MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f,1f,-1f,1f)*colorDraw*10f;
			}

			base.UpdateScroll();
		}
	
	}
}
