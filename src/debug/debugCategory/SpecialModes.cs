/*
 * Defines a debug menu category titled "Special stuff" with twenty-three options. Each option is
 * keyed by one of the integer constants 0 through 22 and paired with its on-screen label in the
 * constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using xCharEdit.Character;
using CharlieWin.chars;

namespace CharlieWin.debug.debugCategory
{
    public class SpecialModes : DebugCategory
    {

        /// <summary>
        /// The keys run consecutively from 0 to 22 with no gaps or repeats. A new option needs the
        /// next free number, 23, and its own AddOption call below.
        /// </summary>
        public const int KILL_ALL = 0;
        public const int NEXT_LEVEL = 1;
        public const int CHARLIE_CREEP = 2;
        public const int DEFIBBED = 3;
        public const int FORE_CHAR = 4;
        public const int CHAIN_SONG = 5;
        public const int CAR_KILLERS = 6;
        public const int CARNADO = 7;
        public const int SHARK_SHOOTER = 8;
        public const int SPAWN_SEAMONSTER = 9;
        public const int HOTEL_MODE = 10;
        public const int TRACK_HUM = 11;
        public const int EVILMODE = 12;
        public const int BOAT_BEAT = 13;
        public const int MOTHER_CHOMP = 14;
        public const int GHOST_GIRL = 15;
        public const int POST_TEST = 16;
        public const int LAG_TOGGLE = 17;
        public const int MUSIC_OFF = 18;
        public const int NET_FIGHTER_MODE = 19;
        public const int DATA_FLOOD_MODE = 20;
        public const int SHOW_THROTTLE_STUFF = 21;
        public const int NO_THROTTLE_FIX_MODE = 22;
        
        /// <summary>
        /// Sets the title, assigns a fresh option dictionary before any AddOption call, then adds
        /// every option in ascending key order. The labels are free text and need not match the
        /// constant names, as with CARNADO shown as "Cart Killers".
        /// </summary>
        public SpecialModes()
        {
            this.title = "Special stuff";
            // Keys are the int constants above, and each label is held as a StringBuilder.
            this.debugOptions = new Dictionary<int, System.Text.StringBuilder>();
            AddOption(KILL_ALL, "Kill All!!");
            AddOption(NEXT_LEVEL, "Next Level");
            AddOption(CHARLIE_CREEP, "Charlie Creep");
            AddOption(DEFIBBED, "Defibbed!");
            AddOption(FORE_CHAR, "Fore Char!");
            AddOption(CHAIN_SONG, "Chain Song!");
            AddOption(CAR_KILLERS, "Car Killers");
            AddOption(CARNADO, "Cart Killers");
            AddOption(SHARK_SHOOTER, "Sharkshooter");
            AddOption(SPAWN_SEAMONSTER, "Seamonster");
            AddOption(HOTEL_MODE, "Hotel Mode");
            AddOption(TRACK_HUM, "Track Hum");
            AddOption(EVILMODE, "Evilmode");
            AddOption(BOAT_BEAT, "Boat Beat");
            AddOption(MOTHER_CHOMP, "Mother Chomp");
            AddOption(GHOST_GIRL, "Ghost Girl");
            AddOption(POST_TEST, "Post Test");
            AddOption(LAG_TOGGLE, "Lag Toggle");
            AddOption(MUSIC_OFF, "Music Off");
            AddOption(NET_FIGHTER_MODE, "Net Fighter");
            AddOption(DATA_FLOOD_MODE, "Data Flood Mode");
            AddOption(SHOW_THROTTLE_STUFF, "Show Throttle Stuff");
            AddOption(NO_THROTTLE_FIX_MODE, "No Throttle Mode");
        }
    }
}
