/*
 * Presents the PC display, audio and gameplay settings, reading current values from melvelinPort
 * and Game1.settings in Init and pushing selections back. Audio, vibration, focus and blood values
 * are written on every Update while alpha is above zero. Monitor, window mode, resolution and
 * vsync take effect only through ApplyVideoMode, when one of those rows or Back is selected. The
 * resolution list depends on the monitor and is rebuilt whenever the monitor changes.
 */
using System.Linq;
using System.Text;
using CharlieXBLA;
using CharlieWin.xdktools;

namespace CharlieWin.menu.levels
{
    public class Settings : MenuLevel
    {
        /// <summary>
        /// Row positions. item is indexed by these, so they must stay 0 to 9 to fit the array of
        /// 10.
        /// </summary>
        public const int MONITOR        = 0;
        public const int WINDOWMODE     = 1;
        public const int RESOLUTION     = 2;
		public const int VSYNC			= 3;
        public const int SOUND          = 4;
        public const int MUSIC          = 5;
        public const int VIBRATION      = 6;
        public const int PAUSEONLOSTFOCUS=7;
        public const int BLOOD          = 8;
        public const int BACK           = 9;

        public Settings()
        {
            item = new MenuItem[10];
            item[MONITOR]        = new MenuItem(MONITOR, melvelinPort.Monitors);
            item[WINDOWMODE]     = new MenuItem(WINDOWMODE, CharlieText.pc_fullscreen, CharlieText.pc_windowed, CharlieText.pc_borderlesswindowed);
            item[RESOLUTION]     = new MenuItem(RESOLUTION, melvelinPort.GenDisplayList());
			item[VSYNC]			 = new MenuItem(VSYNC, CharlieText.pc_vsyncon, CharlieText.pc_vsyncoff);
            // selX n shows n*10, with 0 shown as OFF: selX 7 shows 70 and selX 10 shows 100.
            item[SOUND]          = new MenuItem(SOUND, CharlieText.pc_sound + ": OFF", CharlieText.pc_sound + ": 10", CharlieText.pc_sound + ": 20", CharlieText.pc_sound + ": 30", CharlieText.pc_sound + ": 40", CharlieText.pc_sound + ": 50", CharlieText.pc_sound + ": 60", CharlieText.pc_sound + ": 70", CharlieText.pc_sound + ": 80", CharlieText.pc_sound + ": 90", CharlieText.pc_sound + ": 100");
            item[MUSIC]          = new MenuItem(MUSIC, CharlieText.pc_music + ": OFF", CharlieText.pc_music + ": 10", CharlieText.pc_music + ": 20", CharlieText.pc_music + ": 30", CharlieText.pc_music + ": 40", CharlieText.pc_music + ": 50", CharlieText.pc_music + ": 60", CharlieText.pc_music + ": 70", CharlieText.pc_music + ": 80", CharlieText.pc_music + ": 90", CharlieText.pc_music + ": 100");
            item[VIBRATION]      = new MenuItem(VIBRATION, CharlieText.pc_vibration + ": ON", CharlieText.pc_vibration + ": OFF");
            item[PAUSEONLOSTFOCUS]=new MenuItem(PAUSEONLOSTFOCUS, CharlieText.pc_pauseonlostfocuson, CharlieText.pc_pauseonlostfocusoff);
            item[BLOOD]          = new MenuItem(BLOOD, CharlieText.bloodred, CharlieText.bloodgreen);
            item[BACK]           = new MenuItem(BACK, CharlieText.back);
            title = new StringBuilder(CharlieText.settings);

            showTitle = true;

            off = new Microsoft.Xna.Framework.Vector2(-50, 150);
        }

        /// <summary>
        /// Must run before the level is shown. The resolution item is rebuilt first so that its
        /// list matches the current monitor before CurrentDisplayMode is applied as its selection.
        /// </summary>
        public void Init()
        {
            item[MONITOR].selX        = melvelinPort.CurrentMonitor;
            item[WINDOWMODE].selX     = melvelinPort.CurrentWindowMode;
            item[RESOLUTION]          = new MenuItem(RESOLUTION, melvelinPort.GenDisplayList());
			item[RESOLUTION].selX     = melvelinPort.CurrentDisplayMode;
			item[VSYNC].selX		  = melvelinPort.CurrentVSync;
            item[SOUND].selX          = melvelinPort.CurrentSoundVolume;
            item[MUSIC].selX          = melvelinPort.CurrentMusicVolume;
            item[VIBRATION].selX      = melvelinPort.CurrentVibration;
            item[PAUSEONLOSTFOCUS].selX=melvelinPort.PauseOnLostFocus;
            item[BLOOD].selX          = Game1.settings.bloodType;
        }

        public override void Update(int ID)
        {
            if (alpha > 0)
            {
                // These values are passed through on every Update call while alpha is above zero,
                // so a change takes effect without selecting the row.
                Game1.settings.bloodType   = item[BLOOD].selX;
                melvelinPort.CurrentVibration  = item[VIBRATION].selX;
                melvelinPort.CurrentMusicVolume= item[MUSIC].selX;
                melvelinPort.CurrentSoundVolume= item[SOUND].selX;
                melvelinPort.PauseOnLostFocus  = item[PAUSEONLOSTFOCUS].selX;

                // Only a changed monitor rebuilds the resolution item, replacing its list with
                // that monitor's modes. The new item's selection is whatever a fresh MenuItem
                // starts with.
                if (melvelinPort.CurrentMonitor != item[MONITOR].selX)
                {
                    melvelinPort.CurrentMonitor = item[MONITOR].selX;
                    item[RESOLUTION] = new MenuItem(RESOLUTION, melvelinPort.GenDisplayList());
                }
            }
            base.Update(ID);
        }

        public override void DrawBottomRightButtons()
        {
            // A is prompted only on the video rows, MONITOR to VSYNC, and on BACK: the rows Select
            // acts on.
            if (selected < SOUND || selected == BACK)
                BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Accept, 1);
            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Back, 0);
            if (GuideStuff.GetTrial())
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 2);
        }

        public override void Select(int o)
        {
            switch (selected)
            {
                case MONITOR:
                case WINDOWMODE:
                case RESOLUTION:
                case VSYNC:
                    // All four video values are applied together, whichever of the four rows was
                    // selected.
                    melvelinPort.ApplyVideoMode(item[MONITOR].selX, item[RESOLUTION].selX, item[WINDOWMODE].selX, item[VSYNC].selX);
                    break;
                case BACK:
                    // Back applies the pending video mode, moves to level 1 and writes the store
                    // with 0.
                    melvelinPort.ApplyVideoMode(item[MONITOR].selX, item[RESOLUTION].selX, item[WINDOWMODE].selX, item[VSYNC].selX);
                    Game1.menu.DoLevelTrans(1);
                    Game1.player.GetMainPlayer().store.Write(0);
                    break;
            }
            base.Select(o);
        }

        public override void Cancel(int o)
        {
            // Cancel leaves without ApplyVideoMode, so video selections not yet applied are
            // dropped. Audio and the other live values were already written by Update.
            Game1.menu.DoLevelTrans(1);
            Game1.player.GetMainPlayer().store.Write(0);
            base.Cancel(o);
        }
    }
}
