/*
 * Read-only how-to-play screen with no selectable entries. It dims the whole screen, draws the
 * title and a fixed column of instruction lines, and offers only the Back button. Cancel returns
 * to the help and options menu.
 */
using System;
 
using CharlieWin.text;
using CharlieWin.xdktools;
using MapEdit;
using Microsoft.Xna.Framework;
using System.Text;
 
namespace CharlieWin.menu.levels {
    public class HowToPlay : MenuLevel {
        /// <summary>
        /// Scroll offset that drops by 20 times the frame time each update and wraps so it stays
        /// between -1480 and 0.
        /// </summary>
        Single vFrame = 0.0f;
 
        StringBuilder[] message;
 
        public HowToPlay()
            : base() {
            item = new MenuItem[0];
            title = new StringBuilder(CharlieText.howtoplay);
 
            // The empty builders act as blank spacer lines between groups, and each entry takes
            // one row in the drawn column.
            message = new StringBuilder[]{
                new StringBuilder(CharlieText.how_to_play_1),
                new StringBuilder(CharlieText.how_to_play_2),
                new StringBuilder(CharlieText.how_to_play_3),
                new StringBuilder(CharlieText.how_to_play_4),
                new StringBuilder(),
                new StringBuilder(CharlieText.how_to_play_5),
                new StringBuilder(CharlieText.how_to_play_6),
                new StringBuilder(),
                new StringBuilder(CharlieText.how_to_play_7),
                new StringBuilder(CharlieText.how_to_play_8),
                new StringBuilder(CharlieText.how_to_play_9),
                new StringBuilder(),
                new StringBuilder(CharlieText.how_to_play_10),
            };
        }
 
        public override void DrawBottomRightButtons() {
        	BottomRightMessage.DrawButton(BottomRightMessage.Button.B,BottomRightMessage.Msg.Back,0);
			if(GuideStuff.GetTrial()) {
				BottomRightMessage.DrawButton(BottomRightMessage.Button.X,BottomRightMessage.Msg.UnlockFullGame,2);
			}
        }
		
        public override void SelectedDraw(Single alpha) {
            // A full-screen rectangle of the null texture, tinted black at 70 percent of the fade
            // alpha, darkens everything behind the text.
            SpriteTools.sprite.Draw(Game1.nullTex,
                new Rectangle(0,0,(Int32)ScrollManager.screenSize.X,(Int32)ScrollManager.screenSize.Y),
                new Color(0.0f,0.0f,0.0f,0.7f*alpha));
 
            DrawTitle(ScrollManager.screenSize.X/2.0f);
            for(Int32 n=0;n<message.Length;n++) {
                Text.DrawText(
                    message[n],
                    new Vector2(ScrollManager.screenSize.X/2.0f,200.0f + n*34.0f),
                    new Color(1.0f,1.0f,1.0f,alpha),0.8f,Text.ALIGN_CENTER);
            }
			
            base.SelectedDraw(alpha);
        }
 
        public override void SelectedUpdate() {
            vFrame-=Game1.frameTime*20.0f;
            // Example: at -1475, a step of 10 reaches -1485, and wrapping brings it back to -5.
            if(vFrame < -1480.0f) {
                vFrame+=1480.0f;
            }
            base.SelectedUpdate();
        }
 
        public override void Cancel(Int32 o) {
            Game1.menu.DoLevelTrans(Menu.LEVEL_HELP_AND_OPTIONS);
            base.Cancel(o);
        }
    }
}
