/*
 * Confirmation page for leaving an online game, with a title and two info lines above yes and no.
 * Yes disposes the network session, clears the remote and guide-induced pause flags while setting
 * pause, and starts goal transition 2. No and cancel both return to page 17.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using CharlieWin.text;
using CharlieWin.xdktools;
using CharlieWin.netplay;

namespace CharlieWin.menu.levels
{
    public class OnlineQuit : MenuLevel
    {
        public const int YES = 0;
        public const int NO = 1;

        public OnlineQuit()
        {
            item = new MenuItem[]
            {
                new MenuItem( YES, CharlieText.yes ),
                new MenuItem( NO, CharlieText.no )
            };
            title = new StringBuilder( CharlieText.leave_game );

            
                                    
            infos = new StringBuilder[]
            {
                new StringBuilder( CharlieText.dropoutw1 ),
                new StringBuilder( CharlieText.dropoutw2 )
            };
            

            off = new Vector2( -20f, 200f );

            showTitle = true;
        }

        public override void Select( int o )
        {
            switch ( selected )
            {
                case YES:
                    // The session is disposed before the pause flags change and before the
                    // transition starts; remote pause is cleared along with it.
                    NetSession.Dispose();
                    NetSession.remotePause = false;
                    GameStateManager.pause = true;
                    GameStateManager.pauseGuideInduced = false;
                    Game1.menu.DoGoalTrans( 2 );
                    break;
                case NO:
                    // No does the same as cancel, returning to page 17 without touching the
                    // session.
                    Game1.menu.DoLevelTrans( 17 );
                    break;
            }

            base.Select( o );
        }

        public override void Cancel( int o )
        {
            Game1.menu.DoLevelTrans( 17 );
            base.Cancel( o );
        }
    }
}
