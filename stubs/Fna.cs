// Stands in for the FNA-only members the code calls: SDL2.SDL.SDL_ShowCursor and SDL_GetPlatform
// (over the SDL2 library MonoGame already loads), Keyboard.GetKeyFromScancodeEXT,
// GamePad.GetGUIDEXT and GameWindow.IsBorderlessEXT (C# 14 extension members on MonoGame's types),
// and Mouse.ClickedEXT, which as an event cannot be added to Mouse and so is MouseEXT.ClickedEXT.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SDL2;

namespace SDL2
{
    /// <summary>
    /// The SDL calls the game makes itself. MonoGame loads SDL2 as libSDL2-2.0.so.0 (its own copy
    /// on linux-x64, the system one elsewhere), so binding the same name shares its SDL.
    /// </summary>
    public static class SDL
    {
        const string nativeLibName = "libSDL2-2.0.so.0";

        [DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SDL_ShowCursor(int toggle);

        [DllImport(nativeLibName, EntryPoint = "SDL_GetPlatform", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr INTERNAL_SDL_GetPlatform();

        // "Linux", "Mac OS X", "Windows" and so on. SDL owns the string, so it is only copied.
        public static string SDL_GetPlatform() => Marshal.PtrToStringUTF8(INTERNAL_SDL_GetPlatform());

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int SDL_EventFilter(IntPtr userdata, IntPtr sdlevent);

        [DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SDL_AddEventWatch(SDL_EventFilter filter, IntPtr userdata);
    }
}

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// FNA's Mouse.ClickedEXT: raised for every button press SDL reports, as it is queued during
    /// MonoGame's event pump on the game thread, so a click shorter than a frame still counts.
    /// The button is 0 left, 1 middle, 2 right, 3 X1, 4 X2.
    /// </summary>
    public static class MouseEXT
    {
        const uint SDL_MOUSEBUTTONDOWN = 0x401;

        static SDL.SDL_EventFilter watch;
        static Action<int> clicked;

        public static event Action<int> ClickedEXT
        {
            add
            {
                if (watch == null)
                {
                    // Kept in a field: SDL holds only the native pointer.
                    watch = OnEvent;
                    SDL.SDL_AddEventWatch(watch, IntPtr.Zero);
                }
                clicked += value;
            }
            remove
            {
                clicked -= value;
            }
        }

        static int OnEvent(IntPtr userdata, IntPtr sdlevent)
        {
            // SDL_MouseButtonEvent: type, timestamp, windowID and which (4 bytes each), then the
            // 1-based button.
            if ((uint)Marshal.ReadInt32(sdlevent) == SDL_MOUSEBUTTONDOWN && clicked != null)
                clicked(Marshal.ReadByte(sdlevent, 16) - 1);
            return 1;
        }
    }

    /// <summary>
    /// The FNA extension members on MonoGame's own input and window types.
    /// </summary>
    public static class FnaExtensions
    {
        extension(Keyboard)
        {
            // The key at a key's US-layout position. Keys are read as on a US layout, so it is
            // the key itself.
            public static Keys GetKeyFromScancodeEXT(Keys scancode) => scancode;
        }

        extension(GamePad)
        {
            // Vendor and product id as FNA gives them: the little-endian hex of bytes 4-5 and 8-9
            // of the SDL joystick GUID, e.g. "4c05c405" for a DualShock 4. Empty with no pad.
            public static string GetGUIDEXT(PlayerIndex index)
            {
                Guid guid;
                if (!Guid.TryParse(GamePad.GetCapabilities(index).Identifier, out guid))
                    return string.Empty;
                byte[] b = guid.ToByteArray();
                return Convert.ToHexStringLower(b, 4, 2) + Convert.ToHexStringLower(b, 8, 2);
            }
        }

        extension(GameWindow window)
        {
            public bool IsBorderlessEXT
            {
                get { return window.IsBorderless; }
                set { window.IsBorderless = value; }
            }
        }
    }
}
