/*
 * Runs the game's boot sequence and draws the splash screens while it does. The constructor calls
 * Load synchronously, so every asset below is read and both load flags are set before the
 * constructor returns. Load reads the texture sheet catalog and swaps each character's skin files
 * according to the ini settings. It then loads the sheets, character definitions, monsters, map,
 * scenes and the load group catalog. After that, the caller drives Update and Draw each frame.
 * Update advances loadFrame, and Draw turns it into a timeline: first logo, second logo, a jump to
 * 14, the autosave notice, then the background loader once loadFrame passes 19.
 */
using System;
using CharlieWin;
using CharlieWin.draw;
using CharlieWin.loading;
using CharlieWin.loading.loadgroup;
using CharlieWin.loot;
using CharlieWin.map;
using CharlieWin.monster;
using CharlieWin.sfx;
using CharlieWin.text;
using CharlieXBLA.xdktools;
using IniParser;
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit.TextureSheet;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Text;
using xCharEdit.Character;

namespace CharlieWin.loading
{
	public class Loader
	{
		/// <summary>
		/// Set inside Load, after the map, scenes and load groups are ready but before the last six
		/// sheets are loaded; Update needs it before it can set isDone.
		/// </summary>
		public bool isLoaded = false;

		/// <summary>
		/// Set at the very end of Load, after the final sheets have loaded.
		/// </summary>
		public bool isTotallyLoaded = false;

		/// <summary>
		/// Timeline position that Draw uses to pick its phase: below 3 is the first logo, 3 to 6
		/// the second, 14 to 19 the autosave notice, and past 19 the background loader.
		/// </summary>
		public float loadFrame = 0f;

		/// <summary>
		/// Draw subtracts this from 1 to get the overall fade once isLoaded is set.
		/// </summary>
		public float loadOutFrame = 0f;

		private bool loadStart = true;

		public bool isDone = false;

		private ContentManager Content;

		/// <summary>
		/// Update adds frame time to this, but Draw overwrites it with loadFrame minus 17 on every
		/// frame that is not done.
		/// </summary>
		private float loadPhaseFrame = 0;
		private int loadPhase = 0;
		private EffectPass pass;
        private GameServiceContainer gameServiceContainer;

        private float needMainPlayerFrame = -1;

        /// <summary>
        /// The five autosave notice lines, drawn in array order during the 14 to 19 phase.
        /// </summary>
        System.Text.StringBuilder[] autoSaveStr;

        public Loader(ContentManager Content, GameServiceContainer gameServiceContainer)
		{
			this.Content = Content;
            this.gameServiceContainer = gameServiceContainer;

            autoSaveStr = new StringBuilder[]{
                new StringBuilder(CharlieText.autosave1),
                new StringBuilder(CharlieText.autosave2),
                new StringBuilder(CharlieText.autosave3),
                new StringBuilder(CharlieText.autosave4),
                new StringBuilder(CharlieText.autosave5),
            };

            loadStart = true;
            // Every asset in Load is read here, before any Update or Draw call.
            Load();
		}

        public bool regionww = false;

		public void Update()
		{
            // Between 10 and 11.5, time runs at 0.65 speed. Draw, though, jumps any value from 6
            // up to 14 straight to 14, so this range only has an effect if Update reaches it
            // before Draw has run.
            if (loadFrame > 10f && loadFrame < 11.5f)
            {
                loadFrame += Game1.frameTime * 0.65f;
            }
            else
            {
                loadFrame += Game1.frameTime;
            }
            // When regionww is set, any value from 9 up to 14 jumps straight to the autosave
            // phase.
            if (regionww && loadFrame >= 9f && loadFrame < 14f) // hacky
                loadFrame = 14f;

			loadPhaseFrame += Game1.frameTime;

			// Music is marked ready once the first second of the timeline has passed, provided
			// Music has already been initialised.
			if (loadFrame > 1f && Music.isInited)
			{
				Music.isReady = true;
			}
			// Loading has already finished in the constructor, so isDone in practice waits only
			// for the timeline to reach the end of the autosave phase at 19.
			if (isLoaded && loadFrame >= 19f)
			{
				isDone = true;
			}
		}

        private void Load()
		{
            FileIniDataParser fileIniDataParser = new FileIniDataParser();
            // The Textures section of this ini drives the character skin swap below; ReadFile
            // throws if the file cannot be read.
            IniParser.Model.IniData ini = fileIniDataParser.ReadFile("Revamp_Configuration.ini");

			Sound.Init();
			PresenceMgr.Init();
            // CharlieText.Culture wins if it is set. Japanese selects the Japanese font and text
            // mode, and every other language falls back to the European text.
            CultureInfo currentCulture = CharlieText.Culture ?? CultureInfo.CurrentUICulture;
            switch (currentCulture.TwoLetterISOLanguageName)
            {
                case "ja":
                    Text.language = Text.LANGUAGE_JAPAN;
                    Game1.jpTextTex = Content.Load<SpriteFont>("SpriteFont1_JPN");

                    break;
                default:
                    Text.language = Text.LANGUAGE_EURO;
                    break;
            }

			Game1.textures = new Dictionary<string, XTexture>();
			// master.zcm begins with a sheet count, followed by that many sheet records, each read
			// by the XTexture constructor in turn.
			BinaryReader binaryReader = new BinaryReader(File.Open("gfx/master.zcm", FileMode.Open, FileAccess.Read));
			int sheetCount = binaryReader.ReadInt32();
			for (int i = 0; i < sheetCount; i++)
			{
                // Each sheet gets its own ContentManager rooted at Content.
                ContentManager contentManager = new ContentManager(gameServiceContainer, "Content");
                XTexture xTexture = new XTexture(binaryReader, contentManager);
				Game1.textures.Add(xTexture.name, xTexture);
			}
			
			RelicMgr.Init();
			
			Game1.glowTexture = Content.Load<Texture2D>("gfx/glow");

            if (!Directory.Exists("Custom"))
            {
                Directory.CreateDirectory(@"Custom");
            }
            if (!Directory.Exists("IMPORTANT"))
            {
                Directory.CreateDirectory(@"IMPORTANT");
            }

            string[] charaArr = new string[] { "Rex", "Charlie", "Lester", "Kelly", "Tommy" };
            string[] hairlessCharaArr = new string[] { "RexHair", "CharlieHair", "LesterHair", "KellyHair", "TommyHair" };

            foreach (string chara in charaArr)
            {
                // bool.Parse throws if the Active key is missing or is not "True" or "False",
                // ignoring case.
                if (bool.Parse(ini["Textures"]["Custom" + chara + "Active"]))
                {
                    // SET TEXTURE
                    string characterMainTex = "";
                    string characterMainTexInstalled = "Content/gfx/" + chara.ToLower() + ".xnb";
                    // Only Charlie, Lester and Kelly have a separate hat hair texture; the other
                    // two characters skip the hair branch entirely.
                    if (chara == "Charlie" || chara == "Lester" || chara == "Kelly")
                    {
                        characterMainTex = "Content/gfx/hat_" + chara.ToLower() + "hair.xnb";
                    }
                    string characterMainTexCustom = "Custom/" + ini["Textures"]["Custom" + chara + "Texture"] + ".xnb";
                    string characterMainHairTexCustom = "";
                    string characterMainTexBackup = "IMPORTANT/" + chara.ToLower() + ".xnb";
                    string characterMainHairTexBackup = "IMPORTANT/hat_" + chara.ToLower() + "hair.xnb";
                    // The installed file is backed up to IMPORTANT only the first time, so later
                    // swaps never overwrite the original copy. If Custom/<name>.xnb is missing,
                    // the File.Copy that follows throws.
                    if (File.Exists(characterMainTexInstalled))
                    {
                        if (!File.Exists(characterMainTexBackup))
                        {
                            File.Copy(characterMainTexInstalled, characterMainTexBackup);
                        }
                        // The swap runs before any LoadContent call below.
                        File.Copy(characterMainTexCustom, characterMainTexInstalled, true);
                    }
                    // FOR THE HAIR
                    if (!String.IsNullOrEmpty(characterMainTex))
                    {
                        characterMainHairTexCustom = "Custom/hat_" + ini["Textures"]["Custom" + chara + "Texture"] + "hair.xnb";

                        if (File.Exists(characterMainTex))
                        {
                            if (!File.Exists(characterMainHairTexBackup))
                            {
                                File.Copy(characterMainTex, characterMainHairTexBackup);
                            }
                            File.Copy(characterMainHairTexCustom, characterMainTex, true);
                        }
                    }
                }
                else
                {
                    // With the custom skin off, the original is restored from IMPORTANT if a
                    // backup exists; with no backup, the installed file is left as it is.
                    string characterMainTexInstalled = "Content/gfx/" + chara.ToLower() + ".xnb";
                    string characterMainTexBackup = "IMPORTANT/" + chara.ToLower() + ".xnb";
                    string characterMainTex = "";
                    string characterMainHairTexBackup = "";
                    if (chara == "Charlie" || chara == "Lester" || chara == "Kelly")
                    {
                        characterMainTex = "Content/gfx/hat_" + chara.ToLower() + "hair.xnb";
                        characterMainHairTexBackup = "IMPORTANT/hat_" + chara.ToLower() + "hair.xnb";
                    }
                    
                    if (File.Exists(characterMainTexBackup))
                    {
                        File.Copy(characterMainTexBackup, characterMainTexInstalled, true);
                    }
                    // FOR THE HAIR
                    if (!String.IsNullOrEmpty(characterMainTex) && File.Exists(characterMainHairTexBackup))
                    {
                        File.Copy(characterMainHairTexBackup, characterMainTex, true);
                    }
                }
            }
            // These sheets are loaded by name and throw KeyNotFoundException if master.zcm did not
            // define them.
            Game1.textures["sprites"].LoadContent(true);
			Game1.textures["tommy"].LoadContent(true);
			Game1.textures["charlie"].LoadContent(true);
			Game1.textures["rex"].LoadContent(true);
			Game1.textures["kelly"].LoadContent(true);
			Game1.textures["lester"].LoadContent(true);
			Game1.textures["clouds"].LoadContent(true);
			Game1.textures["racks"].LoadContent(true);
			Game1.textures["items"].LoadContent(true);
			Game1.textures["weapons"].LoadContent(true);
			Game1.textures["weapongore"].LoadContent(true);
			Game1.textures["smashables"].LoadContent(true);
			Game1.textures["smashbits"].LoadContent(true);
			Game1.textures["food"].LoadContent(true);
			// After the named sheets, every sheet whose type is 1 is also loaded.
			foreach (XTexture xTexture2 in Game1.textures.Values)
			{
				if (xTexture2.type == 1)
				{
					xTexture2.LoadContent(true);
				}
			}
			binaryReader.Close();

			// Each definition's slot comes from the value in charDefList, so a value of 128 or
			// more throws. Only the indices listed below are loaded now; the rest are only
			// constructed.
			Game1.charDef = new CharDef[128];
            List<string> charStrings = new List<string>();
			foreach (KeyValuePair<string, int> data in Game1.charDefList.list)
			{
				Game1.charDef[data.Value] = new CharDef("character/data/" + data.Key + ".zsx", Game1.textures);
                charStrings.Add(data.Key);
			}
			Game1.charDef[0].Load();
			Game1.charDef[1].Load();
			Game1.charDef[2].Load();
			Game1.charDef[3].Load();
			Game1.charDef[4].Load();
			Game1.charDef[14].Load();
			Game1.charDef[17].Load();
			Game1.charDef[52].Load();
			Game1.charDef[51].Load();
			Game1.monsterMgr = new MonsterMgr();
			Game1.monsterMgr.Read();
			// The monster definitions are combined into an extra sheet under the key "chars"; Add
			// throws if master.zcm already holds that name.
			XTexture xTexture3 = new XTexture(Game1.nullTex, Game1.monsterMgr.GetDefsArray());
			Game1.textures.Add("chars", xTexture3);
			Game1.monsterMgr.charsTexture = Game1.textures["chars"];
			Game1.skullsTex = Content.Load<Texture2D>("gfx/skulls");
			Game1.staresTex = Content.Load<Texture2D>("gfx/stares");
			Game1.drawMgr.InitTextures();
			Game1.attribsTex = Content.Load<Texture2D>("gfx/attribs");
			Game1.gifSplodeTex = Content.Load<Texture2D>("gfx/gifsplode");
			Game1.worldMap.LoadContent(Content);
			Game1.map = new GameMap(Content);
			Game1.map.InitGameCharHazard();
			Game1.sceneMgr.Read("scene/data/city.zcx", Content);
			Game1.loadGroupCatalog.Load();
            Game1.bossToast.InitToastMgr();
			// isLoaded becomes true before these six sheets load, which is why isTotallyLoaded
			// exists as a separate flag.
			isLoaded = true;
            Game1.textures["punktroll"].LoadContent(true);
            Game1.textures["imp"].LoadContent(true);
            Game1.textures["goliath"].LoadContent(true);
            Game1.textures["worldmap"].LoadContent(true);
            Game1.textures["goobones"].LoadContent(true);
            Game1.textures["blackbones"].LoadContent(true);
			isTotallyLoaded = true;
		}

		public void Draw()
		{
			float alpha = 1f;
			// While loadFrame is below 1, alpha follows loadFrame; isLoaded then overrides it with
			// the fade-out value.
			if (loadFrame < 1f)
			{
				alpha = loadFrame;
			}
			if (isLoaded)
			{
				alpha = 1f - loadOutFrame;
			}
			SpriteTools.BeginAlpha();
            if (needMainPlayerFrame > 0)
            {
                if (needMainPlayerFrame >= 0.5f)
                {
                    alpha = (1f - needMainPlayerFrame) * 2;
                }
                else
                {
                    alpha = needMainPlayerFrame * 2;
                }
                DrawRoms();
            }else
            if (!isDone)
			{
				if (loadFrame < 3f)
				{
					alpha = GetLoadFrameAlpha(loadFrame);
					// Color is built from (R, G, B, A), so red stays at 1 while green, blue and
					// alpha take the fade value.
					SpriteTools.sprite.Draw(Game1.skaLogoTex, ScrollManager.screenSize / 2f, new Rectangle?(new Rectangle(0, 0, 400, 268)), new Color(new Vector4(1f, alpha, alpha, alpha)), 0f, new Vector2(200f, 134f), 1f, SpriteEffects.None, 1f);
				}
				else if (loadFrame < 6f)
				{
					alpha = GetLoadFrameAlpha(loadFrame - 3f);
					SpriteTools.sprite.Draw(Game1.trrLogoTex, ScrollManager.screenSize / 2f, new Rectangle?(new Rectangle(0, 0, 552, 600)), new Color(new Vector4(1f, alpha, alpha, alpha)), 0f, new Vector2(276f, 300f), 1f, SpriteEffects.None, 1f);
				}
                else if (loadFrame < 14)
                {
                    // Everything from 6 up to 14 is skipped by moving the timeline straight to the
                    // autosave phase.
                    loadFrame = 14;
                    
                }
                else if (loadFrame < 19)
                {
                    alpha = 1f;
                    // The text fades in over 0.5 and out over the last 0.5. For example, 14.2
                    // gives (14.2 − 14) × 2 = 0.4, and 18.8 gives (19 − 18.8) × 2 = 0.4.
                    if (loadFrame < 14.5f)
                        alpha = (loadFrame - 14f) * 2f;
                    if (loadFrame > 18.5f)
                        alpha = (19f - loadFrame) * 2f;

                 
                    for (int i = 0; i < 5; i++)
                    {
                        // Vertical offsets work out to −200, −165, −100, −65 and −30: each line
                        // steps 35, with an extra 30 gap after the second line.
                        Text.DrawText(autoSaveStr[i], ScrollManager.screenSize / 2 + new Vector2(0, -200 + i * 35 + (i > 1 ? 30 : 0)), new Color(1, alpha, alpha, alpha), 0.9f, 1);
                    }
                     
                    if (Game1.textures["sprites"].IsContentLoaded())
                    {
                        // Frame 157 of the sprites sheet is drawn below the text, rotating at
                        // twice the timeline value, and only once that sheet's content is loaded.
                        Game1.textures["sprites"].Draw(ScrollManager.screenSize / 2 + new Vector2(0, 100), 157, new Vector2(1, 1) * 0.9f, loadFrame * 2,1,alpha,alpha,alpha);
                    }
                }
				loadPhaseFrame = loadFrame - 17f;
				// Above 2 means loadFrame is past 19. The sprite batch is ended so that
				// BackgroundTextureLoad can draw on its own, then it is reopened for the final
				// End.
				if (loadPhaseFrame > 2f)
				{
					SpriteTools.End();
					BackgroundTextureLoad.Draw();
					SpriteTools.BeginAlpha();
				}
			}
			SpriteTools.End();
		}

		/// <summary>
		/// Builds a three-unit fade. From 0 to 0.5 it ramps up (0.25 gives 0.5), it holds at 1
		/// until 2.5, and then falls to 0 at 3 (2.75 gives 0.5).
		/// </summary>
		private float GetLoadFrameAlpha(float loadFrame)
		{
			if (loadFrame < 0.5f)
			{
				return loadFrame * 2f;
			}
			if (loadFrame < 2.5f)
			{
				return 1f;
			}
			return (3f - loadFrame) * 2f;
		}

        private void DrawRoms()
        {
           
        }

        private void DrawPiece(Vector2 loc,int idx,int onidx)
        {
        }
		
	}
}
