/*
 * Help and options menu that leads to how-to-play, settings, controls, mouse controls when
 * present, credits, or back. Init rebuilds the entry list and adds the mouse-controls entry only
 * when the menu owner uses the keyboard, so Select has to translate the highlighted position back
 * to the constants. Destinations that have an Init get it called when they are chosen.
 */
using System;
using CharlieWin.xdktools;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Text;
 
namespace CharlieWin.menu.levels {
 
	public class HelpAndOptions : MenuLevel {
		/// <summary>
		/// These values equal the positions when the mouse-controls entry is present; without it,
		/// every entry after CONTROLS sits one position lower.
		/// </summary>
		public const Int32 HOW_TO_PLAY = 0;
		public const Int32 SETTINGS = 1;
		public const Int32 CONTROLS = 2;
		public const Int32 CONTROLS_MOUSE = 3;
		public const Int32 CREDITS = 4;
		public const Int32 BACK = 5;
 
		public HelpAndOptions()
			: base() {
			Init();
		}
 
		/// <summary>
		/// The main menu calls this again before entering, so the mouse entry matches the current
		/// owner's input device.
		/// </summary>
		public void Init() {
			List<MenuItem> menuItems = new List<MenuItem>(5);
			menuItems.Add(new MenuItem(HOW_TO_PLAY,CharlieText.howtoplay));
			menuItems.Add(new MenuItem(SETTINGS,CharlieText.settings));
			menuItems.Add(new MenuItem(CONTROLS,CharlieText.controls));
			if(melvelinPort.OwnerIsKeyboard()) {
				menuItems.Add(new MenuItem(CONTROLS_MOUSE,CharlieText.pc_mousecontrols));
			}
			menuItems.Add(new MenuItem(CREDITS,CharlieText.credtis));
			menuItems.Add(new MenuItem(BACK,CharlieText.back));
 
			item = menuItems.ToArray();
			title = new StringBuilder(CharlieText.helpandoptions);
			off = new Vector2(-50.0f,150.0f);
		}
 
		public override void LockedSelect(Int32 o) {
			base.LockedSelect(o);
		}
 
		public override void Select(Int32 o) {
			Int32 sel = selected;
			// Without the mouse entry, positions after CONTROLS are shifted up by one: position 3
			// becomes 4 (CREDITS) and position 4 becomes 5 (BACK).
			if(!melvelinPort.OwnerIsKeyboard() && selected > CONTROLS) {
				sel++;
			}
 
			switch (sel) {
                case HOW_TO_PLAY:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_HOW_TO_PLAY);
					break;
 
				case CONTROLS:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_CONTROLS);
					((Controls)Game1.menu.level[Menu.LEVEL_CONTROLS]).Init();
					break;
 
				case CONTROLS_MOUSE:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_CONTROLS_MOUSE);
					((MouseControls)Game1.menu.level[Menu.LEVEL_CONTROLS_MOUSE]).Init();
					break;
 
				case SETTINGS:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_SETTINGS);
					((Settings)Game1.menu.level[Menu.LEVEL_SETTINGS]).Init();
					break;
 
				case CREDITS:
					((Credits)Game1.menu.level[Menu.LEVEL_CREDITS]).Init();
                    Game1.menu.DoLevelTrans(Menu.LEVEL_CREDITS);
					break;
 
				// Back and Cancel both return to the pause menu while a game is being played,
				// otherwise to the main menu, and then write 0 to the main player's store.
				case BACK:
                    if (GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING) {
                        Game1.menu.DoLevelTrans(Menu.LEVEL_PAUSE);
					} else {
                        Game1.menu.DoLevelTrans(Menu.LEVEL_MAIN);
					}
					Game1.player.GetMainPlayer().store.Write(0);
					break;
			}
			base.Select(o);
		}
 
		public override void Cancel(Int32 o) {
            if (GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING) {
                Game1.menu.DoLevelTrans(Menu.LEVEL_PAUSE);
			} else {
                Game1.menu.DoLevelTrans(Menu.LEVEL_MAIN);
			}
			Game1.player.GetMainPlayer().store.Write(0);
			base.Cancel(o);
		}
	}
}
