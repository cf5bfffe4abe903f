/*
 * Lets the player switch custom sprite textures on or off for five characters, keeping the
 * switches in the [Textures] section of Revamp_Configuration.ini. Init loads each CustomXActive
 * key into a toggle and posts a restart notice, and Update writes the toggles back while alpha is
 * above zero. Select on positions 0, 1 or 5, and Cancel, then walk the characters. An active
 * character has its original sprite backed up under IMPORTANT and overwritten from Custom; an
 * inactive one has the backup copied back. Both paths finish by moving to menu level 25.
 */
using System;
using System.Linq;
using System.Text;
using CharlieXBLA;
using CharlieWin.xdktools;
using IniParser;
using IniParser.Model;
using System.IO;

namespace CharlieWin.menu.levels
{
	public class TextureMenu : MenuLevel
	{
		public TextureMenu()
		{
			// Positions 0 to 4 are the character toggles, with selX 0 for OFF and 1 for ON;
			// position 5 is Back.
			item = new MenuItem[6];
			item[0] = new MenuItem(0, "Custom Charlie Texture: OFF", "Custom Charlie Texture: ON");
			item[1] = new MenuItem(1, "Custom Rex Texture: OFF", "Custom Rex Texture: ON");
			item[2] = new MenuItem(2, "Custom Kelly Texture: OFF", "Custom Kelly Texture: ON");
			item[3] = new MenuItem(3, "Custom Lester Texture: OFF", "Custom Lester Texture: ON");
			item[4] = new MenuItem(4, "Custom Tommy Texture: OFF", "Custom Tommy Texture: ON");
			item[5] = new MenuItem(5, CharlieText.back);
			title = new StringBuilder("Textures");

			showTitle = true;

			off = new Microsoft.Xna.Framework.Vector2(-50, 150);
		}

		/// <summary>
		/// Each toggle is set from its key through Boolean.Parse, which throws on anything other
		/// than true or false. The notice is added on every call.
		/// </summary>
		public void Init()
		{
			var parser = new FileIniDataParser();
			IniData data = parser.ReadFile("Revamp_Configuration.ini");

			if (Boolean.Parse(data["Textures"]["CustomCharlieActive"]))
				item[0].selX = 1;
			else
				item[0].selX = 0;

			if (Boolean.Parse(data["Textures"]["CustomRexActive"]))
				item[1].selX = 1;
			else
				item[1].selX = 0;

			if (Boolean.Parse(data["Textures"]["CustomKellyActive"]))
				item[2].selX = 1;
			else
				item[2].selX = 0;

			if (Boolean.Parse(data["Textures"]["CustomLesterActive"]))
				item[3].selX = 1;
			else
				item[3].selX = 0;

			if (Boolean.Parse(data["Textures"]["CustomTommyActive"]))
				item[4].selX = 1;
			else
				item[4].selX = 0;

			Game1.menu.messageMgr.AddMsg("Configuration Notice",  new string[] { "Some features on this page may require a restart!" });		
		}

		/// <summary>
		/// Each toggle does its own read and write of the file, so one Update call rewrites it five
		/// times. Reading first keeps the keys outside these five.
		/// </summary>
		public override void Update(int ID)
		{
			// Write values to ini files
			if (alpha > 0)
			{
				if (item[0].selX == 1)
				{
					var parser = new FileIniDataParser();
					IniData data = parser.ReadFile("Revamp_Configuration.ini");
					data["Textures"]["CustomCharlieActive"] = "true";
					parser.WriteFile("Revamp_Configuration.ini", data);
				}
				else
				{
					var parser = new FileIniDataParser();
					IniData data = parser.ReadFile("Revamp_Configuration.ini");
					data["Textures"]["CustomCharlieActive"] = "false";
					parser.WriteFile("Revamp_Configuration.ini", data);
				}

				if (item[1].selX == 1)
				{
					var parser = new FileIniDataParser();
					IniData data = parser.ReadFile("Revamp_Configuration.ini");
					data["Textures"]["CustomRexActive"] = "true";
					parser.WriteFile("Revamp_Configuration.ini", data);
				}
				else
				{
					var parser = new FileIniDataParser();
					IniData data = parser.ReadFile("Revamp_Configuration.ini");
					data["Textures"]["CustomRexActive"] = "false";
					parser.WriteFile("Revamp_Configuration.ini", data);
				}

                if (item[2].selX == 1)
                {
					var parser = new FileIniDataParser();
					IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Textures"]["CustomKellyActive"] = "true";
					parser.WriteFile("Revamp_Configuration.ini", data);
                }
                else
                {
					var parser = new FileIniDataParser();
					IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Textures"]["CustomKellyActive"] = "false";
					parser.WriteFile("Revamp_Configuration.ini", data);
                }

                if (item[3].selX == 1)
                {
					var parser = new FileIniDataParser();
					IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Textures"]["CustomLesterActive"] = "true";
					parser.WriteFile("Revamp_Configuration.ini", data);
                }
                else
                {
					var parser = new FileIniDataParser();
					IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Textures"]["CustomLesterActive"] = "false";
					parser.WriteFile("Revamp_Configuration.ini", data);
                }

                if (item[4].selX == 1)
                {
					var parser = new FileIniDataParser();
					IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Textures"]["CustomTommyActive"] = "true";
					parser.WriteFile("Revamp_Configuration.ini", data);
                }
                else
                {
					var parser = new FileIniDataParser();
					IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Textures"]["CustomTommyActive"] = "false";
					parser.WriteFile("Revamp_Configuration.ini", data);
                }
			}
			base.Update(ID);
		}

		public override void DrawBottomRightButtons()
		{
            // A is prompted for the five toggles, not for Back.
            if (selected < 5)
                BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Accept, 1);
            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Back, 0);
            if (CharlieWin.xdktools.GuideStuff.GetTrial())
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 2);
		}

		public override void Select(int o)
		{
            switch (selected)
            {
                // Only positions 0, 1 and 5 run the copy pass. Selecting 2, 3 or 4 falls straight
                // through to base.Select.
                case 0:
                case 1:
				case 5:
                    // Names are used as written for INI keys and lower-cased for file names. For
                    // example, Charlie maps to the key CustomCharlieActive and the file
                    // charlie.xnb.
                    string[] characters = { "Rex", "Charlie", "Lester", "Kelly", "Tommy" };

					foreach (string character in characters)
					{
						var parser = new FileIniDataParser();
						IniData data = parser.ReadFile("Revamp_Configuration.ini");
                        // The choice comes from the file rather than from the toggles directly, so
                        // the pass uses whatever Update last wrote.
                        if (Boolean.Parse(data["Textures"]["Custom" + character + "Active"]))
						{
							string spriteName = "Content/gfx/" + character.ToLower() + ".xnb";
							string spriteNamePC = "Content/gfx/" + character.ToLower() + ".xnb";
                            // The custom file is the CustomXTexture value plus .xnb, inside the
                            // Custom folder.
                            string spritePathWindows = "Custom/" + data["Textures"]["Custom" + character + "Texture"] + ".xnb";               
							string backupName = "IMPORTANT/" + character.ToLower() + ".xnb";

							// Nothing is copied when the game's sprite file is missing.
							if (File.Exists(spriteNamePC))
							{
								// The backup is made only once. Later runs find
								// IMPORTANT/<name>.xnb and skip this step, so the first-seen
								// sprite stays saved after custom copies replace the live one.
								// File.Copy does not create the IMPORTANT folder.
								if (!File.Exists(backupName))
								{
									// Charlie, Kelly and Lester also get their hat_<name>hair
									// sprite backed up, but the custom texture replaces only the
									// main sprite.
									if (character == "Charlie" || character == "Kelly" || character == "Lester")
									{
										string hatnamePC = "Content/gfx/hat_" + character.ToLower() + "hair.xnb";
										string hatbackupName = "IMPORTANT/hat_" + character.ToLower() + "hair.xnb";
										if (!File.Exists(hatbackupName))
											File.Copy(hatnamePC, hatbackupName);
									}
                                    File.Copy(spriteName, backupName);
								}
                                // Overwrites the live sprite on every pass, even when it already
                                // holds the custom copy.
                                File.Copy(spritePathWindows, spriteNamePC, true);
							}
						}
						else
						{
							// The hat path stays empty for Rex and Tommy, so only their main
							// sprite is restored.
							string hatname = "";
							if (character == "Charlie" || character == "Kelly" || character == "Lester")
							{
								hatname = "Content/gfx/hat_" + character.ToLower() + "hair.xnb";
							}
							string spriteNamePC = "Content/gfx/" + character.ToLower() + ".xnb";
							string backupName = "IMPORTANT/" + character.ToLower() + ".xnb";
							string hatbackupName = "IMPORTANT/hat_" + character.ToLower() + "hair.xnb";

							// Without a backup, the live sprite is left as it is.
							if (File.Exists(backupName))
							{
								File.Copy(backupName, spriteNamePC, true);
							}
							if (!string.IsNullOrEmpty(hatname))
							{
								if (File.Exists(hatbackupName))
								{
									File.Copy(hatbackupName, hatname, true);
								}
							}
						}
					}
					Game1.menu.DoLevelTrans(25);
                    break;
            }
            base.Select(o);
		}

		/// <summary>
		/// Repeats the copy pass without the hat files: it neither backs up nor restores
		/// hat_&lt;name&gt;hair. It then moves to level 25 and writes the store with 0.
		/// </summary>
		public override void Cancel(int o)
		{
			string[] characters = { "Rex", "Charlie", "Lester", "Kelly", "Tommy" };

			foreach (string character in characters)
			{
                var parser = new FileIniDataParser();
                IniData data = parser.ReadFile("Revamp_Configuration.ini");

                if (Boolean.Parse(data["Textures"]["Custom" + character + "Active"]))
				{
					string spriteName = "Content/gfx/" + character.ToLower() + ".xnb";
					string spriteNamePC = "Content/gfx/" + character.ToLower() + ".xnb";

					string spritePathWindows = "Custom/" + data["Textures"]["Custom" + character + "Texture"] + ".xnb";
					string backupName = "IMPORTANT/" + character.ToLower() + ".xnb";

					if (File.Exists(spriteNamePC))
					{
						if (!File.Exists(backupName))
							File.Copy(spriteName, backupName);
						File.Copy(spritePathWindows, spriteNamePC, true);
					}
				}
				else
				{
					string spriteNamePC = "Content/gfx/" + character.ToLower() + ".xnb";
					string backupName = "IMPORTANT/" + character.ToLower() + ".xnb";

					if (File.Exists(backupName))
					{
						File.Copy(backupName, spriteNamePC, true);
					}
				}
			} 
			Game1.menu.DoLevelTrans(25);
            Game1.player.GetMainPlayer().store.Write(0);
			base.Cancel(o);
		}
	}
}
