/*
 * Plays one background music track at a time from an XACT sound bank and wave bank, crossfading
 * through the Music category volume and easing a global Filter variable. Init builds the library
 * of forty named tracks and must run after Sound.engine exists. SetMusic or a network receive only
 * records the wanted track index; Update, called each frame, does the work. It fades the volume to
 * zero while any other track is still audible, pauses what is playing, starts or resumes the
 * wanted cue, then fades back up to the user's music volume. Cues are fetched on first use and
 * kept in each Track.
 */
using Microsoft.Xna.Framework.Audio;
using System;
using Microsoft.Xna.Framework.Net;
using CharlieWin.netplay;

namespace CharlieWin.sfx
{
    public class Music
    {
        private const string MUSIC = "Music";
        private const string FILTER = "Filter";

        public const int TRACK_CROWD = 0;
        public const int TRACK_MENU = 1;
        public const int TRACK_METAL = 2;
        public const int TRACK_RAIN = 3;
        public const int TRACK_RAP = 4;
        public const int TRACK_BOSS = 5;
        public const int TRACK_STOMP = 6;
        public const int TRACK_CREDITS = 7;
        public const int TRACK_BEEPS = 8;
        public const int TRACK_DNB = 9;
        public const int TRACK_TECHNO = 10;
        public const int TRACK_CEM = 11;
        public const int TRACK_CHEESE = 12;
        public const int TRACK_BEATS = 13;
        public const int TRACK_PIRATES = 14;
        public const int TRACK_FUNKA = 15;
        public const int TRACK_DRONE = 16;
        public const int TRACK_DRIPS = 17;
        public const int TRACK_WRACK = 18;
        public const int TRACK_TRIBE = 19;
        public const int TRACK_DJSHOW = 20;
        public const int TRACK_RAINSMASH = 21;
        public const int TRACK_DOB = 22;
        public const int TRACK_EPIC = 23;
        public const int TRACK_RAINDRONE = 24;
        public const int TRACK_TRIPS = 25;
        public const int TRACK_CHOIR = 26;
        public const int TRACK_MOOD = 27;
        public const int TRACK_MALLS = 28;
        public const int TRACK_WORLD_MAP = 29;
        public const int TRACK_HOTEL_SONG = 30;
        public const int TRACK_HAUNT = 31;
        public const int TRACK_THRUMB = 32;
        public const int TRACK_AGUA = 33;
        public const int TRACK_MERMAID_SONG = 34;
        public const int TRACK_FORTRESS = 35;
        public const int TRACK_MURDERIN = 36;
        public const int TRACK_BACK = 37;
        public const int TRACK_TODAY = 38;
        public const int TRACK_OLDIE = 39;

        public const int TOTAL_TRACKS = 40;

        /// <summary>
        /// Indexed by the TRACK_ constants; each entry's name is the cue name looked up in the
        /// music sound bank, and its cue stays null until Update first fetches it.
        /// </summary>
        public static Track[] library;

        private static WaveBank musicWav;
        private static SoundBank musicSnd;

        /// <summary>
        /// Index of the wanted track, or -1 for silence. It starts at 0, so the first Update after
        /// Init fetches the crowd cue unless SetMusic ran first.
        /// </summary>
        private static int track;

        /// <summary>
        /// Music category volume as last applied by Update; it moves toward its target by three
        /// times frameTime per update, so a full fade from 1 to 0 takes updates whose frameTime
        /// adds up to one third.
        /// </summary>
        private static float vol;

        public static bool isInited;
        public static bool isReady;

        public static void Init()
        {
            musicSnd = new SoundBank(Sound.engine, @"Content/sfx/music.xsb");
            // Loaded whole: MonoGame's DesktopGL can neither play from nor dispose a streaming wave
            // bank (the offset 0, packet size 4 form).
            musicWav = new WaveBank(Sound.engine, @"Content/sfx/music.xwb");
            // Slots are filled by constant, so every index below TOTAL_TRACKS needs an entry here,
            // or the loops in SetMusic(string) and Update reach a null Track.
            library = new Track[TOTAL_TRACKS];
            library[TRACK_CROWD] = new Track("crowd");
            library[TRACK_METAL] = new Track("metal");
            library[TRACK_MENU] = new Track("menu");
            library[TRACK_RAIN] = new Track("rain");
            library[TRACK_RAP] = new Track("rap");
            library[TRACK_BOSS] = new Track("boss");
            library[TRACK_STOMP] = new Track("stomp");
            library[TRACK_CREDITS] = new Track("credits");
            library[TRACK_BEEPS] = new Track("beeps");
            library[TRACK_DNB] = new Track("dnb");
            library[TRACK_TECHNO] = new Track("techno");
            library[TRACK_CEM] = new Track("cem");
            library[TRACK_CHEESE] = new Track("cheese");
            library[TRACK_BEATS] = new Track("beats");
            library[TRACK_PIRATES] = new Track("pirates");
            library[TRACK_FUNKA] = new Track("funka");
            library[TRACK_DRONE] = new Track("drone");
            library[TRACK_DRIPS] = new Track("drips");
            library[TRACK_WRACK] = new Track("wrack");
            library[TRACK_TRIBE] = new Track("tribe");
            library[TRACK_DJSHOW] = new Track("djshow");
            library[TRACK_RAINSMASH] = new Track("rainsmash");
            library[TRACK_DOB] = new Track("dob");
            library[TRACK_EPIC] = new Track("epic");
            library[TRACK_RAINDRONE] = new Track("raindrone");
            library[TRACK_TRIPS] = new Track("trips");
            library[TRACK_CHOIR] = new Track("choir");
            library[TRACK_MOOD] = new Track("mood");
            library[TRACK_MALLS] = new Track("malls");
            library[TRACK_WORLD_MAP] =      new Track("worldmap");
            library[TRACK_HOTEL_SONG] =     new Track("hotelsong");
            library[TRACK_HAUNT] =          new Track("haunt");
            library[TRACK_THRUMB] =         new Track("thrumb");
            library[TRACK_AGUA] =           new Track("agua");
            library[TRACK_MERMAID_SONG] =   new Track("mermaidsong");
            library[TRACK_FORTRESS] =       new Track("fortress");
            library[TRACK_MURDERIN] =       new Track("murderin");
            library[TRACK_BACK] =           new Track("back");
            library[TRACK_TODAY] =          new Track("today");
            library[TRACK_OLDIE] =          new Track("oldie");

            // isInited is set last, so Update does nothing until the library exists.
            Sound.engine.Update();
            isInited = true;
        }

        /// <summary>
        /// Releases only the music banks; Sound.Dispose calls this before it disposes the engine
        /// these banks were created on.
        /// </summary>
        public static void Dispose()
        {
            if (musicSnd != null)
                musicSnd.Dispose();
            if (musicWav != null)
                musicWav.Dispose();
        }
		
		/// <summary>
		/// Looks up a track by cue name with a linear search; "-1" selects silence, and a name with
		/// no match leaves the current track unchanged. Needs Init to have filled library.
		/// </summary>
		public static void SetMusic(string s)
		{
			if (s == "-1"){
				SetMusic(-1);
                return;
            }
			for (int i = 0; i < library.Length; i++)
				if (library[i].name == s){
					SetMusic(i);
                    return;
                }
		}

        /// <summary>
        /// Sends the wanted track as a signed byte, which holds -1 and all forty track indices.
        /// </summary>
        public static void HostNetSend(PacketWriter writer)
        {
            NetPacker.WriteSByte(writer, track);
        }

        /// <summary>
        /// Sets the wanted track directly, bypassing SetMusic, so the immediate stop SetMusic does
        /// when leaving silence is skipped and Update fades whatever is playing.
        /// </summary>
        public static void ClientNetReceive(PacketReader reader)
        {
            track = NetPacker.ReadSByte(reader);
        }
		
		/// <summary>
		/// Usually this only records the wanted track, and Update handles the fade: going from 1 to
		/// 2 sets track to 2, then Update fades cue 1 out before starting cue 2. Leaving silence is
		/// the exception: while track is -1, Update never pauses old cues, so they keep running at
		/// volume zero. Here they are stopped at once and vol is reset, so the new track fades in
		/// from zero.
		/// </summary>
		public static void SetMusic(int i)
		{
			if (track == -1) {
				if (i == -1) return;
				for (int t = 0; t < library.Length; t++)
					if (library[t].cue != null && library[t].cue.IsPlaying)
					{
						library[t].cue.Stop(AudioStopOptions.Immediate);
						vol = 0;
					}
            }
			
			track = i;
		}
		
		/// <summary>
		/// filter eases toward filterGoal in Update. filter starts at 0, so the music starts fully
		/// filtered and opens up over the first updates.
		/// </summary>
		private static float filter;
		private static float filterGoal;
		
		public static void Update()
		{
            if (!isInited)
                return;

            // In video record mode or with the HUD hidden the music is muted, and the filter and
            // track handling below is skipped.
            if (debug.DebugMgr.vidRecordMode || debug.DebugCam.hideHud)
            {
                Sound.engine.GetCategory(MUSIC).SetVolume(0f);
                return;
            }
			
			// The goal is a product of factors, so effects stack: the map's special mode value,
			// 0.2 for each of the first four characters with an active defib, 0.2 for each one in
			// a stomp animation, and 0.3 while paused in game state 2. Two defibs during a pause
			// give 1 × 0.2 × 0.2 × 0.3 = 0.012.
			filterGoal = 1f;
			if (Game1.map != null)
				filterGoal *= Game1.map.specialModeMgr.GetMusicFilter();
			for (int i = 0; i < 4; i++)
			{
				if (Game1.character[i].exists && Game1.character[i].charDefib.active)
					filterGoal *= 0.2f;
				if (Game1.character[i].executing > -1) {
					switch (Game1.character[i].cAnim.animName)
					{
						case "mstomp": case "mstompidle": case "mstompend":
							filterGoal *= 0.2f;
							break;
					}
				}
			}
			if (GameStateManager.gameState == 2 && GameStateManager.pause)
				filterGoal *= 0.3f;
			// The obliterated value is capped at 0.7 and the goal is multiplied by one minus that
			// value. The goal is then raised to at least 0.3, which also lifts a lower goal set by
			// the factors above: o = 0.9 is capped to 0.7, giving 0.3.
			if (GameStateManager.gameState == 2 && Game1.map != null &&
                Game1.map.postScreen != null && Game1.map.postScreen.GetObliteratedVal() > 0) {
				float o = Game1.map.postScreen.GetObliteratedVal();
				if (o > 0.7f) o = 0.7f;
				filterGoal *= (1f - o);
				if (filterGoal < 0.3f) filterGoal = 0.3f;
			}
			
			// filter moves toward the goal by frameTime per update and is clamped so it never
			// overshoots.
			if (filterGoal > filter)
			{
				filter += Game1.frameTime;
				if (filter > filterGoal) filter = filterGoal;
			}
			if (filterGoal < filter)
			{
				filter -= Game1.frameTime;
				if (filter < filterGoal) filter = filterGoal;
			}
			
			// Maps filter onto an exponential 0–100 scale: 2^(7·filter)/128·100 gives 100 at 1,
			// about 8.84 at 0.5 and about 0.78 at 0, so the clamps only act if filter leaves 0..1.
			double val = Math.Pow(2.0, 7.0*filter) / 128.0 * 100.0f;
            if (val < 0)
                val = 0;
            if (val > 100)
                val = 100;
            Sound.engine.SetGlobalVariable(FILTER, (float)val);

            // A track other than the wanted one that is playing and not paused means a change is
            // under way, and the old music must fade out first.
            bool anyOtherTrack = false;
            for (int i = 0; i < library.Length; i++)
            {
                if (i != track &&
                    library[i].cue != null && library[i].cue.IsPlaying && !library[i].cue.IsPaused)
                    anyOtherTrack = true;
            }

            // Fade-out phase. Once vol reaches zero, every playing cue is paused and the wanted
            // one is started or resumed; with track at -1 nothing is paused and vol stays at zero.
            if (anyOtherTrack)
            {
                vol -= Game1.frameTime * 3;
                if (vol < 0)
                {
                    vol = 0;
                    anyOtherTrack = false;

                    // handle looping
                    if (track > -1)
                    {
                        for (int i = 0; i < library.Length; i++)
                        {
                            if (library[i].cue != null && library[i].cue.IsPlaying)
                                library[i].cue.Pause();
                        }

                        if (library[track].cue != null)
                        {
                            // Tracks listed here restart rather than resume. A paused cue is
                            // stopped, so on the next update the steady branch finds it neither
                            // playing nor preparing and fetches a new cue to play. Tracks in the
                            // default case resume from where they were paused.
                            switch (track)
                            {
                                case TRACK_CROWD:
                                case TRACK_METAL:
                                case TRACK_RAIN:
                                case TRACK_RAP:
                                case TRACK_BOSS:
                                case TRACK_STOMP:
                                case TRACK_CREDITS:
                                case TRACK_DNB:
                                case TRACK_CEM:
                                case TRACK_BEATS:
                                case TRACK_PIRATES:
                                case TRACK_DRONE:
                                case TRACK_WRACK:
                                case TRACK_EPIC:
                                case TRACK_RAINDRONE:
                                case TRACK_TRIPS:
                                case TRACK_CHOIR:
                                case TRACK_WORLD_MAP:
                                case TRACK_HOTEL_SONG:
                                case TRACK_MERMAID_SONG:
                                case TRACK_FORTRESS:
                                case TRACK_MURDERIN:
                                case TRACK_BACK:
                                case TRACK_TODAY:
                                case TRACK_OLDIE:
                                    try
                                    {
                                        if (library[track].cue.IsPaused)
                                            library[track].cue.Stop(AudioStopOptions.Immediate);
                                        else if (!library[track].cue.IsStopping && library[track].cue.IsStopped)
                                            library[track].cue.Play();
                                    }
                                    catch (Exception e)
                                    {
                                        Console.WriteLine(e);
                                    }
                                    break;
                                default: // loop normally
                                    if (library[track].cue.IsPaused)
                                        library[track].cue.Resume();
                                    break;
                            }
                        }
                        else
                        {
                            try
                            {
                                // First use of this track: the cue is fetched by name and stored
                                // in the library entry.
                                library[track].cue = musicSnd.GetCue(library[track].name);
                                library[track].cue.Play();
                                Console.WriteLine("Got cue: " + library[track].name);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);
                            }
                        }
                    }
                }
                Sound.engine.GetCategory(MUSIC).SetVolume(vol);
            }
            else
            {
                // Steady phase. The target is the user's music setting divided by ten, scaled by
                // the map's special mode, and vol eases toward it at three times frameTime; the
                // category volume is only set while the two differ.
                float goal = melvelinPort.CurrentMusicVolume / 10f;
                if (Game1.map != null)
                    goal *= Game1.map.specialModeMgr.GetMusicVol();
                if (vol != goal)
                {
                    if (vol < goal)
                    {
                        vol += Game1.frameTime * 3;
                        if (vol > goal) vol = goal;
                    }
                    if (vol > goal)
                    {
                        vol -= Game1.frameTime * 3;
                        if (vol < goal) vol = goal;
                    }
                    Sound.engine.GetCategory(MUSIC).SetVolume(vol);
                }

                if (track <= -1)
                    return;

                // Keeps the wanted cue going: fetches it on first use, resumes it if paused, and
                // fetches a new cue once the old one has finished, which is how tracks repeat.
                // Exceptions are ignored, so a failing cue stays silent and is tried again on the
                // next update.
                try
                {
                    if (library[track].cue == null)
                    {
                        try
                        {
                            library[track].cue = musicSnd.GetCue(library[track].name);
                            library[track].cue.Play();
                            Console.WriteLine("Got cue: " + library[track].name);
                        }
                        catch (Exception)
                        {

                        }
                        return;
                    }
                    if (library[track].cue.IsPaused)
                        library[track].cue.Resume();
                    else if (!library[track].cue.IsPlaying && !library[track].cue.IsPreparing)
                    {
                        try
                        {
                            library[track].cue = musicSnd.GetCue(library[track].name);
                            library[track].cue.Play();
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                catch (Exception)
                {

                }
            }
		}
    }
}
