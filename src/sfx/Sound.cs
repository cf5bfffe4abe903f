/*
 * Owns the XACT audio engine and the effect, voice and track banks, and offers static calls to
 * play cues and set category volumes. Init must run first: it creates the engine, loads the banks,
 * runs Music.Init on this engine, and builds a table of rate-limited effects. Update, called each
 * frame, eases the aux filter, reapplies the sound volume setting when it changes, ticks each
 * effect's cooldown and then updates the engine. Dispose stops all sound and releases the banks
 * before the engine. SoundPre is the cooldown wrapper for one effect cue, and Track holds one
 * music cue name and its cue.
 */
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using System;

namespace CharlieWin.sfx
{
    public class Sound
    {
        private const string FILTER = "AuxFilter";

        public enum Category
        {
            FX, Vox
        }

        public static AudioEngine engine;
        private static SoundBank sound;
        private static WaveBank wave;
        private static SoundBank voxsnd;
        private static WaveBank voxwav;

        private static SoundBank trackSnd;
        private static WaveBank trackWav;

        /// <summary>
        /// Indexed by the SPRE_ constants; TOTAL_SPRES must match their count, because Update ticks
        /// every entry and a null slot would throw.
        /// </summary>
        private static SoundPre[] spre;

        /// <summary>
        /// Maps the keys 1 to 5 to per-part categories; SetTrackVolume throws for any other key, as
        /// Dictionary's indexer does.
        /// </summary>
        private static Dictionary<int, AudioCategory> trackCat;

        private static AudioCategory freakCategory;
        private static AudioCategory babyFallCategory;
        private static AudioCategory chantCategory;

        /// <summary>
        /// true sets the category to the sound volume setting divided by ten, false mutes it. The
        /// value is fixed when set; Update does not reapply it if the setting later changes.
        /// </summary>
        public static void SetFreak(bool mode)
        {
            freakCategory.SetVolume(mode ? melvelinPort.CurrentSoundVolume / 10f : 0f);
        }

        public static void SetBabyFall(bool mode)
        {
            babyFallCategory.SetVolume(mode ? melvelinPort.CurrentSoundVolume / 10f : 0f);
        }

        /// <summary>
        /// vol is scaled by the same setting, so 0.5 with a setting of 8 gives 0.4.
        /// </summary>
        public static void SetChant(float vol)
        {
            chantCategory.SetVolume(vol * (melvelinPort.CurrentSoundVolume / 10f));
        }

        public static void Init()
        {
            engine = new AudioEngine("Content/sfx/sfxproj4.xgs");
            wave = new WaveBank(engine, "Content/sfx/fx.xwb");
            sound = new SoundBank(engine, "Content/sfx/fx.xsb");
            voxwav = new WaveBank(engine, "Content/sfx/vox.xwb");
            voxsnd = new SoundBank(engine, "Content/sfx/vox.xsb");
            trackSnd = new SoundBank(engine, "Content/sfx/track.xsb");
            trackWav = new WaveBank(engine, "Content/sfx/track.xwb");

            // Must follow the creation of engine, since Music.Init loads its banks on
            // Sound.engine.
            Music.Init();

            // The second argument is each effect's cooldown, counted down by frameTime in Update.
            spre = new SoundPre[TOTAL_SPRES];
            spre[SPRE_PADDLE] = new SoundPre("paddle", 0.05f);
            spre[SPRE_DEFIB] = new SoundPre("defib", 0.1f);
            spre[SPRE_CARCRASH] = new SoundPre("carcrash", 0.1f);

            spre[SPRE_BURN] = new SoundPre("burn", 0.7f);
            spre[SPRE_ACID] = new SoundPre("acid", 0.7f);
            spre[SPRE_POISON] = new SoundPre("poison", 0.7f);

            spre[SPRE_SKATEGRIND] = new SoundPre("skategrind", 0.2f);
            spre[SPRE_SKATE] = new SoundPre("skate", 0.2f);
            spre[SPRE_CART] = new SoundPre("cart", 0.2f);
            spre[SPRE_FOLLOWUP] = new SoundPre("followsup", 0.2f);
            spre[SPRE_LEVUP] = new SoundPre("levup", 0.2f);
            spre[SPRE_CHIME] = new SoundPre("chime", 0.2f);
            spre[SPRE_STEAM] = new SoundPre("steam", 0.95f);
            spre[SPRE_CREAK] = new SoundPre("creak", 0.5f);
            spre[SPRE_CHOPPER] = new SoundPre("chopper", 0.7f);
            spre[SPRE_SPRAY] = new SoundPre("spray", 0.7f);
            spre[SPRE_DOZER_DRIVE] = new SoundPre("dozerdrive", 0.5f);
            spre[SPRE_SAW_LOOP] = new SoundPre("sawloop", 0.5f);
            spre[SPRE_FLIES] = new SoundPre("flies", 2.5f);
            spre[SPRE_COASTER] = new SoundPre("coaster", 5f);
            spre[SPRE_SLASH] = new SoundPre("slash1", 0.25f);
            spre[SPRE_ELEC] = new SoundPre("elec", 0.05f);
            spre[SPRE_BLOCK] = new SoundPre("fblock", 0.05f);

            freakCategory = engine.GetCategory("Freak");
            babyFallCategory = engine.GetCategory("FallBaby");
            chantCategory = engine.GetCategory("Chant");

            trackCat = new Dictionary<int, AudioCategory>();
            trackCat.Add(2, engine.GetCategory("track_vox"));
            trackCat.Add(3, engine.GetCategory("track_git"));
            trackCat.Add(4, engine.GetCategory("track_bass"));
            trackCat.Add(1, engine.GetCategory("track_drums"));
            trackCat.Add(5, engine.GetCategory("track_tambo"));
        }

        public const int SPRE_PADDLE = 0;
        public const int SPRE_DEFIB = 1;
        public const int SPRE_CARCRASH = 2;
        public const int SPRE_ACID = 3;
        public const int SPRE_BURN = 4;
        public const int SPRE_POISON = 5;
        public const int SPRE_SKATEGRIND = 6;
        public const int SPRE_SKATE = 7;
        public const int SPRE_CART = 8;
        public const int SPRE_FOLLOWUP = 9;
        public const int SPRE_LEVUP = 10;
        public const int SPRE_CHIME = 11;
        public const int SPRE_STEAM = 12;
        public const int SPRE_CREAK = 13;
        public const int SPRE_CHOPPER = 14;
        public const int SPRE_SPRAY = 15;
        public const int SPRE_DOZER_DRIVE = 16;
        public const int SPRE_SAW_LOOP = 17;
        public const int SPRE_FLIES = 18;
        public const int SPRE_COASTER = 19;
        public const int SPRE_SLASH = 20;
        public const int SPRE_ELEC = 21;
        public const int SPRE_BLOCK = 22;

        private const int TOTAL_SPRES = 23;

        /// <summary>
        /// Stops every sound in the Global category, then releases the music banks, the sound
        /// banks, the wave banks and finally the engine they were created on. The null checks let
        /// this run even if Init did not complete.
        /// </summary>
        public static void Dispose()
        {
            if (engine != null)
                engine.GetCategory("Global").Stop(AudioStopOptions.Immediate);

            Music.Dispose();
            if (sound != null)
                sound.Dispose();
            if (voxsnd != null)
                voxsnd.Dispose();
            if (trackSnd != null)
                trackSnd.Dispose();
            if (wave != null)
                wave.Dispose();
            if (voxwav != null)
                voxwav.Dispose();
            if (trackWav != null)
                trackWav.Dispose();
            if (engine != null)
                engine.Dispose();
        }
        /// <summary>
        /// Any exception, such as one for an unknown cue name, is swallowed, so a failed play is
        /// silent.
        /// </summary>
        public static void PlaySnd(Category category, string name)
        {
            try
            {
                switch (category)
                {
                    case Category.FX:
                        sound.PlayCue(name);
                        break;
                    case Category.Vox:
                        voxsnd.PlayCue(name);
                        break;
                }
            }
            catch { }
        }
        /// <summary>
        /// Unlike PlaySnd, these calls let any exception from GetCue reach the caller.
        /// </summary>
        public static Cue GetCue(string name)
        {
            return sound.GetCue(name);
        }
        public static Cue GetTrackCue(string name)
        {
            return trackSnd.GetCue(name);
        }
        public static void SetTrackVolume(int i, float v)
        {
            trackCat[i].SetVolume(v * (melvelinPort.CurrentSoundVolume / 10f));
        }
        public static void PlaySpre(int i)
        {
            spre[i].Play();
        }
        private static float filter = 1;
        /// <summary>
        /// Starts at 10, so the Default category is first set only once the setting differs from
        /// 10.
        /// </summary>
        private static float globalVol = 10;
        public static void Update()
        {
            // set aux bus filter
            float filterGoal = 1f;
            if (Game1.map != null)
                filterGoal *= Game1.map.specialModeMgr.GetAuxFilter();

            // Uses the same easing and exponential curve as Music.Update, but filter starts at 1,
            // so the aux bus begins unfiltered at 100.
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

            double val = Math.Pow(2.0, 7.0 * filter) / 128.0 * 100.0f;
            if (val < 0)
                val = 0;
            if (val > 100)
                val = 100;
            engine.SetGlobalVariable(FILTER, (float)val);

            if (globalVol != melvelinPort.CurrentSoundVolume)
            {
                engine.GetCategory("Default").SetVolume(melvelinPort.CurrentSoundVolume / 10f);
                globalVol = melvelinPort.CurrentSoundVolume;
            }

            for (int i = 0; i < spre.Length; i++)
                spre[i].Update();
            // The engine update runs last, after the filter variable and category volume changes
            // above.
            engine.Update();
        }
    }

    /// <summary>
    /// Rate-limits one effect cue: Play does nothing while the cooldown is above zero, and
    /// otherwise plays the cue and restarts the cooldown. With max 0.25 and a frameTime of 0.1,
    /// three updates take frame to 0.15, 0.05 and −0.05, and the next Play goes through.
    /// </summary>
    public class SoundPre
    {
        private float frame;
        private string name;

        private float maxTime;

        public SoundPre(string name, float max)
        {
            this.name = name;
            maxTime = max;
        }

        public void Update()
        {
            if (frame > 0)
                frame -= Game1.frameTime;
        }

        public void Play()
        {
            if (frame > 0)
                return;
            frame = maxTime;
            Sound.PlaySnd(Sound.Category.FX, name);
        }
    }

    /// <summary>
    /// Music library entry: name is the cue name in the music sound bank, and cue is filled by
    /// Music.Update on first use and replaced whenever a new cue is fetched.
    /// </summary>
    public class Track
    {
        public string name;
        public Cue cue;

        public Track(string name)
        {
            this.name = name;
        }
    }
}
