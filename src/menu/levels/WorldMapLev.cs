/*
 * Runs a menu page with no items of its own that hands updating, drawing and selection to
 * Game1.worldMap. On a network client it shows only a waiting message and ignores selection.
 * Elsewhere, pressing A asks the map to select for that player's character, and a successful
 * selection plays a sound, flags the map for sending in a network session and starts goal
 * transition 7.
 */
using Microsoft.Xna.Framework;
using System.Text;
using CharlieWin.xdktools;
using CharlieWin.sfx;
using CharlieWin.netplay;

namespace CharlieWin.menu.levels
{
    public class WorldMapLev : MenuLevel
    {
        public WorldMapLev()
            : base()
        {
            item = new MenuItem[] {};
            title = new StringBuilder(CharlieText.worldmap);
        }

        public override void SelectedUpdate()
        {
            // The map is updated with the menu's owner on each update of this page.
            Game1.worldMap.Update(Game1.menu.owner);
            base.SelectedUpdate();
        }

        public override void DrawBottomRightButtons()
        {
            // The map legend is drawn before the button prompts.
            Game1.worldMap.DrawLegend();
            if (NetSession.IsClient())
            {
                BottomRightMessage.DrawButton(BottomRightMessage.Button.None, BottomRightMessage.Msg.WaitingForHost, 0);
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.Exit, 1);
            }
            else
                BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Enter, 1);
        }
        
        public override void Draw()
        {
            Game1.worldMap.Draw();
            base.Draw();
        }

        public override void Select(int o)
        {
            // Returns before base.Select, so a press on a client has no effect at all.
            if (NetSession.IsClient())
                return;  // The client doesn't control the world map.
            else
            {
                // Only a successful selection plays the sound and starts the transition;
                // base.Select runs either way.
                if (Game1.worldMap.Select(Game1.character[o]))
                {
                    Sound.PlaySnd(Sound.Category.FX, "hit");
                    if (NetSession.IsHost() || NetSession.IsClient())
                        Game1.worldMap.SetNeedsSend();
                    if (!NetSession.IsClient())
                        Game1.menu.DoGoalTrans(7);
                    
                }
                base.Select(o);
            }
        }
        
        public override void Cancel(int o)
        {
            base.Cancel(o);
        }
    }
}
