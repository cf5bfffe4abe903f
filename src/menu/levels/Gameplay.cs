/*
 * Gameplay settings page with a two-state Pax Demo toggle, stored as the PaxDemoMode key of the
 * Gameplay section in Revamp_Configuration.ini. Init loads the stored value into the toggle.
 * Update writes the toggle back to the file while the page is visible. Selecting either entry or
 * cancelling returns to the configuration menu, and the main menu reads the same key to lock its
 * entries.
 */
using System;
using System.Text;
using CharlieWin.xdktools;
using IniParser;
using Microsoft.Xna.Framework;
 
namespace CharlieWin.menu.levels {
    public class Gameplay : MenuLevel {
		public Gameplay() : base() {
            item = new MenuItem[] {
                new MenuItem(0,new string[] {"Pax Demo: OFF","Pax Demo: ON"}),
                new MenuItem(1,CharlieText.back)
            };
            title = new StringBuilder("Gameplay");
            showTitle = true;
            off = new Vector2(-50.0f, 150.0f);
		}
        /// <summary>
        /// Boolean.Parse accepts only true or false in any letter case, so any other stored text
        /// throws here.
        /// </summary>
        public void Init() {
            FileIniDataParser parser = new FileIniDataParser();
            var data = parser.ReadFile("Revamp_Configuration.ini");
            if (Boolean.Parse(data["Gameplay"]["PaxDemoMode"]))
            {
                // selX indexes the item's string array, so 1 shows the ON label and 0 shows the
                // OFF label.
                item[0].selX = 1;
            } else {
                item[0].selX = 0;
            }
            Game1.menu.messageMgr.AddMsg("Configuration Notice", new string[] { "Some features on this page may require a restart!" });
        }
        public override void Update(Int32 ID)
        {
            // While the page has any visibility, the file is read and rewritten on every update,
            // so the stored value follows the toggle at once rather than on exit. For example,
            // switching to ON makes the next update write "true".
            if (alpha > 0.0f)
            {
                if (item[0].selX == 0)
                {
                    FileIniDataParser parser = new FileIniDataParser();
                    var data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Gameplay"]["PaxDemoMode"] = "false";
                    parser.WriteFile("Revamp_Configuration.ini", data);
                }
                else {
                    FileIniDataParser parser = new FileIniDataParser();
                    var data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Gameplay"]["PaxDemoMode"] = "true";
                    parser.WriteFile("Revamp_Configuration.ini", data);
                }
            }
            base.Update(ID);
        }
        public override void DrawBottomRightButtons() {
            Int32 sel = selected;
            if (sel < 4 || sel == 9)
            {
                BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Accept, 1);
            }
            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Back, 0);
            if (GuideStuff.GetTrial())
            {
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 2);
            }
        }

        public override void Select(Int32 o) {
            switch (selected) {
                case 0:
                case 1:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_CONFIG);
				break;
			}
			base.Select(o);
		}
 
        public override void Cancel(Int32 o) {
            Game1.menu.DoLevelTrans(Menu.LEVEL_CONFIG);
            Game1.player.GetMainPlayer().store.Write(0);
            base.Cancel(o);
        }
	}
}
