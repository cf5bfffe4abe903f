/*
 * Shows the end-game credits as a scroll. It advances on its own, can be pushed either way with
 * held up or down input, and wraps between two limits. frame is the scroll offset: SelectedUpdate
 * changes it, and SelectedDraw places the credits at the screen centre shifted up by frame. The
 * level has no items, so Back to level 1 is its only action.
 */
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
    public class Credits : MenuLevel
    {
        /// <summary>
        /// Created lazily, by Init or by the first SelectedDraw.
        /// </summary>
        private CharlieWin.endgame.Credits drawCredits;
        /// <summary>
        /// Vertical scroll offset; higher values move the credits up the screen.
        /// </summary>
        private float frame;

        public Credits()
        {
            title = new StringBuilder(CharlieText.credtis);
            item = new MenuItem[] { };

            showTitle = false;
        }

        public override void Draw()
        {
            base.Draw();
        }

        public override void DrawBottomRightButtons()
        {
            BottomRightMessage.DrawButton(BottomRightMessage.Button.B,
                BottomRightMessage.Msg.Back, (int)BottomRightMessage.position.left);

            if (GuideStuff.GetTrial())
            {
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X,
                    BottomRightMessage.Msg.UnlockFullGame, (int)BottomRightMessage.position.right);
            }
        }

        public void Init()
        {
            // Restarts the scroll at offset 0 and reuses drawCredits if it already exists.
            if (drawCredits == null)
            {
                drawCredits = new CharlieWin.endgame.Credits();
            }

            frame = 0;
        }

        public override void Update(int ID)
        {
            base.Update(ID);
        }

        public override void SelectedUpdate()
        {
            float speed = 300;
            // In game state 0, input comes from the main player; otherwise it comes from the
            // player who owns the menu. An index of -1 or a missing local player leaves only the
            // automatic scroll.
            if (GameStateManager.gameState == 0)
            {
                if (Game1.mainPlayerIndex > -1)
                {
                    Player inPlayer = Game1.player.GetLocalPlayer(Game1.mainPlayerIndex);
                    if (inPlayer != null)
                    {
                        if (inPlayer.keyHoldUp)
                            frame -= Game1.frameTime * speed;

                        if (inPlayer.keyHoldDown)
                            frame += Game1.frameTime * speed;
                    }
                }
            }
            else if (Game1.menu.owner > -1)
            {
                Player inPlayer = Game1.player.GetLocalPlayer(Game1.menu.owner);
                if (inPlayer != null)
                {
                    if (inPlayer.keyHoldUp)
                        frame -= Game1.frameTime * speed;

                    if (inPlayer.keyHoldDown)
                        frame += Game1.frameTime * speed;
                }
            }

            // Automatic drift of 30 per unit of frameTime, added even while up or down is held.
            // Holding up subtracts 300 per unit, which outruns the drift and scrolls backwards.
            frame += Game1.frameTime * 30;
            float max = 6600, min = -400;
            // Wraps at the limits: above 6600 jumps to -400 and below -400 jumps to 6600. For
            // example, 6601 becomes -400 on this call.
            if (frame > max)
                frame = min;
            if (frame < min)
                frame = max;

            base.SelectedUpdate();
        }

        public override void SelectedDraw(float alpha)
        {
            // On the call that creates drawCredits nothing is drawn; drawing starts on the next
            // call.
            if (drawCredits == null)
            {
                drawCredits = new CharlieWin.endgame.Credits();
            }
            else
            {
                drawCredits.Draw(new Vector2(MapEdit.ScrollManager.screenSize.X / 2,
                    MapEdit.ScrollManager.screenSize.Y / 2 - frame), alpha, false);
            }

            base.SelectedDraw(alpha);
        }

        public override void Cancel(int o)
        {
            Game1.menu.DoLevelTrans(1);
            base.Cancel(o);
        }
    }
}
