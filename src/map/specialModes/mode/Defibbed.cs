/*
 * Plays a scripted cutscene. Init reloads a map and marks world-map nodes completed. It lays each
 * existing player in slots 0 to 3 on the ground with a paramedic four slots higher, and it spawns
 * bosses in slots 8 to 11 and zombies in 12 to 15. Update advances frame through a fixed timeline:
 * a pan to slot 8, four flashed boss close-ups from 6, bosses leaving right from 9, and the end of
 * the mode at 16. UpdateScroll, SetGradients and Update must agree on these frame windows;
 * origVec, destVec and origZoom carry the camera state between them.
 */
using CharlieWin.character;
using CharlieWin.draw;
using CharlieWin.netplay;
using CharlieWin.sfx;
using IniParser;
using IniParser.Model;
using MapEdit.map;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
	public class Defibbed : SpecialMode
	{
		public const int CHAR_MORTIMER = 8;

		public const int CHAR_TEPES = 9;

		public const int CHAR_CIRCE = 10;

		public const int CHAR_BAAL = 11;

		internal override bool GetBlockAI()
		{
			return true;
		}

		public override void Init()
		{
			frame = 0f;
			Game1.Clear();
			// The ini is read on every Init; bool.Parse throws unless the value is true or false
			// in any letter case.
			var parser = new FileIniDataParser();
			IniData data = parser.ReadFile("Revamp_Configuration.ini");
			if (bool.Parse(data["Gameplay"]["PaxDemoMode"]))
			{
				Game1.map.Read("map/data/pdemo0.zax");
			}
			else
			{
				Game1.map.Read("map/data/street.zax");
			}
			if (Game1.worldMap.GetMapIsNode("hell"))
			{
				Game1.player.SetCompletedMap("hell");
			}
			if (Game1.worldMap.GetMapIsNode("street"))
			{
				Game1.player.SetCompletedMap("street");
			}
			Game1.player.LeftMapInit();
			Game1.map.transMgr.Clear();
			// Each existing player gets a fixed ground spot, and its paramedic gets a per-defIdx
			// offset mirrored by facing; an unlisted defIdx leaves the paramedic on the player's
			// spot.
			for (int i = 0; i < 4; i++)
			{
				if (Game1.character[i].exists)
				{
					switch (i)
					{
					case 0:
						Game1.character[i].loc = new Vector3(545f, 800f, 0f);
						break;
					case 1:
						Game1.character[i].loc = new Vector3(960f, 970f, 0f);
						break;
					case 2:
						Game1.character[i].loc = new Vector3(1270f, 850f, 0f);
						break;
					case 3:
						Game1.character[i].loc = new Vector3(1500f, 960f, 0f);
						break;
					}
					Vector3 paramedicLoc = Game1.character[i].loc;
					Game1.character[i].face = Rand.GetRandomInt(0, 2);
					// faceSign flips the X offset, e.g. defIdx 1 facing left puts the paramedic
					// 79.06 units right of the player.
					float faceSign = (Game1.character[i].face != Character.FACE_RIGHT) ? (-1f) : 1f;
					switch (Game1.character[i].defIdx)
					{
					case 0:
						paramedicLoc.X -= 48.31f * faceSign;
						paramedicLoc.Y -= 4.39f;
						break;
					case 1:
						paramedicLoc.X -= 79.06f * faceSign;
						paramedicLoc.Y -= 4.39f;
						break;
					case 2:
						paramedicLoc.X -= 79.06f * faceSign;
						paramedicLoc.Y -= 32.21f;
						break;
					case 3:
						paramedicLoc.X -= 128.84f * faceSign;
						paramedicLoc.Y -= 125.55f;
						break;
					case 4:
						paramedicLoc.X -= 48.31f * faceSign;
						paramedicLoc.Y -= 4.39f;
						break;
					}
					Game1.character[i + 4].Init(paramedicLoc, -1, "paramedic", Character.Team.GoodGuys);
					// Both animations start from one shared random frame so the pair stays in
					// step.
					float startFrame = Rand.GetRandomFloat(0f, 55f);
					Game1.character[i].state = Character.STATE_GROUND;
					Game1.character[i + 4].state = Character.STATE_GROUND;
					Game1.character[i].cAnim.SetAnimation("defibbed", true);
					Game1.character[i + 4].cAnim.SetAnimation("defib", true);
					Game1.character[i].cAnim.frame = startFrame;
					Game1.character[i + 4].cAnim.frame = startFrame;
				}
			}
			// Update, UpdateScroll and SetGradients address these four bosses through the slot
			// constants, so the slots must not change.
			Game1.character[CHAR_MORTIMER].Init(new Vector3(1845f, 850f, 0f), -1, "mortimer", Character.Team.BadGuys);
			Game1.character[CHAR_TEPES].Init(new Vector3(2045f, 700f, 0f), -1, "tepes", Character.Team.BadGuys);
			Game1.character[CHAR_CIRCE].Init(new Vector3(2245f, 900f, 0f), -1, "circe", Character.Team.BadGuys);
			Game1.character[CHAR_BAAL].Init(new Vector3(2445f, 1100f, 0f), -1, "baal", Character.Team.BadGuys);
			Game1.character[CHAR_MORTIMER].cAnim.SetAnimation("murder");
			Game1.character[12].Init(new Vector3(1645f, 750f, 0f), -1, "zombie", Character.Team.BadGuys);
			Game1.character[13].Init(new Vector3(1765f, 1000f, 0f), -1, "zombie", Character.Team.BadGuys);
			Game1.character[14].Init(new Vector3(2045f, 800f, 0f), -1, "zombie", Character.Team.BadGuys);
			Game1.character[15].Init(new Vector3(2065f, 1150f, 0f), -1, "zombie", Character.Team.BadGuys);
			for (int j = 12; j < 16; j++)
			{
				Game1.character[j].cAnim.key = Rand.GetRandomInt(0, 20);
			}
			Music.SetMusic(Music.TRACK_RAINDRONE);
			base.Init();
		}

		/// <summary>
		/// Repeats the offset table from Init so paramedics follow their players; it does not check
		/// exists, so all four paramedic slots are moved.
		/// </summary>
		private void SetParamedicLocs()
		{
			for (int i = 0; i < 4; i++)
			{
				Vector3 paramedicLoc = Game1.character[i].loc;
				float faceSign = (Game1.character[i].face != Character.FACE_RIGHT) ? (-1f) : 1f;
				switch (Game1.character[i].defIdx)
				{
				case 0:
					paramedicLoc.X -= 48.31f * faceSign;
					paramedicLoc.Y -= 4.39f;
					break;
				case 1:
					paramedicLoc.X -= 79.06f * faceSign;
					paramedicLoc.Y -= 4.39f;
					break;
				case 2:
					paramedicLoc.X -= 79.06f * faceSign;
					paramedicLoc.Y -= 32.21f;
					break;
				case 3:
					paramedicLoc.X -= 128.84f * faceSign;
					paramedicLoc.Y -= 140.55f;
					break;
				case 4:
					paramedicLoc.X -= 48.31f * faceSign;
					paramedicLoc.Y -= 4.39f;
					break;
				}
				Game1.character[i + 4].loc = paramedicLoc;
			}
		}

		public override bool IsAnimatedInvUse()
		{
			return false;
		}

		internal override bool GetBucketBlock()
		{
			return true;
		}

		public override bool CanShowInv(int ID)
		{
			return false;
		}

		internal override bool CanJoin()
		{
			return false;
		}

		internal override void SetGradients(MapFX mapFx)
		{
			float flash = 0f;
			float red = 0f;
			float green = 0f;
			float blue = 0f;
			// Four 0.3-second flashes, one per boss reveal; tint weights rise from 0 over each
			// window while flash falls, and effects apply only while flash is above 0.1.
			if (frame >= 6f && frame < 6.3f)
			{
				flash = 6.3f - frame;
				red = frame - 6f;
			}
			if (frame >= 6.3f && frame < 6.6f)
			{
				flash = 6.6f - frame;
				blue = frame - 6.3f;
			}
			if (frame >= 6.6f && frame < 6.9f)
			{
				flash = 6.9f - frame;
				green = frame - 6.6f;
			}
			if (frame >= 6.9f && frame < 8f)
			{
				// The last window runs to 8, but flash falls below 0.1 at 7.1, so the flash ends
				// there.
				flash = 7.2f - frame;
				red = frame - 6.9f;
			}
			// E.g. at frame 6.1 flash is 0.2 and red 0.1: saturation drops 0.4, gamma 0.2, and bR
			// rises 0.2.
			if (flash > 0.1f)
			{
				mapFx.sat -= flash * 2f;
				mapFx.gamma -= flash;
				mapFx.bR += red * 2f;
				mapFx.bG += green * 2f;
				mapFx.bB += blue * 2f;
			}
		}

		internal override void UpdateScroll()
		{
			// Y and zoom are captured until frame 3 (X through Update's origVec capture). From 3
			// to 5 X eases by cosine progress to slot 8's X, it holds until 12, and from 12 to 14
			// it eases back as (14-frame)/2 runs from 1 to 0.
			if (frame > 3f)
			{
				destVec.X = Game1.character[CHAR_MORTIMER].loc.X;
				destVec.Y = origVec.Y;
				if (frame < 5f)
				{
					MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg((frame - 3f) / 2f);
				}
				else if (frame < 12f)
				{
					MapEdit.ScrollManager.scroll.X = destVec.X;
					MapEdit.ScrollManager.scroll.Y = origVec.Y;
					MapEdit.ScrollManager.zoom = origZoom;
					// Close-ups sit 300 units above slots 9, 11, 10 and 8 in turn at zoom -4,
					// matching the flash windows. Each opens with a shake of up to 0.1*200 = 20
					// units per axis that decays to 0 within 0.1.
					if (frame > 6f && frame < 11f)
					{
						if (frame >= 6f && frame < 6.3f)
						{
							MapEdit.ScrollManager.scroll = new Vector2(Game1.character[CHAR_TEPES].loc.X, Game1.character[CHAR_TEPES].loc.Y - 300f);
							MapEdit.ScrollManager.zoom = -4f;
							if (frame < 6.1f)
							{
								MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * (6.1f - frame) * 200f;
							}
						}
						if (frame >= 6.3f && frame < 6.6f)
						{
							MapEdit.ScrollManager.scroll = new Vector2(Game1.character[CHAR_BAAL].loc.X, Game1.character[CHAR_BAAL].loc.Y - 300f);
							MapEdit.ScrollManager.zoom = -4f;
							if (frame < 6.4f)
							{
								MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * (6.4f - frame) * 200f;
							}
						}
						if (frame >= 6.6f && frame < 6.9f)
						{
							MapEdit.ScrollManager.scroll = new Vector2(Game1.character[CHAR_CIRCE].loc.X, Game1.character[CHAR_CIRCE].loc.Y - 300f);
							MapEdit.ScrollManager.zoom = -4f;
							if (frame < 6.7f)
							{
								MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * (6.7f - frame) * 200f;
							}
						}
						if (frame >= 6.9f && frame < 8f)
						{
							MapEdit.ScrollManager.scroll = new Vector2(Game1.character[CHAR_MORTIMER].loc.X, Game1.character[CHAR_MORTIMER].loc.Y - 300f);
							MapEdit.ScrollManager.zoom = -4f;
							if (frame < 7f)
							{
								MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * (7f - frame) * 200f;
							}
						}
						if (frame >= 8f)
						{
							// From 8 to 11 zoom and view ease from the last close-up to the held
							// pan position; at 11 the progress is 1, so the hold that follows
							// starts without a jump.
							MapEdit.ScrollManager.zoom = -4f + (origZoom - -4f) * Trig.GetCosProg((frame - 8f) / 3f);
							MapEdit.ScrollManager.scroll = new Vector2(Game1.character[CHAR_MORTIMER].loc.X, Game1.character[CHAR_MORTIMER].loc.Y - 300f) + (new Vector2(destVec.X, origVec.Y) - new Vector2(Game1.character[CHAR_MORTIMER].loc.X, Game1.character[CHAR_MORTIMER].loc.Y - 300f)) * Trig.GetCosProg((frame - 8f) / 3f);
						}
					}
				}
				else if (frame < 14f)
				{
					MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg((14f - frame) / 2f);
				}
				else
				{
					MapEdit.ScrollManager.scroll.X = origVec.X;
				}
			}
			else
			{
				origVec.Y = MapEdit.ScrollManager.scroll.Y;
				origZoom = MapEdit.ScrollManager.zoom;
			}
		}

		internal override bool GetCinemaBars()
		{
			return true;
		}

		public override float GetMusicFilter()
		{
			// Rises linearly from 0 to 1 over the first 5 units, e.g. 0.5 at frame 2.5.
			if (frame < 5f)
			{
				return frame / 5f;
			}
			return 1f;
		}

		public override void Update()
		{
			float prevFrame = frame;
			frame += Game1.frameTime;
			if (frame < 3f)
			{
				// origVec tracks the live camera until 3, the frame at which UpdateScroll begins
				// panning away from it.
				origVec = MapEdit.ScrollManager.scroll;
			}
			if (prevFrame < 8.2f && frame >= 8.2f)
			{
				Game1.character[CHAR_MORTIMER].cAnim.SetAnimation("murdera");
			}
			// Slots 8 to 15 are reset to an idle job, facing left, on every update.
			for (int i = 8; i < 16; i++)
			{
				Game1.character[i].charAI.job = CharlieWin.ai.AI.JOB_IDLE;
				Game1.character[i].charAI.jobFrame = 1f;
				Game1.character[i].face = Character.FACE_LEFT;
			}
			// Each test fires on the update that passes its threshold, so the sound marks the
			// start of each flash window.
			if ((prevFrame <= 6f && frame > 6f) || (prevFrame <= 6.3f && frame > 6.3f) || (prevFrame <= 6.6f && frame > 6.6f) || (prevFrame <= 6.9f && frame > 6.9f))
			{
				Sound.PlaySnd(Sound.Category.FX, "freakfx");
			}
			// Only the host repositions paramedics, and only before frame 9.
			if (NetSession.IsHost() && frame < 9f)
			{
				SetParamedicLocs();
			}
			// Bosses leave right in a stagger: slot 11 at 9 (pressing up from 9.25), slot 9 at 10,
			// slot 10 at 10.5 and slot 8 at 12; the flags are set again on every later update.
			if (frame > 9f)
			{
				Game1.character[CHAR_BAAL].charKeys.keyRight = true;
				if (frame > 9.25f)
				{
					Game1.character[CHAR_BAAL].charKeys.keyUp = true;
				}
			}
			if (frame > 10f)
			{
				Game1.character[CHAR_TEPES].charKeys.keyRight = true;
			}
			if (frame > 10.5f)
			{
				Game1.character[CHAR_CIRCE].charKeys.keyRight = true;
			}
			if (frame > 12f)
			{
				Game1.character[CHAR_MORTIMER].charKeys.keyRight = true;
			}
			if (prevFrame < 13f && frame >= 13f)
			{
				Music.SetMusic(Music.TRACK_RAIN);
			}
			// At 16 the mail is sent, players and paramedics get their final animations, the mode
			// kills itself, and bosses 8 to 11 are removed; zombies stay.
			if (frame > 16f)
			{
				CharlieWin.player.squiddlus.PlayerEmail.SendEmail(CharlieWin.player.squiddlus.EmailBank.EMAIL_PAUL_1_CHARLIE, 0);
				for (int j = 0; j < 4; j++)
				{
					if (Game1.character[j].exists)
					{
						Game1.character[j].cAnim.SetAnimation("land", true);
						Game1.character[j + 4].cAnim.SetAnimation("ping", true);
					}
				}
				Kill();
				for (int k = 8; k < 12; k++)
				{
					Game1.character[k].exists = false;
				}
			}
			base.Update();
		}

		internal override void DrawFore()
		{
			if (frame < 0.5f)
			{
				// For the first 0.5 units a burst near the centre and an additive white fill fade
				// out. flashBrite starts at 2 and Color clamps it to 1, so the fill is full white
				// until 0.25 and fades to 0 by 0.5.
				FXDraw.SetBurst(Rand.GetRandomVec2(0.49f, 0.51f, 0.49f, 0.51f), (0.5f - frame) * 2f);
				SpriteTools.BeginAdditive();
				float flashBrite = (0.5f - frame) * 4f;
				SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(flashBrite, flashBrite, flashBrite, 1f));
				SpriteTools.End();
			}
		}

		internal override bool GetHideHUD()
		{
			return true;
		}
	}
}
