/*
 * Menu page offering public match, private match and back, where each starts a numbered menu
 * transition and cancel matches back. It remembers the trial state from its last check and
 * rebuilds its items whenever GuideStuff.GetTrial changes. While the page is current, it also
 * clears the menu owner each frame.
 */
using System.Linq;
using System.Text;
using CharlieWin.xdktools;

namespace CharlieWin.menu.levels
{
    public class MultiplayerCustom : MenuLevel
    {
        public const int CREATE_PUBLIC_MATCH = 0;
        public const int CREATE_PRIVATE_MATCH = 1;
        public const int BACK = 2;

        /// <summary>
        /// Trial state seen at the last SelectedUpdate; a change triggers InitMenu once rather than
        /// on every frame.
        /// </summary>
        bool trialMenu;

        public MultiplayerCustom()
        {
            trialMenu = false;

            InitMenu();

            title = new System.Text.StringBuilder( CharlieText.xboxlive );
        }

        /// <summary>
        /// Builds the same three items in either trial state, in constant order.
        /// </summary>
        private void InitMenu()
        {
            item = new MenuItem[3];

            item[0] = new MenuItem( CREATE_PUBLIC_MATCH, CharlieText.createpublicgame );
            item[1] = new MenuItem( CREATE_PRIVATE_MATCH, CharlieText.createprivategame );
            item[2] = new MenuItem( BACK, CharlieText.back );
        }

        /// <summary>
        /// Runs each frame while this page is current: it clears the owner, then compares the live
        /// trial state with trialMenu.
        /// </summary>
        public override void SelectedUpdate()
        {
            Game1.menu.owner = -1;

            if ( trialMenu )
            {
                if ( !GuideStuff.GetTrial() )
                {
                    trialMenu = false;
                    InitMenu();
                }
            }
            else
            {
                if ( GuideStuff.GetTrial() )
                {
                    trialMenu = true;
                    InitMenu();
                }
            }
            base.SelectedUpdate();
        }

        /// <summary>
        /// Item order matches the constants, so selected picks the case directly; the two create
        /// options use goal transitions and back uses a level transition.
        /// </summary>
        public override void Select( int o )
        {
            switch ( selected )
            {
                case CREATE_PUBLIC_MATCH:
                    Game1.menu.DoGoalTrans( 10 );
                    break;
                case CREATE_PRIVATE_MATCH:
                    Game1.menu.DoGoalTrans( 11 );
                    break;
                case BACK:
                    Game1.menu.DoLevelTrans( 12 );
                    break;
            }

            base.Select( o );
        }

        public override void Cancel( int o )
        {
            Game1.menu.DoLevelTrans( 12 );

            base.Cancel( o );
        }
    }
}
