/*
 * Menu page offering quick match, custom match and back, where each choice starts a numbered menu
 * transition and cancel goes the same way as back. While the page is current, it clears the menu
 * owner each frame.
 */
using System.Linq;
using System.Text;

namespace CharlieWin.menu.levels
{
    public class Multiplayer : MenuLevel
    {
        public const int QUICK_MATCH = 0;
        public const int CUSTOM_MATCH = 1;
        public const int BACK = 2;

        public Multiplayer()
        {
            InitMenu();

            title = new System.Text.StringBuilder( CharlieText.xboxlive );
        }

        private void InitMenu()
        {
            item = new MenuItem[3];

            item[0] = new MenuItem( QUICK_MATCH, CharlieText.quickmatch );
            item[1] = new MenuItem( CUSTOM_MATCH, CharlieText.customgame );
            item[2] = new MenuItem( BACK, CharlieText.back );
        }

        /// <summary>
        /// Clears the owner on every frame this page is current, so no id keeps ownership from an
        /// earlier page.
        /// </summary>
        public override void SelectedUpdate()
        {
            Game1.menu.owner = -1;

            base.SelectedUpdate();
        }

        /// <summary>
        /// InitMenu adds the items in constant order, so selected equals the matching constant;
        /// quick match uses a goal transition and the other two use level transitions.
        /// </summary>
        public override void Select( int o )
        {
            switch ( selected )
            {
                case QUICK_MATCH:
                    Game1.menu.DoGoalTrans( 8 );
                    break;
                case CUSTOM_MATCH:
                    Game1.menu.DoLevelTrans( 18 );
                    break;
                case BACK:
                    Game1.menu.DoLevelTrans( 4 );
                    break;
            }
            
            base.Select( o );
        }

        public override void Cancel( int o )
        {
            Game1.menu.DoLevelTrans( 4 );

            base.Cancel( o );
        }
    }
}
