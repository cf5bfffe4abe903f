/*
 * Connects the game to the XNA-style framework and SDL2 for display setup, per-player input,
 * button-prompt icons and persistent settings. InitVideo must run first: it lists adapters and
 * their modes, loads config.ini and controls.ini from ConfigDir, and wires ApplyVideoMode, the
 * adapter hook and the extra click event. Each frame UpdateInput polls up to four gamepads plus
 * keyboard and mouse, decides which slot the keyboard occupies, and resolves menu hover from
 * rectangles registered through SetMouseMenuItem. The GetInput queries then read that cached state
 * through the gamepad, keyboard and mouse binding arrays, all indexed by InputAction. Rebinding or
 * resetting rewrites those arrays and saves controls.ini at once, and Crash opens a standalone
 * window that shows an error text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MapEdit;
using CharlieWin.draw;
using CharlieWin.text;
using SDL2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

/*
 * melvelinPort
 * Provides utilities for video settings, input handling and icons, and more.
 */
public static class melvelinPort
{
	/// <summary>
	/// Last path segment of both ConfigDir and SaveDir on every platform the directory lookups
	/// accept.
	/// </summary>
	private const string GameName = "CharlieMurder";
	/// <summary>
	/// Set only by InitVideo; ApplyVideo dereferences it, so ApplyVideoMode must not be invoked
	/// before InitVideo has run.
	/// </summary>
	private static CharlieWin.Game1 GameInstance;
	/// <summary>
	/// Kept from InitVideo so ApplyVideo can change back-buffer size, vsync and fullscreen and then
	/// call ApplyChanges.
	/// </summary>
	private static GraphicsDeviceManager GDM;
	/// <summary>
	/// Null until InitVideo assigns ApplyVideo; callers pass monitor index, display-mode index,
	/// window mode and vsync flag, in that order.
	/// </summary>
	public static Action<int, int, int, int> ApplyVideoMode;

	/// <summary>
	/// Minimal standalone Game that draws one block of white text on black until its window is
	/// closed; it does not depend on any other state of the main game.
	/// </summary>
	private class CrashGame : Game
	{
		private SpriteFont font;
		private SpriteBatch batch;
		private string text;

		/// <summary>
		/// With configcrash false, fail is written to crash.txt in SaveDir and the displayed text
		/// becomes a header, the log path and fail; with configcrash true, fail is shown as given
		/// and nothing is written.
		/// </summary>
		public CrashGame(string fail, Boolean configcrash)
		{
			if (!configcrash)
			{
				// text briefly holds the log path so the same value can be written to and then
				// embedded in the message.
				text = Path.Combine(SaveDir, "crash.txt");
				File.WriteAllText(text, fail);
				text = "The game done crashed! A log has been saved to...\n\n" +
						text + "\n\n" +
						fail;
				// The manager is not stored because creating it registers it with this Game, which
				// is what gives the crash window a GraphicsDevice.
				new GraphicsDeviceManager(this);
				Window.Title = "OH FOR THE LOVE-A PETE";
			}
			else
			{
				text = fail;
				new GraphicsDeviceManager(this);
				Window.Title = "MOM GET THE CAMERA!1!!";
			}
		}

		protected override void LoadContent()
		{
			batch = new SpriteBatch(GraphicsDevice);
			// Loaded through the crash game's own ContentManager; without this font Draw has
			// nothing to render the message with.
			font = Content.Load<SpriteFont>("Content/fonts/Arial");
		}

		protected override void UnloadContent()
		{
			// The SpriteBatch owns graphics resources, so it is disposed here rather than left for
			// collection.
			batch.Dispose();
			font = null;
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);

			batch.Begin();
			// Drawn at the top-left corner with no wrapping, so a long message can run past the
			// window edge.
			batch.DrawString(
				font,
				text,
				Vector2.Zero,
				Color.White
			);
			batch.End();

			base.Draw(gameTime);
		}
	}

	/// <summary>
	/// Both branches construct a CrashGame from the same two arguments; Run blocks until the window
	/// is closed, and the using block disposes the game afterwards.
	/// </summary>
	public static void Crash(Boolean configcrash, string configcrashtext)
	{
		if (configcrash)
		{
			using (CrashGame game = new CrashGame(configcrashtext, configcrash))
			{
				game.Run();
			}
		}
		else
		{
			using (CrashGame game = new CrashGame(configcrashtext, configcrash))
			{
				game.Run();
			}
		}
	}

	/// <summary>
	/// One list per graphics adapter, indexed like GraphicsAdapter.Adapters and Monitors; filled by
	/// InitVideo and indexed by CurrentMonitor and CurrentDisplayMode.
	/// </summary>
	public static List<List<DisplayMode>> DisplayModes;
	/// <summary>
	/// Menu labels for each adapter, built as the adapter description followed by its index in
	/// parentheses.
	/// </summary>
	public static string[] Monitors;
	public static int CurrentMonitor;
	/// <summary>
	/// 0 means fullscreen and 2 means borderless window; any other value leaves a bordered window,
	/// going by InitVideo and ApplyVideo.
	/// </summary>
	public static int CurrentWindowMode;
	public static int CurrentDisplayMode;
	/// <summary>
	/// Inverted flag: 0 means vsync is on; LoadVideoConfig maps a true vsync entry to 0 and
	/// SaveVideoConfig writes true when this is 0.
	/// </summary>
	public static int CurrentVSync;
	/// <summary>
	/// Same inverted encoding as CurrentVSync: 0 lets SetUserVibration drive the motors, 1 turns
	/// rumble off.
	/// </summary>
	public static int CurrentVibration;
	/// <summary>
	/// Both volumes default to 10 when config.ini is missing and are read and written as plain
	/// integers.
	/// </summary>
	public static int CurrentMusicVolume;
	public static int CurrentSoundVolume;
	/// <summary>
	/// Stored with the same inverted encoding: 0 is saved as true.
	/// </summary>
	public static int PauseOnLostFocus;
	/// <summary>
	/// No storage of its own; reads and writes pass straight through to the game settings object,
	/// so it needs that object to exist whenever config.ini is loaded.
	/// </summary>
	public static int CurrentBlood
    {
		get
        {
			return CharlieWin.Game1.settings.bloodType;
        }
		set
        {
			CharlieWin.Game1.settings.bloodType = value;
        }
    }

	/// <summary>
	/// When true, GetButtonIcon skips the menu-key and mouse forms and always shows the in-game
	/// keyboard binding.
	/// </summary>
	public static bool ForceNoMenuString = false;

	/// <summary>
	/// Must run once before any other video or input call here; it records the game and device
	/// manager, builds the mode lists, loads both config files, picks the matching display mode and
	/// hooks the resize, adapter and click paths.
	/// </summary>
	public static void InitVideo(CharlieWin.Game1 game, GraphicsDeviceManager graphics)
	{
		GameInstance = game;
		GDM = graphics;

		int numAdapters = GraphicsAdapter.Adapters.Count;
		Monitors = new string[numAdapters];

		DisplayModes = new List<List<DisplayMode>>();
		// Monitors and DisplayModes are filled in the same loop so an adapter index means the same
		// thing in both.
		for(int i = 0; i < numAdapters; i += 1)
		{
			GraphicsAdapter adapter = GraphicsAdapter.Adapters[i];
			Monitors[i] = adapter.Description + " (" + i.ToString() + ")";

			DisplayModes.Add(new List<DisplayMode>());
			foreach (DisplayMode mode in adapter.SupportedDisplayModes[SurfaceFormat.Color])
			{
				// Inserting at the front reverses the order in which the adapter lists its modes;
				// GenDisplayList and the saved mode index both rely on this reversed order.
				DisplayModes[i].Insert(0, mode);
			}
		}

		int config_width;
		int config_height;
		// Loads width and height (defaulting to the default adapter's current mode) plus the
		// Current* settings; this must come before the mode search below, which needs
		// CurrentMonitor and the size.
		LoadVideoConfig(out config_width, out config_height);

		// Loaded after the video config so the binding arrays are final before the first
		// UpdateInput.
		LoadControlConfig();

		CurrentDisplayMode = 0;
		// A saved monitor index that no longer exists, for example 2 when only one adapter is
		// present, falls back to adapter 0 so the lookups below stay in range.
		if (CurrentMonitor < 0 || CurrentMonitor >= DisplayModes.Count)
		{
			CurrentMonitor = 0;
		}
		// Picks the first mode whose size equals the saved size; if none matches, for instance a
		// 2560x1440 entry on a 1920x1080-only monitor, CurrentDisplayMode stays 0 while the back
		// buffer still asks for the saved size.
		for (int i = 0; i < DisplayModes[CurrentMonitor].Count; i += 1)
		{
			DisplayMode mode = DisplayModes[CurrentMonitor][i];
			if (mode.Width == config_width && mode.Height == config_height)
			{
				CurrentDisplayMode = i;
				break;
			}
		}

		// The handler runs when the device is created or reset and points it at the adapter
		// selected by CurrentMonitor.
		graphics.PreparingDeviceSettings += PrepareDeviceSettings;
		graphics.PreferredBackBufferWidth = config_width;
		graphics.PreferredBackBufferHeight = config_height;
		// Inverted encoding: CurrentVSync 0 turns vertical sync on.
		graphics.SynchronizeWithVerticalRetrace = CurrentVSync == 0;
		// Window mode 0 is fullscreen; modes 1 and 2 are windowed, and 2 additionally drops the
		// border on the next line.
		graphics.IsFullScreen = CurrentWindowMode == 0;
		game.Window.IsBorderlessEXT = (CurrentWindowMode == 2);


		// Exposes the private ApplyVideo to the options code through the public delegate.
		ApplyVideoMode = ApplyVideo;

		// Mouse.ClickedEXT event for buttons that otherwise register windows events
		MouseEXT.ClickedEXT += OnClicked;

        // The scroll manager starts with the requested back-buffer size, not the actual display
        // size, so both agree with what the first frame renders.
        MapEdit.ScrollManager.Init(graphics.GraphicsDevice, new Vector2(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight));
	}

	/// <summary>
	/// Applies a choice from the video options: stores the four settings, resizes the device,
	/// rebuilds every screen-sized render target at the new size and saves config.ini; monitor and
	/// mode must be valid indices into DisplayModes.
	/// </summary>
	private static void ApplyVideo(
		int monitor,
		int mode,
		int fullscreen,
		int vsync
	) {
		CurrentMonitor = monitor;
		CurrentDisplayMode = mode;
		CurrentWindowMode = fullscreen;
		CurrentVSync = vsync;

		// Throws if either index is out of range; nothing has been applied at that point except
		// the Current* fields set just above.
		DisplayMode displayMode = DisplayModes[monitor][mode];
		GDM.PreferredBackBufferWidth = displayMode.Width;
		GDM.PreferredBackBufferHeight = displayMode.Height;
		GDM.SynchronizeWithVerticalRetrace = vsync == 0;
		GDM.IsFullScreen = fullscreen == 0;
		// Applies size, vsync and fullscreen together; borderless is set afterwards on the window
		// itself.
		GDM.ApplyChanges();

		GameInstance.Window.IsBorderlessEXT = (fullscreen == 2);

        // Screen size is updated before SceneScroll.Init and the render targets so both read the
        // new dimensions.
        MapEdit.ScrollManager.screenSize.X = displayMode.Width;
        MapEdit.ScrollManager.screenSize.Y = displayMode.Height;

        SceneEdit.SceneScroll.Init(GDM.GraphicsDevice, MapEdit.ScrollManager.screenSize);
		int width = (int)ScrollManager.screenSize.X;
		int height = (int)ScrollManager.screenSize.Y;

        // The old targets are disposed before being replaced, since the previous size no longer
        // matches the back buffer; each replacement uses the new width and height.
        GameInstance.mainTarg.Dispose();
        GameInstance.burstTarg.Dispose();
        GameInstance.auxTarg.Dispose();
        MotionBlur.blurTarg.Dispose();
        GameInstance.mainTarg = new RenderTarget2D(GDM.GraphicsDevice, width, height);
        GameInstance.burstTarg = new RenderTarget2D(GDM.GraphicsDevice, width, height);
        GameInstance.auxTarg = new RenderTarget2D(GDM.GraphicsDevice, width, height);
        MotionBlur.blurTarg = new RenderTarget2D(GDM.GraphicsDevice, width, height);
        // Bloom is re-initialized after the targets so it picks up the new device state.
        BloomDraw.Init(GDM.GraphicsDevice, GameInstance.Content);

        // Saves the pixel size of the mode rather than its index, so the choice can be matched
        // again on startup even if the mode list changes order.
        SaveVideoConfig(displayMode.Width, displayMode.Height);
	}

	/// <summary>
	/// Returns labels such as 1920x1080 for the current monitor, in the same order as DisplayModes,
	/// so a selected list index can be passed straight to ApplyVideoMode as the mode.
	/// </summary>
	public static string[] GenDisplayList()
	{
		List<DisplayMode> modes = DisplayModes[CurrentMonitor];
		string[] list = new string[modes.Count];
		for (int i = 0; i < list.Length; i += 1)
		{
			list[i] = modes[i].Width.ToString() + "x" + modes[i].Height.ToString();
		}
		return list;
	}

	/// <summary>
	/// If CurrentMonitor is out of range the indexer throws, and the catch falls back to adapter 0
	/// and corrects CurrentMonitor so later lookups stay valid.
	/// </summary>
	private static void PrepareDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
	{
		try
		{
			e.GraphicsDeviceInformation.Adapter = GraphicsAdapter.Adapters[CurrentMonitor];
		}
		catch
		{
			CurrentMonitor = 0;
			e.GraphicsDeviceInformation.Adapter = GraphicsAdapter.Adapters[0];
		}
	}

	/// <summary>
	/// Latches a press reported by the extra click event; UpdateInput ORs it into the polled state
	/// once and then clears it, so a click between polls is not lost. Indices outside the five
	/// tracked buttons are ignored.
	/// </summary>
	private static void OnClicked(int button)
	{
		if (button < clickEvents.Length)
		{
			clickEvents[button] = ButtonState.Pressed;
		}
	}



	/// <summary>
	/// One entry per PlayerIndex; UpdateInput copies the current state into prevGamepads before
	/// polling so edge checks can compare the two frames.
	/// </summary>
	private static GamePadState[] gamepads = new GamePadState[4];
	private static GamePadState[] prevGamepads = new GamePadState[4];
	/// <summary>
	/// At most one slot is true at a time; it marks which player index the keyboard and mouse act
	/// as.
	/// </summary>
	private static bool[] isKeyboard = new bool[4];

	private static KeyboardState keyboard;
	private static KeyboardState prevKeyboard;

	private static MouseState prevMouse;
	/// <summary>
	/// Per-button code rebuilt each poll: 0 released, 2 pressed this poll, 1 held. Index order is
	/// left, right, middle, X1, X2, and the mouse binding values index this array.
	/// </summary>
	private static int[] mouse = new int[5] { 0, 0, 0, 0, 0 };

	/// <summary>
	/// Clickable menu area: rect is the item body, left and right are optional side arrows; an item
	/// counts only while enabled.
	/// </summary>
	private struct MouseMenuItem {
		public Rectangle rect;
		public Boolean enabled;
		public Rectangle left;
		public Rectangle right;

		/// <summary>
		/// Gives an empty, disabled item with all three rectangles empty.
		/// </summary>
		public MouseMenuItem(int smdMono = 0) {
			rect = Rectangle.Empty;
			enabled = false;
			left = Rectangle.Empty;
			right = Rectangle.Empty;
		}
		/// <summary>
		/// Enables the item and clears both side areas, so a caller that wants arrows must set them
		/// after every Set.
		/// </summary>
		public void Set(Rectangle rect) {
			this.rect = rect;
			this.enabled = true;

			left = Rectangle.Empty;
			right = Rectangle.Empty;
		}
	}
	/// <summary>
	/// 256 slots addressed by the caller-chosen index passed to SetMouseMenuItem; UpdateMouseMenu
	/// disables all of them after each poll, so menus must register again every frame.
	/// </summary>
	private static MouseMenuItem[] mouseItems = new MouseMenuItem[1 << 8];

	/// <summary>
	/// Chosen by CurrentActionSet: in-game play uses kbBindings plus mouse bindings, both menu sets
	/// use kbMenuBindings, and only MenuWithMouse also runs the mouse hover logic and shows the
	/// cursor.
	/// </summary>
	private enum ActionSet
	{
		PlayingInGame,
		MenuWithoutMouse,
		MenuWithMouse
	}

	/// <summary>
	/// Outputs of UpdateMouseMenu, reset every poll: hovered item index or -1, whether the hover is
	/// on a side arrow, whether the left button went down this poll on the item or an arrow, and
	/// the wheel change since the previous poll.
	/// </summary>
	public static int MouseHoverItem = -1;
	public static Boolean MouseHoverLeft = false;
	public static Boolean MouseHoverRight = false;
	public static Boolean MouseClickItem = false;
	public static Boolean MouseClickLeft = false;
	public static Boolean MouseClickRight = false;
	public static int MouseScrollDelta = 0;

	/// <summary>
	/// Player whose prompts are being drawn; the icon helpers clamp negative values to 0 with
	/// Math.Max.
	/// </summary>
	public static int RenderingPlayer = 0;
	/// <summary>
	/// Detected when a pad connects and used only to choose prompt glyph indices and icon
	/// rectangles.
	/// </summary>
	private static GamePadType[] gamepadTypes = new GamePadType[4];
	/// <summary>
	/// Pending presses from the extra click event, in the order left, middle, right, X1, X2.
	/// </summary>
	private static ButtonState[] clickEvents = new ButtonState[5];

	private enum GamePadType
	{
		Xbox360,
		DualShock4,
		EliteSeries2
	}

	/// <summary>
	/// The enum value is the index into every binding array; the first 16 values exist for gamepad
	/// and mouse bindings, all 24 real actions exist for the keyboard.
	/// </summary>
	public enum InputAction
	{
		JumpAccept,
		GrabCancel,
		NormalAttack,
		HeavyAttack,
		UseHealthItem,
		UseCooldownItem,
		AnarChi,
		Block,
		Inventory,
		PauseConfirm,
		NotTwitter,
		Releveler,
		Email,
		Camera,
		DefibLeft,
		DefibRight,
		Move_UP,
		Move_DOWN,
		Move_LEFT,
		Move_RIGHT,
		Look_UP,
		Look_DOWN,
		Look_LEFT,
		Look_RIGHT,
		// Not actual actions
		Move,
		/// <summary>
		/// Move and Look only select a direction group in GetInputStick; they index none of the
		/// binding arrays.
		/// </summary>
		Look
	}

	/// <summary>
	/// Default pad button for each of the first 16 actions; entry order must follow InputAction,
	/// and BindButton, ResetGamePadControls and LoadControlConfig all write this array.
	/// </summary>
	private static Buttons[] gpBindings =
	{
		Buttons.A,
		Buttons.B,
		Buttons.X,
		Buttons.Y,
		Buttons.RightShoulder,
		Buttons.LeftShoulder,
		Buttons.RightTrigger,
		Buttons.LeftTrigger,
		Buttons.Back,
		Buttons.Start,
		Buttons.DPadUp,
		Buttons.DPadLeft,
		Buttons.DPadRight,
		Buttons.DPadDown,
		Buttons.LeftStick,
		Buttons.RightStick
	};

	/// <summary>
	/// In-game keyboard binding for all 24 real actions; each default is passed through
	/// Keyboard.GetKeyFromScancodeEXT when the class initializes, so the stored key is whatever
	/// that call returns for this layout.
	/// </summary>
	private static Keys[] kbBindings =
	{
		Keyboard.GetKeyFromScancodeEXT(Keys.Space),
		Keyboard.GetKeyFromScancodeEXT(Keys.E),
		Keyboard.GetKeyFromScancodeEXT(Keys.U),
		Keyboard.GetKeyFromScancodeEXT(Keys.O),
		Keyboard.GetKeyFromScancodeEXT(Keys.Q),
		Keyboard.GetKeyFromScancodeEXT(Keys.Tab),
		Keyboard.GetKeyFromScancodeEXT(Keys.R),
		Keyboard.GetKeyFromScancodeEXT(Keys.F),
		Keyboard.GetKeyFromScancodeEXT(Keys.Escape),
		Keyboard.GetKeyFromScancodeEXT(Keys.Enter),
		Keyboard.GetKeyFromScancodeEXT(Keys.D1),
		Keyboard.GetKeyFromScancodeEXT(Keys.D2),
		Keyboard.GetKeyFromScancodeEXT(Keys.D3),
		Keyboard.GetKeyFromScancodeEXT(Keys.D4),
		Keyboard.GetKeyFromScancodeEXT(Keys.Z),
		Keyboard.GetKeyFromScancodeEXT(Keys.X),
		Keyboard.GetKeyFromScancodeEXT(Keys.W),
		Keyboard.GetKeyFromScancodeEXT(Keys.S),
		Keyboard.GetKeyFromScancodeEXT(Keys.A),
		Keyboard.GetKeyFromScancodeEXT(Keys.D),
		Keyboard.GetKeyFromScancodeEXT(Keys.I),
		Keyboard.GetKeyFromScancodeEXT(Keys.K),
		Keyboard.GetKeyFromScancodeEXT(Keys.J),
		Keyboard.GetKeyFromScancodeEXT(Keys.L)
	};

	/// <summary>
	/// Fixed keyboard binding used whenever the action set is not in-game; it is never rebound or
	/// saved, and Keys.None marks actions without a menu key.
	/// </summary>
	private static readonly Keys[] kbMenuBindings =
	{
		Keyboard.GetKeyFromScancodeEXT(Keys.Space),
		Keyboard.GetKeyFromScancodeEXT(Keys.Escape),
		Keyboard.GetKeyFromScancodeEXT(Keys.I),
		Keyboard.GetKeyFromScancodeEXT(Keys.V),
		Keyboard.GetKeyFromScancodeEXT(Keys.Z),
		Keyboard.GetKeyFromScancodeEXT(Keys.C),
		Keyboard.GetKeyFromScancodeEXT(Keys.Q),
		Keyboard.GetKeyFromScancodeEXT(Keys.E),
		Keys.None,
		Keyboard.GetKeyFromScancodeEXT(Keys.Enter),
		Keyboard.GetKeyFromScancodeEXT(Keys.Up),
		Keyboard.GetKeyFromScancodeEXT(Keys.Left),
		Keyboard.GetKeyFromScancodeEXT(Keys.Right),
		Keyboard.GetKeyFromScancodeEXT(Keys.Down),
		Keys.None,
		Keys.None,
		Keyboard.GetKeyFromScancodeEXT(Keys.W),
		Keyboard.GetKeyFromScancodeEXT(Keys.S),
		Keyboard.GetKeyFromScancodeEXT(Keys.A),
		Keyboard.GetKeyFromScancodeEXT(Keys.D),
		Keys.None,
		Keys.None,
		Keys.None,
		Keys.None
	};

	/// <summary>
	/// Mouse button index into the mouse array for each action, or -1 for none; the defaults bind
	/// GrabCancel to middle, NormalAttack to left and HeavyAttack to right.
	/// </summary>
	private static int[] mBindings =
	{
		-1,
		2,
		0,
		1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1
	};

	/// <summary>
	/// Prompt glyph for the button currently bound to each action; kept in step with gpBindings
	/// through gpChar by BindButton, ResetGamePadControls and LoadControlConfig, and not saved
	/// itself.
	/// </summary>
	private static char[] gpText =
	{
		'ɀ', // Buttons.A
		'Ɂ', // Buttons.B
		'Ⱦ', // Buttons.X
		'ȿ', // Buttons.Y
		'Ƚ', // Buttons.RightShoulder
		'ȼ', // Buttons.LeftShoulder
		'Ȼ', // Buttons.RightTrigger
		'Ⱥ', // Buttons.LeftTrigger
		'ɂ', // Buttons.Back
		'Ƀ', // Buttons.Start
		'ȸ', // Buttons.DPadUp
		'ȶ', // Buttons.DPadLeft
		'ȷ', // Buttons.DPadRight
		'ȹ', // Buttons.DPadDown
		'ɚ', // Buttons.LeftStick
		'ɛ'  // Buttons.RightStick
	};
	/// <summary>
	/// Maps a pad button to its prompt glyph; the key set is exactly the 16 buttons that gpBindings
	/// can hold, and any other button would throw on lookup.
	/// </summary>
	private static readonly Dictionary<int, char> gpChar = new Dictionary<int, char>
	{
		{ (int) Buttons.A, 'ɀ' },
		{ (int) Buttons.B, 'Ɂ' },
		{ (int) Buttons.X, 'Ⱦ' },
		{ (int) Buttons.Y, 'ȿ' },
		{ (int) Buttons.RightShoulder, 'Ƚ' },
		{ (int) Buttons.LeftShoulder, 'ȼ' },
		{ (int) Buttons.RightTrigger, 'Ȼ' },
		{ (int) Buttons.LeftTrigger, 'Ⱥ' },
		{ (int) Buttons.Back, 'ɂ' },
		{ (int) Buttons.Start, 'Ƀ' },
		{ (int) Buttons.DPadUp, 'ȸ' },
		{ (int) Buttons.DPadLeft, 'ȶ' },
		{ (int) Buttons.DPadRight, 'ȷ' },
		{ (int) Buttons.DPadDown, 'ȹ' },
		{ (int) Buttons.LeftStick, 'ɚ' },
		{ (int) Buttons.RightStick, 'ɛ' }
	};

	/// <summary>
	/// Maps a prompt glyph to an index returned by GetButtonIdx for pads not detected as the second
	/// pad type.
	/// </summary>
	private static readonly Dictionary<char, int> gpIdx = new Dictionary<char, int>
	{
		{ 'ȹ', 0 }, // Buttons.DPadDown
		{ 'ȶ', 1 }, // Buttons.DPadLeft
		{ 'ȸ', 2 }, // Buttons.DPadUp
		{ 'ȷ', 3 }, // Buttons.DPadRight
		{ 'Ⱥ', 4 }, // Buttons.LeftTrigger
		{ 'Ȼ', 5 }, // Buttons.RightTrigger
		{ 'ȼ', 6 }, // Buttons.LeftShoulder
		{ 'Ƚ', 7 }, // Buttons.RightShoulder
		{ 'ɂ', 8 }, // Buttons.Back
		{ 'Ƀ', 9 }, // Buttons.Start
		{ 'Ⱦ', 10 }, // Buttons.X
		{ 'ȿ', 11 }, // Buttons.Y
		{ 'ɀ', 12 }, // Buttons.A
		{ 'Ɂ', 13 }, // Buttons.B
		{ 'ɚ', 14 }, // Buttons.LeftStick
		{ 'ɛ', 15 }  // Buttons.RightStick
	};

	/// <summary>
	/// Same glyph keys as gpIdx with a separate index set, chosen by GetButtonIdx when the
	/// rendering player's pad type is DualShock4.
	/// </summary>
	private static readonly Dictionary<char, int> psIdx = new Dictionary<char, int>
	{
		{ 'ȹ', 305 }, // Buttons.DPadDown
		{ 'ȶ', 306 }, // Buttons.DPadLeft
		{ 'ȸ', 304 }, // Buttons.DPadUp
		{ 'ȷ', 307 }, // Buttons.DPadRight
		{ 'Ⱥ', 310 }, // Buttons.LeftTrigger
		{ 'Ȼ', 311 }, // Buttons.RightTrigger
		{ 'ȼ', 312 }, // Buttons.LeftShoulder
		{ 'Ƚ', 313 }, // Buttons.RightShoulder
		{ 'ɂ', 314 }, // Buttons.Back
		{ 'Ƀ', 315 }, // Buttons.Start
		{ 'Ⱦ', 302 }, // Buttons.X
		{ 'ȿ', 303 }, // Buttons.Y
		{ 'ɀ', 300 }, // Buttons.A
		{ 'Ɂ', 301 }, // Buttons.B
		{ 'ɚ', 308 }, // Buttons.LeftStick
		{ 'ɛ', 309 }  // Buttons.RightStick
	};

	/// <summary>
	/// Tag for each of the first 16 actions; GetButtonString returns it and GetInputStringSpace
	/// matches text against it by position to find the action.
	/// </summary>
	private static readonly string[] actionString =
	{
		"[a]",  // JumpAccept
		"[b]",  // GrabCancel
		"[x]",  // NormalAttack
		"[y]",  // HeavyAttack
		"[rb]", // UseHealthItem
		"[lb]", // UseCooldownItem
		"[rt]", // AnarChi
		"[lt]", // Block
		"[k]",  // Inventory
		"[s]",  // PauseConfirm
		"[du]", // NotTwitter
		"[dl]", // Releveler
		"[dr]", // Email
		"[dd]", // Camera
		"[ls]", // DefibLeft
		"[rs]"  // DefibRight
	};

	/// <summary>
	/// Source rectangles in the attribs texture used by DrawButtonAttrib for pads of the default
	/// type, keyed by button.
	/// </summary>
	private static readonly Dictionary<int, Rectangle> buttonAttribs = new Dictionary<int, Rectangle>
	{
		{ (int) Buttons.A, new Rectangle(256, 512, 128, 128) }, // a
		{ (int) Buttons.B, new Rectangle(640, 384, 128, 128) }, // b
		{ (int) Buttons.X, new Rectangle(128, 512, 128, 128) }, // x
		{ (int) Buttons.Y, new Rectangle(256, 384, 128, 128) }, // y
		{ (int) Buttons.LeftTrigger, new Rectangle(768, 0, 128, 128) }, // LT
		{ (int) Buttons.RightTrigger, new Rectangle(892, 0, 128, 128) }, // RT
		{ (int) Buttons.LeftShoulder, new Rectangle(768, 256, 128, 64) }, // LB
		{ (int) Buttons.RightShoulder, new Rectangle(892, 256, 128, 64) }, // RB
		{ (int) Buttons.Back, new Rectangle(768, 320, 128, 64) }, // k
		{ (int) Buttons.Start, new Rectangle(892, 320, 128, 64) }, // s
		{ (int) Buttons.DPadUp, new Rectangle(1024, 128, 128, 128) }, // du
		{ (int) Buttons.DPadLeft, new Rectangle(1024, 1152, 128, 128) }, // dl
		{ (int) Buttons.DPadRight, new Rectangle(1024, 1280, 128, 128) }, // dr
		{ (int) Buttons.DPadDown, new Rectangle(1024, 1024, 128, 128) }, // dd
		{ (int) Buttons.RightStick, new Rectangle(896, 1280, 128, 128) }, // rs
		{ (int) Buttons.LeftStick, new Rectangle(768, 1280, 128, 128) } // ls
	};

	/// <summary>
	/// Source rectangles in the same texture for pads detected as DualShock4; keys match
	/// buttonAttribs.
	/// </summary>
	private static readonly Dictionary<int, Rectangle> ps4Attribs = new Dictionary<int, Rectangle>
	{
		{ (int) Buttons.A, new Rectangle(0, 1408, 128, 128) }, // a
		{ (int) Buttons.B, new Rectangle(128, 1408, 128, 128) }, // b
		{ (int) Buttons.X, new Rectangle(256, 1408, 128, 128) }, // x
		{ (int) Buttons.Y, new Rectangle(384, 1408, 128, 128) }, // y
		{ (int) Buttons.LeftTrigger, new Rectangle(256, 1536, 128, 128) }, // LT
		{ (int) Buttons.RightTrigger, new Rectangle(384, 1536, 128, 128) }, // RT
		{ (int) Buttons.LeftShoulder, new Rectangle(512, 1536, 128, 128) }, // LB
		{ (int) Buttons.RightShoulder, new Rectangle(640, 1536, 128, 128) }, // RB
		{ (int) Buttons.Back, new Rectangle(1024, 1408, 128, 128) }, // k
		{ (int) Buttons.Start, new Rectangle(1024, 1536, 128, 128) }, // s
		{ (int) Buttons.DPadUp, new Rectangle(512, 1408, 128, 128) }, // du
		{ (int) Buttons.DPadLeft, new Rectangle(768, 1408, 128, 128) }, // dl
		{ (int) Buttons.DPadRight, new Rectangle(896, 1408, 128, 128) }, // dr
		{ (int) Buttons.DPadDown, new Rectangle(640, 1408, 128, 128) }, // dd
		{ (int) Buttons.RightStick, new Rectangle(128, 1536, 128, 128) }, // rs
		{ (int) Buttons.LeftStick, new Rectangle(0, 1536, 128, 128) } // ls
	};

	/// <summary>
	/// Call once per frame before any GetInput query; with active false all keyboard and mouse
	/// state and menu outputs are cleared, while gamepads are still polled.
	/// </summary>
	public static void UpdateInput(bool active)
	{
		// Set up for keeping track of switching from keyboard to controller
		for (int i = 0; i < gamepads.Length; i += 1)
		{
			// Copying before polling makes prevGamepads exactly one call old, which
			// GetInputClicked needs for edge detection.
			prevGamepads[i] = gamepads[i];
			gamepads[i] = GamePad.GetState((PlayerIndex)i);

			if (gamepads[i].IsConnected)
			{
				isKeyboard[i] = false;
				// Pad type is detected only on the poll where the slot goes from disconnected to
				// connected, not every frame.
				if (!prevGamepads[i].IsConnected)
				{
					/* Polls GUID data from SDL2 to determine controller type.
					 * This is mostly done for button prompts.
					 */
					string id = GamePad.GetGUIDEXT((PlayerIndex)i);
					// Any GUID other than these two strings is treated as Xbox360 for prompts.
					if (id.Equals("4c05c405") || id.Equals("4c05cc09"))
					{
						gamepadTypes[i] = GamePadType.DualShock4;
					}
					else
					{
						gamepadTypes[i] = GamePadType.Xbox360;
					}
				}
			}
			else if (!isKeyboard[i])
			{
				// A disconnected slot becomes the keyboard slot only if no lower slot already is;
				// for example, with pad 0 connected and 1 to 3 empty, slot 1 takes the keyboard
				// and slots 2 and 3 are skipped.
				bool ignore = false;
				for (int j = 0; j < i; j += 1)
				{
					if (isKeyboard[j])
					{
						ignore = true;
						break;
					}
				}
				if (ignore)
				{
					continue;
				}
				// Claiming a slot clears every higher slot, so if a pad connects in the keyboard's
				// slot the keyboard moves to the next free slot on the next iteration or poll.
				isKeyboard[i] = true;
				for (int j = i + 1; j < 4; j += 1)
				{
					isKeyboard[j] = false;
				}
			}
		}

		// Polling for KB/M input is done on the main thread.
		prevKeyboard = keyboard;
		if (!active)
		{
			// Clear input! They don't concern the game!
			keyboard = new KeyboardState();
			// Clearing the previous states as well means no key or button can report a press edge
			// on the first active poll.
			prevKeyboard = new KeyboardState();
			prevMouse = new MouseState();
			Array.Clear(clickEvents, 0, clickEvents.Length);
			Array.Clear(mouse, 0, mouse.Length);

			MouseHoverItem = -1;
			MouseHoverLeft = false;
			MouseHoverRight = false;
			MouseClickItem = false;
			MouseClickLeft = false;
			MouseClickRight = false;
			MouseScrollDelta = 0;
		}
		else
		{
			// Mouse Polling
			keyboard = Keyboard.GetState();
			MouseState nextMouse = Mouse.GetState();

			// Each polled button is ORed with a latched click event; note clickEvents index 1 is
			// middle and 2 is right, while the mouse array below uses 1 for right and 2 for
			// middle.
			ButtonState newLeft = nextMouse.LeftButton | clickEvents[0];
			ButtonState newMiddle = nextMouse.MiddleButton | clickEvents[ 1];
			ButtonState newRight = nextMouse.RightButton | clickEvents[ 2];
			ButtonState newX1 = nextMouse.XButton1 | clickEvents[ 3];
			ButtonState newX2 = nextMouse.XButton2 | clickEvents[ 4];
			// Latched clicks are consumed exactly once, whether or not a binding reads them.
			clickEvents[0] = ButtonState.Released;
			clickEvents[1] = ButtonState.Released;
			clickEvents[2] = ButtonState.Released;
			clickEvents[3] = ButtonState.Released;
			clickEvents[4] = ButtonState.Released;

			// The edge test compares with prevMouse, which holds only polled state; for example, a
			// left button held over two polls gives 2 then 1.
			if (newLeft == ButtonState.Released)
			{
				mouse[0] = 0;
			}
			else if (prevMouse.LeftButton == ButtonState.Released)
			{
				mouse[0] = 2;
			}
			else
			{
				mouse[0] = 1;
			}

			if (newRight == ButtonState.Released)
			{
				mouse[1] = 0;
			}
			else if (prevMouse.RightButton == ButtonState.Released)
			{
				mouse[1] = 2;
			}
			else
			{
				mouse[1] = 1;
			}

			if (newMiddle == ButtonState.Released)
			{
				mouse[2] = 0;
			}
			else if (prevMouse.MiddleButton == ButtonState.Released)
			{
				mouse[2] = 2;
			}
			else
			{
				mouse[2] = 1;
			}

			if (newX1 == ButtonState.Released)
			{
				mouse[3] = 0;
			}
			else if (prevMouse.XButton1 == ButtonState.Released)
			{
				mouse[3] = 2;
			}
			else
			{
				mouse[3] = 1;
			}

			if (newX2 == ButtonState.Released)
			{
				mouse[4] = 0;
			}
			else if (prevMouse.XButton2 == ButtonState.Released)
			{
				mouse[4] = 2;
			}
			else
			{
				mouse[4] = 1;
			}

			// All for our beloved me(nu) :mercy:
			MouseHoverItem = -1;
			// All menu outputs are reset each active poll, so they stay at their cleared values
			// whenever the mouse menu is not in use.
			MouseHoverLeft = false;
			MouseHoverRight = false;
			MouseClickItem = false;
			MouseClickLeft = false;
			MouseClickRight = false;
			MouseScrollDelta = 0;
			// Hover and clicks are computed only when the menu accepts the mouse and its owner is
			// the keyboard player.
			if (CurrentActionSet() == ActionSet.MenuWithMouse && OwnerIsKeyboard())
			{
				UpdateMouseMenu(nextMouse);
			}

			// Saved after UpdateMouseMenu, which needs the older position and wheel value for its
			// comparisons.
			prevMouse = nextMouse;
		}
	}

	/// <summary>
	/// Resolves the cursor against every enabled item, then turns a fresh left press into an item
	/// or arrow click, and finally disables all items so the next frame starts empty.
	/// </summary>
	private static void UpdateMouseMenu(MouseState nextMouse)
	{
		MouseHoverItem = -1;
		MouseHoverLeft = false;
		MouseHoverRight = false;
		MouseClickItem = false;
		MouseClickLeft = false;
		MouseClickRight = false;
		// Wheel delta is reported in raw ScrollWheelValue units since the previous poll.
		MouseScrollDelta = nextMouse.ScrollWheelValue - prevMouse.ScrollWheelValue;

		// Every enabled item is tested and a later hit overwrites an earlier one, so where items
		// overlap the highest index wins; arrows are checked before the body.
		for (int i = 0; i < mouseItems.Length; i += 1)
		{
			if (!mouseItems[i].enabled)
			{
				continue;
			}
			if (mouseItems[i].left.Contains(nextMouse.X, nextMouse.Y))
			{
				MouseHoverItem = i;
				MouseHoverLeft = true;
			}
			else if (mouseItems[i].right.Contains(nextMouse.X, nextMouse.Y))
			{
				MouseHoverItem = i;
				MouseHoverRight = true;
			}
			else if (mouseItems[i].rect.Contains(nextMouse.X, nextMouse.Y))
			{
				MouseHoverItem = i;
			}
		}

		// A click needs mouse code 2, so holding the button across polls clicks only once.
		if (mouse[0] == 2 && MouseHoverItem > -1)
		{
			if (MouseHoverLeft)
			{
				MouseClickLeft = true;
			}
			else if (MouseHoverRight)
			{
				MouseClickRight = true;
			}
			else
			{
				MouseClickItem = true;
			}
		}

		// When the cursor has not moved and nothing was clicked, hover is cleared, so a resting
		// cursor does not override selection made with keys.
		if (	!MouseClickLeft &&
				!MouseClickRight &&
				!MouseClickItem &&
				prevMouse.X == nextMouse.X &&
				prevMouse.Y == nextMouse.Y	)
		{
			MouseHoverLeft = false;
			MouseHoverRight = false;
			MouseHoverItem = -1;
		}

		// Items are valid for one poll only; a menu that stops calling SetMouseMenuItem loses its
		// mouse areas after the next UpdateInput.
		for (int i = 0; i < mouseItems.Length; i += 1)
		{
			mouseItems[i].enabled = false;
		}
	}

	/// <summary>
	/// Registers a centered item for the next poll; for example origin (400,300), width 200, height
	/// 50 gives rect (300,275,200,50), and leftRight 40 adds left (260,275,40,50) and right
	/// (500,275,40,50).
	/// </summary>
	public static void SetMouseMenuItem(int which, Vector2 origin, float width, float height, float? leftRight)
	{
		float halfheight = height / 2;
		mouseItems[which].Set(new Rectangle(
			(int) (origin.X - (width / 2)),
			(int) (origin.Y - halfheight),
			(int) (width),
			(int) (height)
		));
		// Without leftRight the arrow rectangles stay empty from Set, so they never contain the
		// cursor.
		if (leftRight.HasValue) {
			mouseItems[which].left = new Rectangle(
				(int) (mouseItems[which].rect.X - leftRight.Value),
				mouseItems[which].rect.Y,
				(int) (leftRight.Value),
				mouseItems[which].rect.Height
			);
			mouseItems[which].right = new Rectangle(
				mouseItems[which].rect.X + mouseItems[which].rect.Width,
				mouseItems[which].rect.Y,
				(int) (leftRight.Value),
				mouseItems[which].rect.Height
			);
		}
	}

	/// <summary>
	/// Only for menu level 8: any mouse button not released, with some slot held by the keyboard,
	/// returns true and reports that slot's index through MouseHoverItem rather than a menu item.
	/// </summary>
	public static Boolean PressStartClick()
	{
		if (CharlieWin.Game1.menu.curLev == 8)
		{
			foreach (int m in mouse)
			{
				if (m <= 0) {
					continue;
				}
				for (int p = 0; p < isKeyboard.Length; p += 1)
				{
					if (isKeyboard[p])
					{
						// The lowest keyboard slot is reported; only one can be true after
						// UpdateInput.
						MouseHoverItem = p;
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Shows the system cursor in exactly the state where UpdateInput runs the mouse menu logic,
	/// and hides it otherwise.
	/// </summary>
	public static void DrawMouse()
	{
		if (CurrentActionSet() == ActionSet.MenuWithMouse && OwnerIsKeyboard())
		{
			SDL.SDL_ShowCursor(1);
		}
		else
		{
			SDL.SDL_ShowCursor(0);
		}
	}

	/// <summary>
	/// True while the action's input is down; for the keyboard player in menus only the menu key
	/// counts, in game the key or its bound mouse button.
	/// </summary>
	public static Boolean GetInputDigital(int player, InputAction action)
	{
		Boolean result;
		if (isKeyboard[player])
		{
			if (CurrentActionSet() != ActionSet.PlayingInGame)
			{
				return keyboard.IsKeyDown(kbMenuBindings[(int) action]);
			}

			// A mouse code of 1 or 2 counts as down, so a held button keeps the action down.
			int mouseBind = mBindings[(int) action];
			result = keyboard.IsKeyDown(kbBindings[(int) action]);
			if (!result && (mouseBind > -1))
			{
				result |= (mouse[mouseBind] > 0);
			}
		}
		else
		{
			// Pads use only gpBindings, with no menu variant.
			result = gamepads[player].IsButtonDown(gpBindings[(int) action]);
		}
		return result;
	}

	/// <summary>
	/// True only on the poll where the input goes from up to down, using the previous keyboard,
	/// mouse or pad state from UpdateInput.
	/// </summary>
	public static Boolean GetInputClicked(int player, InputAction action)
	{
		Boolean result;
		Keys kbBinding;
		if (isKeyboard[player])
		{
			if (CurrentActionSet() != ActionSet.PlayingInGame)
			{
				kbBinding = kbMenuBindings[(int) action];
				// Menu presses use the fixed menu key and ignore mouse bindings.
				result = (	keyboard.IsKeyDown(kbBinding) &&
							(prevKeyboard.IsKeyUp(kbBinding))	);
				return result;
			}

			kbBinding = kbBindings[(int) action];
			int mouseBind = mBindings[(int) action];
			result = (	keyboard.IsKeyDown(kbBinding) &&
						(prevKeyboard.IsKeyUp(kbBinding))	);
			// Mouse code 2 is set only on the poll a button goes down, so this is the mouse
			// equivalent of the key edge test.
			result |= (mouseBind > -1 && mouse[mouseBind] == 2);
		}
		else
		{
			// Edge test against the pad state saved at the start of the same UpdateInput.
			result =		gamepads[player].IsButtonDown(gpBindings[(int) action]) &&
							(prevGamepads[player].IsButtonUp(gpBindings[(int) action])	);
		}
		return result;
	}

	/// <summary>
	/// Keyboard and mouse give only 0 or 1; a pad gives the trigger's analog value when the action
	/// is bound to a trigger and 0 or 1 for other buttons.
	/// </summary>
	public static float GetInputAnalog(int player, InputAction action)
	{
		Buttons btnBind;
		if (isKeyboard[player])
		{
			Boolean pressed;
			if (CurrentActionSet() != ActionSet.PlayingInGame)
			{
				pressed = keyboard.IsKeyDown(kbMenuBindings[(int) action]);
			}
			else
			{
				int mouseBind = mBindings[(int) action];
				pressed = (	keyboard.IsKeyDown(kbBindings[(int) action]) ||
							(mouseBind > -1 && mouse[mouseBind] > 0)	);
			}
			return pressed ? 1 : 0;
		}
		else
		{
			btnBind = gpBindings[(int) action];
			// Checking the bound button, not the action, means a rebound trigger keeps its analog
			// range wherever it is assigned.
			if (btnBind == Buttons.LeftTrigger)
			{
				return gamepads[player].Triggers.Left;
			}
			if (btnBind == Buttons.RightTrigger)
			{
				return gamepads[player].Triggers.Right;
			}
			return gamepads[player].IsButtonDown(btnBind) ? 1 : 0;
		}
	}

	/// <summary>
	/// Returns a 2D direction for Move or Look; any other action throws NotImplementedException.
	/// </summary>
	public static Vector2 GetInputStick(int player, InputAction action)
	{
		if (isKeyboard[player])
		{
			// The keyboard direction keys follow the same in-game or menu split as the other
			// queries.
			Keys[] activeBindings = CurrentActionSet() == ActionSet.PlayingInGame
				? kbBindings
				: kbMenuBindings;
			Keys up, down, left, right;
			if (action == InputAction.Move)
			{
				up = activeBindings[(int) InputAction.Move_UP];
				down = activeBindings[(int) InputAction.Move_DOWN];
				left = activeBindings[(int) InputAction.Move_LEFT];
				right = activeBindings[(int) InputAction.Move_RIGHT];
			}
			else if (action == InputAction.Look)
			{
				up = activeBindings[(int) InputAction.Look_UP];
				down = activeBindings[(int) InputAction.Look_DOWN];
				left = activeBindings[(int) InputAction.Look_LEFT];
				right = activeBindings[(int) InputAction.Look_RIGHT];
			}
			else
			{
				throw new NotImplementedException("How did you get here?!");
			}

			// Each key adds one unit with up as positive Y; opposite keys cancel, and a diagonal
			// such as up plus right gives (1,1), whose length is about 1.41 since it is not
			// normalized.
			Vector2 pos = Vector2.Zero;
			if (keyboard.IsKeyDown(up))
			{
				pos.Y++;
			}
			if (keyboard.IsKeyDown(left))
			{
				pos.X--;
			}
			if (keyboard.IsKeyDown(down))
			{
				pos.Y--;
			}
			if (keyboard.IsKeyDown(right))
			{
				pos.X++;
			}
			return pos;
		}
		else
		{
			// Move reads the left stick and Look the right stick; any other action reaches the
			// throw below.
			switch (action)
			{
				case InputAction.Move:
					return gamepads[player].ThumbSticks.Left;
				case InputAction.Look:
					return gamepads[player].ThumbSticks.Right;
			}
		}

		throw new NotImplementedException("How did you get here?!");
	}

	/// <summary>
	/// Rumbles both motors equally, only for pad players and only while CurrentVibration is 0.
	/// </summary>
	public static void SetUserVibration(int player, float rumble)
	{
		if (!isKeyboard[player] && (CurrentVibration == 0))
		{
			GamePad.SetVibration((PlayerIndex)player, rumble, rumble);
		}
	}

	public static Boolean IsUserConnected(int player)
	{
		// The keyboard slot counts as connected even though no pad is present in it.
		return gamepads[player].IsConnected || isKeyboard[player];
	}

	/* Button Icon Stuff */

	// Used for the dialogue textbox buttons
	public static int GetButtonIdx(char button)
	{
		// Clamps RenderingPlayer so -1 reads player 0; a character missing from the chosen table
		// throws KeyNotFoundException.
		return	(gamepadTypes[Math.Max(RenderingPlayer, 0)] == GamePadType.DualShock4) ?
				psIdx[button] :
				gpIdx[button];
	}

	// Returns a string with the correct input formatting (for textboxes)
	public static string GetButtonIcon(InputAction action)
	{
		// The keyboard form is also used when the menu owner is the keyboard, even if the
		// rendering player has a pad.
		if (isKeyboard[Math.Max(RenderingPlayer, 0)] || OwnerIsKeyboard())
		{
			// Text forms put the Keys enum name or mouse label in parentheses; ForceNoMenuString
			// jumps straight to the in-game key.
			if (!ForceNoMenuString)
			{
				if (CurrentActionSet() != ActionSet.PlayingInGame)
				{
					return "(" + kbMenuBindings[(int) action].ToString() + ")";
				}
				if (mBindings[(int) action] > -1)
				{
					return "(" + GetMouseString(action) + ")";
				}
			}
			return "(" + kbBindings[(int) action].ToString() + ")";
		}
		else
		{
			// Pads return a single glyph for the currently bound button, taken from gpText.
			return gpText[(int) action].ToString();
		}
	}

	// Returns a string with the correct input formating (for strings in the menu)
	public static string GetButtonString(InputAction action)
	{
		// Actions above 15 are the direction actions, which have no tag, so their keyboard key
		// name is returned instead.
		if ((int) action > 15)
		{
			return "(" + kbBindings[(int) action].ToString() + ")";
		}
		return actionString[(int) action];
	}

	// Returns a string with the correct mouse formatting (for menu strings)
	public static string GetMouseString(InputAction action)
	{
		int mouseBind = mBindings[(int) action];
		switch (mouseBind)
		{
			case -1: return "---";
			case 0: return CharlieWin.CharlieText.pc_leftmb;
			case 1: return CharlieWin.CharlieText.pc_rightmb;
			case 2: return CharlieWin.CharlieText.pc_middlemb;
			// Indices 0 to 2 use localized labels; higher indices are numbered from one, so index
			// 3 reads MB 4.
			default: return "MB " + (mouseBind + 1).ToString();
		}
	}

	// Get the space for the whitespace string
	public static float GetInputStringSpace(string attrib, float size)
	{
		// Pad prompts and unknown tags reserve a fixed width of 32; keyboard prompts are measured
		// from the bound key's name.
		if (!isKeyboard[Math.Max(RenderingPlayer, 0)])
		{
			return 32f;
		}

		// The tag's position in actionString is the action index, which also indexes kbBindings.
		int idx = -1;
		for (int i = 0; i < actionString.Length; i += 1)
		{
			if (attrib.Equals(actionString[i]))
			{
				idx = i;
				break;
			}
		}
		if (idx == -1)
		{
			return 32f;
		}

		// Measures the key name without the parentheses that GetButtonIcon adds.
		return CharlieWin.text.Text.GetStringSpace(new StringBuilder(kbBindings[idx].ToString()), size);
	}

	// Draw the icon for a given string
	public static void DrawButtonAttrib(
		InputAction action,
		Vector2 position,
		Color color,
		float rotation,
		Vector2 origin,
		float scale,
		SpriteEffects effects,
		float layerDepth
	) {
		// Keyboard prompts draw either a mouse-button icon or text; pad prompts draw an icon from
		// the attribs texture.
		string inputStr;
		if (isKeyboard[Math.Max(RenderingPlayer, 0)])
		{
			if (	(CurrentActionSet() == ActionSet.PlayingInGame) &&
					(mBindings[(int) action] > -1)	)
			{
				// Mouse indices 0 to 2 have icons in one row of the texture, 128 pixels apart; for
				// example index 1 draws the region at x 128, y 1664.
				if (mBindings[(int) action] > -1 && mBindings[(int) action] < 3)
				{
					// Tinted white so the icon keeps its own colors while following the caller's
					// alpha.
					CharlieWin.SpriteTools.sprite.Draw(
						CharlieWin.Game1.attribsTex,
						position,
						new Rectangle(128 * mBindings[(int) action], 1664, 128, 128),
						new Color(255, 255, 255, (int)color.A),
						rotation,
						origin,
						scale,
						effects,
						layerDepth
					);
					return;
				}
				// Mouse buttons without an icon fall back to their text label.
				inputStr = "(" + GetMouseString(action) + ")";
			}
			else
			{
				inputStr = "(" + kbBindings[(int) action].ToString() + ")";
			}

			StringBuilder textbuilder = new StringBuilder(inputStr);
			// Text prompts do not use rotation, origin, effects or layer depth.
			CharlieWin.text.Text.DrawText(
				textbuilder,
				position,
				color,
				scale,
				1
			);
		}
		else
		{
			// The rectangle is looked up by the bound button, so a rebound action shows the new
			// button's icon.
			CharlieWin.SpriteTools.sprite.Draw(
				CharlieWin.Game1.attribsTex,
				position,
				new Rectangle?
				(
					(gamepadTypes[Math.Max(RenderingPlayer, 0)] == GamePadType.DualShock4) ?
					ps4Attribs[(int) gpBindings[(int) action]] :
					buttonAttribs[(int) gpBindings[(int) action]]
				),
				new Color(255, 255, 255, (int)color.A),
				rotation,
				origin,
				scale,
				effects,
				layerDepth
			);
		}
	}

	/* Input bindings!
	 * Bind*() returns the input that was already bound to this value.
	 * This is for unbinding the reused input first.
	 */
	public static int BindButton(InputAction action, Buttons button)
	{
		// Swaps rather than duplicates: if another of the first 16 actions already uses the
		// button, that action takes this action's old button. For example, with A on JumpAccept
		// and B on GrabCancel, binding A to GrabCancel moves B to JumpAccept and returns 0.
		int ret = -1;
		for (int i = 0; i < (int) InputAction.Move_UP; i += 1)
		{
			if (i == (int) action)
			{
				continue;
			}
			if (gpBindings[i] == button)
			{
				ret = i;
				// The displaced action's glyph is refreshed too, so prompts stay in step with
				// gpBindings.
				gpBindings[i] = gpBindings[(int) action];
				gpText[ret] = gpChar[(int) gpBindings[ret]];
				break;
			}
		}
		// Assigned after the search so the old value was still available for the swap.
		gpBindings[(int) action] = button;
		gpText[(int) action] = gpChar[(int) button];
		SaveControlConfig();
		return ret;
	}
	/// <summary>
	/// Same swap rule as BindButton but searches all 24 keyboard actions, including the move and
	/// look directions.
	/// </summary>
	public static int BindKey(InputAction action, Keys keys)
	{
		int ret = -1;
		for (int i = 0; i < (int) InputAction.Move; i += 1)
		{
			if (i == (int) action)
			{
				continue;
			}
			if (kbBindings[i] == keys)
			{
				ret = i;
				kbBindings[i] = kbBindings[(int) action];
				break;
			}
		}
		kbBindings[(int) action] = keys;
		SaveControlConfig();
		return ret;
	}
	/// <summary>
	/// Same swap rule applied to mouse indices over the first 16 actions; the new value is stored
	/// as given.
	/// </summary>
	public static int BindMouse(InputAction action, int mouse)
	{
		int ret = -1;
		for (int i = 0; i < (int) InputAction.Move_UP; i += 1)
		{
			if (i == (int) action)
			{
				continue;
			}
			if (mBindings[i] == mouse)
			{
				ret = i;
				mBindings[i] = mBindings[(int) action];
				break;
			}
		}
		mBindings[(int) action] = mouse;
		SaveControlConfig();
		return ret;
	}

	// Function for the global reset control option

	public static void ResetGamePadControls()
	{
		// Restores the same defaults as the field initializer and rebuilds gpText to match,
		// because prompts read gpText, not gpBindings.
		gpBindings = new Buttons[]
		{
			Buttons.A,
			Buttons.B,
			Buttons.X,
			Buttons.Y,
			Buttons.RightShoulder,
			Buttons.LeftShoulder,
			Buttons.RightTrigger,
			Buttons.LeftTrigger,
			Buttons.Back,
			Buttons.Start,
			Buttons.DPadUp,
			Buttons.DPadLeft,
			Buttons.DPadRight,
			Buttons.DPadDown,
			Buttons.LeftStick,
			Buttons.RightStick
		};
		gpText = new char[]
		{
			'ɀ', // Buttons.A
			'Ɂ', // Buttons.B
			'Ⱦ', // Buttons.X
			'ȿ', // Buttons.Y
			'Ƚ', // Buttons.RightShoulder
			'ȼ', // Buttons.LeftShoulder
			'Ȼ', // Buttons.RightTrigger
			'Ⱥ', // Buttons.LeftTrigger
			'ɂ', // Buttons.Back
			'Ƀ', // Buttons.Start
			'ȸ', // Buttons.DPadUp
			'ȶ', // Buttons.DPadLeft
			'ȷ', // Buttons.DPadRight
			'ȹ', // Buttons.DPadDown
			'ɚ', // Buttons.LeftStick
			'ɛ'  // Buttons.RightStick
		};
		// Each reset saves all three binding sets, so the unchanged ones are written back as they
		// are.
		SaveControlConfig();
	}

	public static void ResetKeyboardControls()
	{
		// Defaults pass through GetKeyFromScancodeEXT again, so they reflect the layout at reset
		// time; kbMenuBindings is not touched.
		kbBindings = new Keys[]
		{
			Keyboard.GetKeyFromScancodeEXT(Keys.Space),
			Keyboard.GetKeyFromScancodeEXT(Keys.E),
			Keyboard.GetKeyFromScancodeEXT(Keys.U),
			Keyboard.GetKeyFromScancodeEXT(Keys.O),
			Keyboard.GetKeyFromScancodeEXT(Keys.Q),
			Keyboard.GetKeyFromScancodeEXT(Keys.Tab),
			Keyboard.GetKeyFromScancodeEXT(Keys.R),
			Keyboard.GetKeyFromScancodeEXT(Keys.F),
			Keyboard.GetKeyFromScancodeEXT(Keys.Escape),
			Keyboard.GetKeyFromScancodeEXT(Keys.Enter),
			Keyboard.GetKeyFromScancodeEXT(Keys.D1),
			Keyboard.GetKeyFromScancodeEXT(Keys.D2),
			Keyboard.GetKeyFromScancodeEXT(Keys.D3),
			Keyboard.GetKeyFromScancodeEXT(Keys.D4),
			Keyboard.GetKeyFromScancodeEXT(Keys.Z),
			Keyboard.GetKeyFromScancodeEXT(Keys.X),
			Keyboard.GetKeyFromScancodeEXT(Keys.W),
			Keyboard.GetKeyFromScancodeEXT(Keys.S),
			Keyboard.GetKeyFromScancodeEXT(Keys.A),
			Keyboard.GetKeyFromScancodeEXT(Keys.D),
			Keyboard.GetKeyFromScancodeEXT(Keys.I),
			Keyboard.GetKeyFromScancodeEXT(Keys.K),
			Keyboard.GetKeyFromScancodeEXT(Keys.J),
			Keyboard.GetKeyFromScancodeEXT(Keys.L)
		};
		SaveControlConfig();
	}

	public static void ResetMouseControls()
	{
		// Restores the default mouse bindings of the field initializer.
		mBindings = new int[]
		{
			-1,
			2,
			0,
			1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1
		};
		SaveControlConfig();
	}

	public static Boolean RenderingKeyboard()
	{
		// Same clamp as the icon helpers, so a negative RenderingPlayer reads slot 0.
		return isKeyboard[Math.Max(RenderingPlayer, 0)];
	}

	// Menu only
	public static Boolean OwnerIsKeyboard()
	{
		// Returns false when no menu exists or on menu level 5, so those cases never show the
		// cursor or take mouse hover.
		if (	(CharlieWin.Game1.menu == null) ||
				(CharlieWin.Game1.menu.curLev == 5)	)
		{
			return false;
		}
		// While paused the menu's owner decides; otherwise the main player index does, and a
		// negative value counts as not the keyboard.
		int owner = CharlieWin.GameStateManager.pause ?
				CharlieWin.Game1.menu.owner :
				CharlieWin.Game1.mainPlayerIndex;
		return (owner > -1) ? isKeyboard[owner] : false;
	}

	/* Internal Stuff */

	private static ActionSet CurrentActionSet()
	{
		// Outside game state 2 the set depends on the menu level: levels 5 and 6 get no mouse,
		// every other level gets it.
		if (CharlieWin.GameStateManager.gameState != 2)
		{
			return (	(CharlieWin.Game1.menu.curLev == 5) ||
						(CharlieWin.Game1.menu.curLev == 6)	) ?
					ActionSet.MenuWithoutMouse :
					ActionSet.MenuWithMouse;
		}
		// Pausing during play switches to menu bindings with mouse support.
		if (CharlieWin.GameStateManager.pause)
		{
			return ActionSet.MenuWithMouse;
		}
		return ActionSet.PlayingInGame;
	}

	/// <summary>
	/// Fills width and height and the Current* fields from config.ini; when the file is missing,
	/// defaults are written first and then read back.
	/// </summary>
	private static void LoadVideoConfig(out int width, out int height)
	{
		string configFile = Path.Combine(ConfigDir, "config.ini");
		// Defaults to the default adapter's current mode, which stays if the file has no size
		// entries.
		width = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
		height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

		if (!File.Exists(configFile))
		{
			CurrentMonitor = 0;
			CurrentWindowMode = 0;
			CurrentVSync = 0;
			CurrentVibration = 0;
			CurrentBlood = 0;
			PauseOnLostFocus = 0;
			CurrentMusicVolume = 10;
			CurrentSoundVolume = 10;
			// The default file is written and the code goes on to read it, so both paths end up
			// parsing a file.
			SaveVideoConfig(width, height);
		}

		string[] lines = File.ReadAllLines(configFile);
		foreach (string line in lines)
		{
			if (!line.Contains("="))
			{
				continue;
			}
			// Only the first two parts are used, and keys that match nothing are ignored; a value
			// Convert cannot parse throws out of this method, since nothing here catches it.
			string[] values = line.Split('=');
			if (values[0] == "display")
			{
				CurrentMonitor = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "display_width")
			{
				width = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "display_height")
			{
				height = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "window_mode")
			{
				CurrentWindowMode = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "vsync")
			{
				// The file stores vsync as a boolean where true means on, inverted into the
				// CurrentVSync encoding where 0 means on; vibration and pause-on-focus-loss work
				// the same way.
				CurrentVSync = Convert.ToBoolean(values[1]) ? 0 : 1;
			}
			else if (values[0] == "vibration")
			{
				CurrentVibration = Convert.ToBoolean(values[1]) ? 0 : 1;
			}
			else if (values[0] == "music_volume")
			{
				CurrentMusicVolume = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "sound_volume")
			{
				CurrentSoundVolume = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "pause_on_lost_focus")
			{
				PauseOnLostFocus = Convert.ToBoolean(values[1]) ? 0 : 1;
			}
            else if (values[0] == "nintenblood")
            {
                // The blood entry is not inverted: true maps to 1.
                CurrentBlood = Convert.ToBoolean(values[1]) ? 1 : 0;
            }
		}
	}

	private static void SaveVideoConfig(int width, int height)
	{
		// Writes ten key=value lines, placeholder 0 being the newline; the three inverted flags
		// are written as booleans whose True or False text Convert.ToBoolean reads back in
		// LoadVideoConfig.
		File.WriteAllText(
			Path.Combine(ConfigDir, "config.ini"),
			String.Format(
				"display={1}{0}" +
				"display_width={2}{0}" +
				"display_height={3}{0}" +
				"window_mode={4}{0}" +
				"vsync={5}{0}" +
				"vibration={6}{0}" +
				"music_volume={7}{0}" +
				"sound_volume={8}{0}" +
				"pause_on_lost_focus={9}{0}" +
				"nintenblood={10}",
				Environment.NewLine,
				CurrentMonitor,
				width,
				height,
				CurrentWindowMode,
				CurrentVSync == 0,
				CurrentVibration == 0,
				CurrentMusicVolume,
				CurrentSoundVolume,
				PauseOnLostFocus == 0,
                CurrentBlood == 1
			)
		);
	}

	private static void LoadControlConfig()
	{
		// A missing controls.ini is created from the current bindings before the read, so the loop
		// always has a file.
		string configFile = Path.Combine(ConfigDir, "controls.ini");

		if (!File.Exists(configFile))
		{
			SaveControlConfig();
		}

		// Lines without an equals sign and unknown keys are skipped, so an entry that is absent
		// keeps its default binding.
		string[] lines = File.ReadAllLines(configFile);
		foreach (string line in lines)
		{
			if (!line.Contains("="))
			{
				continue;
			}
			string[] values = line.Split('=');
			if (values[0] == "gp_JumpAccept")
			{
				// Enum.Parse takes the enum name written by SaveControlConfig; an unknown name
				// throws out of this method.
				gpBindings[(int) InputAction.JumpAccept] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_GrabCancel")
			{
				gpBindings[(int) InputAction.GrabCancel] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_NormalAttack")
			{
				gpBindings[(int) InputAction.NormalAttack] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_HeavyAttack")
			{
				gpBindings[(int) InputAction.HeavyAttack] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_UseHealthItem")
			{
				gpBindings[(int) InputAction.UseHealthItem] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_UseCooldownItem")
			{
				gpBindings[(int) InputAction.UseCooldownItem] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_AnarChi")
			{
				gpBindings[(int) InputAction.AnarChi] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_Block")
			{
				gpBindings[(int) InputAction.Block] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_Inventory")
			{
				gpBindings[(int) InputAction.Inventory] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_PauseConfirm")
			{
				gpBindings[(int) InputAction.PauseConfirm] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_NotTwitter")
			{
				gpBindings[(int) InputAction.NotTwitter] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_Releveler")
			{
				gpBindings[(int) InputAction.Releveler] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_Email")
			{
				gpBindings[(int) InputAction.Email] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_Camera")
			{
				gpBindings[(int) InputAction.Camera] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_DefibLeft")
			{
				gpBindings[(int) InputAction.DefibLeft] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "gp_DefibRight")
			{
				gpBindings[(int) InputAction.DefibRight] = (Buttons) Enum.Parse(typeof(Buttons), values[1]);
			}
			else if (values[0] == "kb_JumpAccept")
			{
				// Keyboard entries cover all 24 actions, including the eight direction keys.
				kbBindings[(int) InputAction.JumpAccept] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_GrabCancel")
			{
				kbBindings[(int) InputAction.GrabCancel] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_NormalAttack")
			{
				kbBindings[(int) InputAction.NormalAttack] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_HeavyAttack")
			{
				kbBindings[(int) InputAction.HeavyAttack] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_UseHealthItem")
			{
				kbBindings[(int) InputAction.UseHealthItem] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_UseCooldownItem")
			{
				kbBindings[(int) InputAction.UseCooldownItem] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_AnarChi")
			{
				kbBindings[(int) InputAction.AnarChi] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_Block")
			{
				kbBindings[(int) InputAction.Block] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_Inventory")
			{
				kbBindings[(int) InputAction.Inventory] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_PauseConfirm")
			{
				kbBindings[(int) InputAction.PauseConfirm] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_NotTwitter")
			{
				kbBindings[(int) InputAction.NotTwitter] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_Releveler")
			{
				kbBindings[(int) InputAction.Releveler] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_Email")
			{
				kbBindings[(int) InputAction.Email] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_Camera")
			{
				kbBindings[(int) InputAction.Camera] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_DefibLeft")
			{
				kbBindings[(int) InputAction.DefibLeft] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_DefibRight")
			{
				kbBindings[(int) InputAction.DefibRight] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_MoveUp")
			{
				kbBindings[(int) InputAction.Move_UP] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_MoveDown")
			{
				kbBindings[(int) InputAction.Move_DOWN] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_MoveLeft")
			{
				kbBindings[(int) InputAction.Move_LEFT] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_MoveRight")
			{
				kbBindings[(int) InputAction.Move_RIGHT] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_LookUp")
			{
				kbBindings[(int) InputAction.Look_UP] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_LookDown")
			{
				kbBindings[(int) InputAction.Look_DOWN] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_LookLeft")
			{
				kbBindings[(int) InputAction.Look_LEFT] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "kb_LookRight")
			{
				kbBindings[(int) InputAction.Look_RIGHT] = (Keys) Enum.Parse(typeof(Keys), values[1]);
			}
			else if (values[0] == "m_JumpAccept")
			{
				// Mouse entries are read for the first 16 actions only, matching what
				// SaveControlConfig writes.
				mBindings[(int) InputAction.JumpAccept] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_GrabCancel")
			{
				mBindings[(int) InputAction.GrabCancel] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_NormalAttack")
			{
				mBindings[(int) InputAction.NormalAttack] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_HeavyAttack")
			{
				mBindings[(int) InputAction.HeavyAttack] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_UseHealthItem")
			{
				mBindings[(int) InputAction.UseHealthItem] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_UseCooldownItem")
			{
				mBindings[(int) InputAction.UseCooldownItem] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_AnarChi")
			{
				mBindings[(int) InputAction.AnarChi] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_Block")
			{
				mBindings[(int) InputAction.Block] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_Inventory")
			{
				mBindings[(int) InputAction.Inventory] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_PauseConfirm")
			{
				mBindings[(int) InputAction.PauseConfirm] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_NotTwitter")
			{
				mBindings[(int) InputAction.NotTwitter] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_Releveler")
			{
				mBindings[(int) InputAction.Releveler] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_Email")
			{
				mBindings[(int) InputAction.Email] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_Camera")
			{
				mBindings[(int) InputAction.Camera] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_DefibLeft")
			{
				mBindings[(int) InputAction.DefibLeft] = Convert.ToInt32(values[1]);
			}
			else if (values[0] == "m_DefibRight")
			{
				mBindings[(int) InputAction.DefibRight] = Convert.ToInt32(values[1]);
			}
		}

		// gpText is not stored in the file, so each glyph is rebuilt from the loaded button; a
		// button missing from gpChar would throw here.
		gpText[0] = gpChar[(int) gpBindings[0]];
		gpText[1] = gpChar[(int) gpBindings[1]];
		gpText[2] = gpChar[(int) gpBindings[2]];
		gpText[3] = gpChar[(int) gpBindings[3]];
		gpText[4] = gpChar[(int) gpBindings[4]];
		gpText[5] = gpChar[(int) gpBindings[5]];
		gpText[6] = gpChar[(int) gpBindings[6]];
		gpText[7] = gpChar[(int) gpBindings[7]];
		gpText[8] = gpChar[(int) gpBindings[8]];
		gpText[9] = gpChar[(int) gpBindings[9]];
		gpText[10] = gpChar[(int) gpBindings[10]];
		gpText[11] = gpChar[(int) gpBindings[11]];
		gpText[12] = gpChar[(int) gpBindings[12]];
		gpText[13] = gpChar[(int) gpBindings[13]];
		gpText[14] = gpChar[(int) gpBindings[14]];
		gpText[15] = gpChar[(int) gpBindings[15]];
	}

	private static void SaveControlConfig()
	{
		// Placeholders 1 to 16 are pad buttons, 17 to 40 are the 24 keys and 41 to 56 are the 16
		// mouse indices; enum values are written by name, so adding a binding means extending both
		// this format and LoadControlConfig.
		File.WriteAllText(
			Path.Combine(ConfigDir, "controls.ini"),
			String.Format(
				"gp_JumpAccept={1}{0}" +
				"gp_GrabCancel={2}{0}" +
				"gp_NormalAttack={3}{0}" +
				"gp_HeavyAttack={4}{0}" +
				"gp_UseHealthItem={5}{0}" +
				"gp_UseCooldownItem={6}{0}" +
				"gp_AnarChi={7}{0}" +
				"gp_Block={8}{0}" +
				"gp_Inventory={9}{0}" +
				"gp_PauseConfirm={10}{0}" +
				"gp_NotTwitter={11}{0}" +
				"gp_Releveler={12}{0}" +
				"gp_Email={13}{0}" +
				"gp_Camera={14}{0}" +
				"gp_DefibLeft={15}{0}" +
				"gp_DefibRight={16}{0}" +
				"kb_JumpAccept={17}{0}" +
				"kb_GrabCancel={18}{0}" +
				"kb_NormalAttack={19}{0}" +
				"kb_HeavyAttack={20}{0}" +
				"kb_UseHealthItem={21}{0}" +
				"kb_UseCooldownItem={22}{0}" +
				"kb_AnarChi={23}{0}" +
				"kb_Block={24}{0}" +
				"kb_Inventory={25}{0}" +
				"kb_PauseConfirm={26}{0}" +
				"kb_NotTwitter={27}{0}" +
				"kb_Releveler={28}{0}" +
				"kb_Email={29}{0}" +
				"kb_Camera={30}{0}" +
				"kb_DefibLeft={31}{0}" +
				"kb_DefibRight={32}{0}" +
				"kb_MoveUp={33}{0}" +
				"kb_MoveDown={34}{0}" +
				"kb_MoveLeft={35}{0}" +
				"kb_MoveRight={36}{0}" +
				"kb_LookUp={37}{0}" +
				"kb_LookDown={38}{0}" +
				"kb_LookLeft={39}{0}" +
				"kb_LookRight={40}{0}" +
				"m_JumpAccept={41}{0}" +
				"m_GrabCancel={42}{0}" +
				"m_NormalAttack={43}{0}" +
				"m_HeavyAttack={44}{0}" +
				"m_UseHealthItem={45}{0}" +
				"m_UseCooldownItem={46}{0}" +
				"m_AnarChi={47}{0}" +
				"m_Block={48}{0}" +
				"m_Inventory={49}{0}" +
				"m_PauseConfirm={50}{0}" +
				"m_NotTwitter={51}{0}" +
				"m_Releveler={52}{0}" +
				"m_Email={53}{0}" +
				"m_Camera={54}{0}" +
				"m_DefibLeft={55}{0}" +
				"m_DefibRight={56}{0}",
				Environment.NewLine,
				gpBindings[0],
				gpBindings[1],
				gpBindings[2],
				gpBindings[3],
				gpBindings[4],
				gpBindings[5],
				gpBindings[6],
				gpBindings[7],
				gpBindings[8],
				gpBindings[9],
				gpBindings[10],
				gpBindings[11],
				gpBindings[12],
				gpBindings[13],
				gpBindings[14],
				gpBindings[15],
				kbBindings[0],
				kbBindings[1],
				kbBindings[2],
				kbBindings[3],
				kbBindings[4],
				kbBindings[5],
				kbBindings[6],
				kbBindings[7],
				kbBindings[8],
				kbBindings[9],
				kbBindings[10],
				kbBindings[11],
				kbBindings[12],
				kbBindings[13],
				kbBindings[14],
				kbBindings[15],
				kbBindings[16],
				kbBindings[17],
				kbBindings[18],
				kbBindings[19],
				kbBindings[20],
				kbBindings[21],
				kbBindings[22],
				kbBindings[23],
				mBindings[0],
				mBindings[1],
				mBindings[2],
				mBindings[3],
				mBindings[4],
				mBindings[5],
				mBindings[6],
				mBindings[7],
				mBindings[8],
				mBindings[9],
				mBindings[10],
				mBindings[11],
				mBindings[12],
				mBindings[13],
				mBindings[14],
				mBindings[15]
			)
		);
	}

	/// <summary>
	/// Both directories are resolved once, when the class initializes; an exception from the lookup
	/// surfaces as a TypeInitializationException on first use of the class.
	/// </summary>
	public static readonly string ConfigDir = GetConfigDir();
	public static readonly string SaveDir = GetSaveDir();

	/// <summary>
	/// Linux uses XDG_CONFIG_HOME, or HOME/.config, then the game folder; Mac uses
	/// HOME/Library/Application Support; Windows uses the roaming application data folder; any
	/// other platform string throws.
	/// </summary>
	private static string GetConfigDir()
	{
		string dir = string.Empty;
		string platform = SDL.SDL_GetPlatform();
		if (platform.Equals("Linux"))
		{
			dir = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			if (String.IsNullOrEmpty(dir))
			{
				dir = Environment.GetEnvironmentVariable("HOME");
				if (String.IsNullOrEmpty(dir))
				{
					// With no HOME the current directory is returned directly, skipping the
					// creation step below.
					return ".";
				}
				dir = Path.Combine(dir, ".config");
			}
			dir = Path.Combine(dir, GameName);
		}
		else if (platform.Equals("Mac OS X"))
		{
			dir = Environment.GetEnvironmentVariable("HOME");
			if (String.IsNullOrEmpty(dir))
			{
				return ".";
			}
			dir = Path.Combine(dir, "Library/Application Support", GameName);
		}
		else if (platform.Equals("Windows"))
		{
			dir = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				GameName
			);
		}
		else
		{
			throw new NotSupportedException("Unhandled SDL2 platform!");
		}

		// The directory is created on first use, so callers can write config files into it without
		// checking.
		if (!Directory.Exists(dir))
		{
			Directory.CreateDirectory(dir);
		}

		return dir;
	}

	/// <summary>
	/// Same structure as GetConfigDir, but on Linux it uses XDG_DATA_HOME or HOME/.local/share; on
	/// Mac and Windows both lookups give the same folder.
	/// </summary>
	private static string GetSaveDir()
	{
		string dir;
		string platform = SDL.SDL_GetPlatform();
		if (platform.Equals("Linux"))
		{
			dir = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			if (String.IsNullOrEmpty(dir))
			{
				dir = Environment.GetEnvironmentVariable("HOME");
				if (String.IsNullOrEmpty(dir))
				{
					return ".";
				}
				// Only reached when XDG_DATA_HOME is unset or empty and HOME is set.
				dir = Path.Combine(dir, ".local/share");
			}
			dir = Path.Combine(dir, GameName);
		}
		else if (platform.Equals("Mac OS X"))
		{
			dir = Environment.GetEnvironmentVariable("HOME");
			if (String.IsNullOrEmpty(dir))
			{
				return ".";
			}
			dir = Path.Combine(dir, "Library/Application Support", GameName);
		}
		else if (platform.Equals("Windows"))
		{
			dir = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				GameName
			);
		}
		else
		{
			// Unknown platforms throw just as GetConfigDir does, so both directories fail
			// together.
			throw new NotSupportedException("Unhandled SDL2 platform!");
		}

		if (!Directory.Exists(dir))
		{
			Directory.CreateDirectory(dir);
		}

		return dir;
	}
}
