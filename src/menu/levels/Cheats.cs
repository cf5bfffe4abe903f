/*
 * Shows two on/off cheat toggles and a Back item, backed by the Cheats section of
 * Revamp_Configuration.ini. Init loads each toggle's selX from the file. While the level is
 * visible, Update writes the current selX of both toggles back as "true" or "false". Config calls
 * Init right after starting the transition here, and that order matters: Update would otherwise
 * write whatever selX already holds over the stored settings. Accepting any item, or Cancel, goes
 * to level 25.
 */
using System;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CharlieWin.xdktools;

namespace CharlieWin.menu.levels
{
    public class Cheats : MenuLevel
    {
        public Cheats()
        {
            // Item index is the toggle's position. selX 0 picks the OFF string and 1 picks the ON
            // string, and Init and Update read and write the file using that same mapping.
            item = new MenuItem[]
            {
                new MenuItem(0, new string[] { "Unlock All Bands: OFF", "Unlock All Bands: ON" }),
                new MenuItem(1, new string[] { "Money Never Decreases: OFF", "Money Never Decreases: ON" }),
                new MenuItem(2, CharlieText.back),
            };

            title = new StringBuilder("Cheats");
            showTitle = true;
            off = new Vector2(-50, 150);
        }

        public void Init()
        {
            var parser = new IniParser.FileIniDataParser();

            // Boolean.Parse accepts only true or false, in any letter case, so any other stored
            // value makes Init throw instead of defaulting the toggle.
            IniParser.Model.IniData data = parser.ReadFile("Revamp_Configuration.ini");

            if (Boolean.Parse(data["Cheats"]["allBandsUnlocked"]))
            {
                item[0].selX = 1;
            }
            else
            {
                item[0].selX = 0;
            }

            if (Boolean.Parse(data["Cheats"]["moneyNeverDecreases"]))
            {
                item[1].selX = 1;
            }
            else
            {
                item[1].selX = 0;
            }
        }

        public override void Update(int ID)
        {
            // While alpha is above zero, every call rereads the file and rewrites both keys from
            // selX. A change to a toggle therefore reaches disk on the next Update, with no
            // confirm step.
            if (alpha > 0)
            {
                if (item[0].selX == 0)
                {
                    var parser = new IniParser.FileIniDataParser();
                    IniParser.Model.IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Cheats"]["allBandsUnlocked"] = "false";
                    parser.WriteFile("Revamp_Configuration.ini", data);
                }
                else
                {
                    var parser = new IniParser.FileIniDataParser();
                    IniParser.Model.IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Cheats"]["allBandsUnlocked"] = "true";
                    parser.WriteFile("Revamp_Configuration.ini", data);
                }

                if (item[1].selX == 0)
                {
                    var parser = new IniParser.FileIniDataParser();
                    IniParser.Model.IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Cheats"]["moneyNeverDecreases"] = "false";
                    parser.WriteFile("Revamp_Configuration.ini", data);
                }
                else
                {
                    var parser = new IniParser.FileIniDataParser();
                    IniParser.Model.IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Cheats"]["moneyNeverDecreases"] = "true";
                    parser.WriteFile("Revamp_Configuration.ini", data);
                }
            }

            base.Update(ID);
        }

        public override void DrawBottomRightButtons()
        {
            if (selected < 4 || selected == 9)
                BottomRightMessage.DrawButton(BottomRightMessage.Button.A,
                    BottomRightMessage.Msg.Accept, (int)BottomRightMessage.position.middle);

            BottomRightMessage.DrawButton(BottomRightMessage.Button.B,
                BottomRightMessage.Msg.Back, (int)BottomRightMessage.position.left);

            if (GuideStuff.GetTrial())
            {
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X,
                    BottomRightMessage.Msg.UnlockFullGame, (int)BottomRightMessage.position.right);
            }
        }

        public override void Select(int o)
        {
            // Accepting either toggle leaves the level just like Back does. The toggle values need
            // no saving here because Update has already written them.
            switch (selected)
            {
                case 0:
                case 1:
                case 2:
                    Game1.menu.DoLevelTrans(25);
                    break;
            }

            base.Select(o);
        }

        public override void Cancel(int o)
        {
            // Besides leaving, Cancel calls store.Write(0) on the main player before base.Cancel.
            Game1.menu.DoLevelTrans(25);
            Game1.player.GetMainPlayer().store.Write(0);
            base.Cancel(o);
        }
    }
}
