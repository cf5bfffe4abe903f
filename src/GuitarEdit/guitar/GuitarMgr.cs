/*
 * Plays and edits a song built from six per-instrument cues. Play calls Init, which loads the cues
 * by the song's base name. Pause, Stop and GetReady act on all six cues together and rely on Init
 * having filled solo first. Update must be called repeatedly: it advances currentTime from the
 * wall clock and skips time spent paused, and GetDone compares that time with a length derived
 * from beats and bpm. Each timed event lane keeps a beat-sorted Node list through InsertEvent, and
 * Write and Read save and load those lists together with beats and bpm at path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using CharlieWin.sfx;

namespace GuitarEdit.guitar
{
    public class GuitarMgr
    {
        public const int CUE_CROWD = 0;
        public const int CUE_BASS = 1;
        public const int CUE_GIT = 2;
        public const int CUE_VOX = 3;
        public const int CUE_DRUMS = 4;
        public const int CUE_TAMBO = 5;

        public const int SONG_HUM = 0;
        public const int SONG_LETTER = 1;
        public const int SONG_GUEST = 2;

        public const int EVENT_NONE = 0;
        public const int EVENT_GEM_DRUMS = 1; 
        public const int EVENT_GEM_VOX = 2;
        public const int EVENT_GEM_GIT = 3;
        public const int EVENT_GEM_BASS = 4;
        public const int EVENT_GEM_TAMBO = 5;

        public const int EVENT_EVENTS = 6;
        public const int EVENT_POSES = 7;
        
        /// <summary>
        /// Keyed by the CUE_ constants. The dictionary is empty until Init fills it, and Stop sets
        /// every entry to null.
        /// </summary>
        public Dictionary<int, Cue> solo;
        public int songName;
        /// <summary>
        /// Maps each SONG_ id to the base name used to build cue names. Write stores this name, and
        /// Read matches it back to an id.
        /// </summary>
        public Dictionary<int, string> soloCatalog;

        /// <summary>
        /// Keyed by every EVENT_ constant except EVENT_NONE. Each list is kept in ascending beat
        /// order by InsertEvent.
        /// </summary>
        public Dictionary<int, List<Node>> eventRows;

        public int bpm;
        public float progress;

        /// <summary>
        /// Tick count (100 ns units) that corresponds to playback time zero. It is pushed later by
        /// every paused span, so currentTime excludes pauses.
        /// </summary>
        long startTime;
        public bool playing;
        public float currentTime;

        public int beats;

        public bool paused;
        /// <summary>
        /// Tick count of the last Update or of the fresh start. Elapsed paused time is measured
        /// from it.
        /// </summary>
        long pTime;

        public string path;

        public GuitarMgr()
        {
            soloCatalog = new Dictionary<int, string>();
            soloCatalog.Add( SONG_HUM, "hum" );
            soloCatalog.Add( SONG_LETTER, "letter" );
            soloCatalog.Add( SONG_GUEST, "guest" );

            solo = new Dictionary<int, Cue>();


            bpm = 100;
            beats = 32;

            eventRows = new Dictionary<int, List<Node>>();

            eventRows.Add( EVENT_GEM_VOX, new List<Node>() );
            eventRows.Add( EVENT_GEM_GIT, new List<Node>() );
            eventRows.Add( EVENT_GEM_BASS, new List<Node>() );
            eventRows.Add( EVENT_GEM_DRUMS, new List<Node>() );
            eventRows.Add( EVENT_GEM_TAMBO, new List<Node>() );
            eventRows.Add( EVENT_EVENTS, new List<Node>() );
            eventRows.Add( EVENT_POSES, new List<Node>() );
        }

        /// <summary>
        /// Builds cue names such as "hum_crowd" for SONG_HUM. name must be a key of soloCatalog, or
        /// the indexer throws before any cue is loaded. Any cues already in solo are replaced.
        /// </summary>
        public void Init( int name )
        {
            songName = name; 

            solo[ CUE_CROWD ] = Sound.GetTrackCue( soloCatalog[ name ] + "_crowd"); 
            solo[ CUE_TAMBO ] = Sound.GetTrackCue( soloCatalog[name] + "_tambo");
            solo[ CUE_VOX ] = Sound.GetTrackCue( soloCatalog[name] + "_vox");
            solo[ CUE_BASS ] = Sound.GetTrackCue( soloCatalog[name] + "_bass");
            solo[ CUE_GIT ] = Sound.GetTrackCue( soloCatalog[name] + "_git");
            solo[ CUE_DRUMS ] = Sound.GetTrackCue( soloCatalog[name] + "_drums");
            
        }

        /// <summary>
        /// Returns true only when all six cues report IsPrepared. solo must already hold every CUE_
        /// key, so calling this before Init throws.
        /// </summary>
        public bool GetReady()
        {
            if ( solo[ CUE_CROWD ].IsPrepared )
            {
                if (solo[CUE_TAMBO].IsPrepared)
                {
                    if (solo[CUE_VOX].IsPrepared)
                    {
                        if (solo[CUE_BASS].IsPrepared)
                        {
                            if (solo[CUE_GIT].IsPrepared)
                            {
                                if (solo[CUE_DRUMS].IsPrepared)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public void Play( int name )
        {
            Play( name, 0 );
        }

        public void Play( int name, long pauseTime )
        {
            // Any exception is swallowed. If Init throws, playing is still false, so the next call
            // tries a fresh start again.
            try
            {
                // While already playing, a call can only resume from a pause and ignores name.
                // Calling it while playing and not paused does nothing.
                if ( playing )
                {
                    if ( paused )
                    {
                        // Update keeps shifting startTime and pTime while paused, so this adds
                        // only the paused time left since the last Update.
                        startTime += DateTime.UtcNow.Ticks - pTime;
                        solo[ CUE_CROWD ].Resume();
                        solo[ CUE_TAMBO ].Resume();
                        solo[ CUE_VOX ].Resume();
                        solo[ CUE_BASS ].Resume();
                        solo[ CUE_GIT ].Resume();
                        solo[ CUE_DRUMS ].Resume();
                        paused = false;
                    }
                }
                else
                {
                    // A fresh start anchors the clock to now and sets pTime to the same value, so
                    // no pause time is counted.
                    startTime = DateTime.UtcNow.Ticks;
                    pTime = startTime;
                    currentTime = 0;
                    paused = false;
                    Init( name );
                    playing = true;
                    solo[ CUE_CROWD ].Play();
                    solo[ CUE_TAMBO ].Play();
                    solo[ CUE_VOX ].Play();
                    solo[ CUE_BASS ].Play();
                    solo[ CUE_GIT ].Play();
                    solo[ CUE_DRUMS ].Play();

                    Sound.SetTrackVolume(2, 1);
                    Sound.SetTrackVolume(3, 1);
                    Sound.SetTrackVolume(4, 1);
                    Sound.SetTrackVolume(1, 1);
                    Sound.SetTrackVolume(5, 1);
                }
            }
            catch{ }
        }

        /// <summary>
        /// Sets paused even if no cue is playing, and pauses only the cues that are currently
        /// playing. Update handles the freezing of the clock.
        /// </summary>
        public void Pause()
        {
            if ( playing )
            {
                paused = true;

                if ( solo[ CUE_CROWD ].IsPlaying )
                    solo[ CUE_CROWD ].Pause();
                if ( solo[ CUE_TAMBO ].IsPlaying )
                    solo[ CUE_TAMBO ].Pause();
                if ( solo[ CUE_VOX ].IsPlaying )
                    solo[ CUE_VOX ].Pause();
                if ( solo[ CUE_BASS ].IsPlaying )
                    solo[ CUE_BASS ].Pause();
                if ( solo[ CUE_GIT ].IsPlaying )
                    solo[ CUE_GIT ].Pause();
                if ( solo[ CUE_DRUMS ].IsPlaying )
                    solo[ CUE_DRUMS ].Pause();

            }
        }

        /// <summary>
        /// Stops every playing cue at once and drops all six cues. The next Play therefore goes
        /// through the fresh-start path and reloads them with Init.
        /// </summary>
        public void Stop()
        {

            if (playing)
            {
                if ( solo[ CUE_CROWD ].IsPlaying )
                    solo[ CUE_CROWD ].Stop( AudioStopOptions.Immediate );
                if ( solo[ CUE_TAMBO ].IsPlaying )
                    solo[ CUE_TAMBO ].Stop(AudioStopOptions.Immediate);
                if ( solo[ CUE_VOX ].IsPlaying )
                    solo[ CUE_VOX ].Stop( AudioStopOptions.Immediate );
                if ( solo[ CUE_BASS ].IsPlaying )
                    solo[ CUE_BASS ].Stop( AudioStopOptions.Immediate );
                if ( solo[ CUE_GIT ].IsPlaying )
                    solo[ CUE_GIT ].Stop( AudioStopOptions.Immediate );
                if ( solo[ CUE_DRUMS ].IsPlaying )
                    solo[ CUE_DRUMS ].Stop( AudioStopOptions.Immediate );

                

                playing = false;
                paused = false;
                solo[ CUE_CROWD ] = null;
                solo[ CUE_TAMBO ] = null;
                solo[ CUE_VOX ] = null;
                solo[ CUE_BASS ] = null;
                solo[ CUE_GIT ] = null;
                solo[ CUE_DRUMS ] = null;

                currentTime = 0;
            }
        }

        /// <summary>
        /// While paused, startTime moves forward by the elapsed ticks, so currentTime holds its
        /// value. Example: after pausing at 5 s for 2 s, startTime has moved 2 s later and playback
        /// resumes at 5 s.
        /// </summary>
        public void Update()
        {
            if (playing)
            {
                long tmpTime = DateTime.UtcNow.Ticks;

                if ( paused )
                {
                    long time = tmpTime - pTime;
                    startTime += time;
                }
                else
                {
                    // There are 10,000,000 ticks in a second, so this gives seconds since
                    // startTime.
                    currentTime = (tmpTime - startTime) / 10000000.0f;
                }
                pTime = tmpTime;
            }
        }

        /// <summary>
        /// The song lasts beats × 30 / bpm seconds, which is 9.6 s for the defaults of 32 beats at
        /// 100 bpm. With bpm 0 the limit is infinite, or NaN if beats is also 0, so GetDone returns
        /// false.
        /// </summary>
        public bool GetDone()
        {
            float done = (float)beats * 30.0f / bpm;

            if ( currentTime > done )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Layout: song base name, beats, bpm, then for VOX, GIT, BASS, DRUMS, TAMBO, EVENTS and
        /// POSES in that order, a count followed by that many nodes. songName must be a soloCatalog
        /// key.
        /// </summary>
        internal void Write()
        {
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter( System.IO.File.Open( path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write ) );

            writer.Write( soloCatalog[ songName ] );
            writer.Write( beats );
            writer.Write( bpm );

            writer.Write( eventRows[ EVENT_GEM_VOX ].Count );
            foreach ( Node node in eventRows[ EVENT_GEM_VOX ] )
                node.Write( writer );

            writer.Write( eventRows[ EVENT_GEM_GIT ].Count );
            foreach ( Node node in eventRows[ EVENT_GEM_GIT ] )
                node.Write( writer );

            writer.Write( eventRows[ EVENT_GEM_BASS ].Count );
            foreach ( Node node in eventRows[ EVENT_GEM_BASS ] )
                node.Write( writer );

            writer.Write( eventRows[ EVENT_GEM_DRUMS ].Count );
            foreach ( Node node in eventRows[ EVENT_GEM_DRUMS ] )
                node.Write( writer );

            writer.Write( eventRows[ EVENT_GEM_TAMBO ].Count );
            foreach ( Node node in eventRows[ EVENT_GEM_TAMBO ] )
                node.Write( writer );

            writer.Write( eventRows[ EVENT_EVENTS ].Count );
            foreach ( Node node in eventRows[ EVENT_EVENTS ] )
                node.Write( writer );

            writer.Write( eventRows[ EVENT_POSES ].Count );
            foreach ( Node node in eventRows[ EVENT_POSES ] )
                node.Write( writer );

            writer.Close();
        }

        /// <summary>
        /// Reads the layout Write produces, in the same row order. songName changes only if the
        /// stored name matches a catalog entry.
        /// </summary>
        internal void Read()
        {
            System.IO.BinaryReader reader = new System.IO.BinaryReader( System.IO.File.Open( path, System.IO.FileMode.Open, System.IO.FileAccess.Read ) );

            string songname = reader.ReadString();
            foreach ( KeyValuePair<int, string> p in soloCatalog )
            {
                if ( p.Value == songname )
                    songName = p.Key;
            }

            beats = reader.ReadInt32();
            bpm = reader.ReadInt32();
            // Each row is cleared first, so loading replaces the rows instead of merging into
            // them.
            eventRows[ EVENT_GEM_VOX ].Clear();
            eventRows[ EVENT_GEM_GIT ].Clear();
            eventRows[ EVENT_GEM_BASS ].Clear();
            eventRows[ EVENT_GEM_DRUMS ].Clear();
            eventRows[ EVENT_GEM_TAMBO ].Clear();
            eventRows[ EVENT_EVENTS ].Clear();
            eventRows[ EVENT_POSES ].Clear();

            int count = reader.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                Node node = new Node( reader );
                // Inserting through InsertEvent re-sorts each row by beat, even if the file holds
                // the nodes out of order.
                InsertEvent( EVENT_GEM_VOX, node );
            }

            count = reader.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                Node node = new Node( reader );
                InsertEvent( EVENT_GEM_GIT, node );
            }

            count = reader.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                Node node = new Node( reader );
                InsertEvent( EVENT_GEM_BASS, node );
            }

            count = reader.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                Node node = new Node( reader );
                InsertEvent( EVENT_GEM_DRUMS, node );
            }

            count = reader.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                Node node = new Node( reader );
                InsertEvent( EVENT_GEM_TAMBO, node );
            }

            count = reader.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                Node node = new Node( reader );
                InsertEvent( EVENT_EVENTS, node );
            }

            count = reader.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                Node node = new Node( reader );
                InsertEvent( EVENT_POSES, node );
            }

            reader.Close();
        }

        /// <summary>
        /// Places the node before the first entry with strictly greater beats. Entries with equal
        /// beats therefore keep arrival order. Example: inserting 8 into [4, 8, 8, 12] puts it at
        /// index 3. row must be an existing key.
        /// </summary>
        public void InsertEvent( int row, Node node )
        {
            if ( eventRows[ row ].Count == 0 )
                eventRows[ row ].Add( node );
            else
            {
                for ( int i = 0; i < eventRows[ row ].Count; i++ )
                {
                    if ( eventRows[ row ][ i ].beats > node.beats )
                    {
                        eventRows[ row ].Insert( i, node );
                        return;
                    }
                }
                eventRows[ row ].Add( node );
            }
        }
    }

    /// <summary>
    /// One timed entry in an event row, holding a beat position and an Event kind, stored as two
    /// Int32 values.
    /// </summary>
    public class Node
    {
        public enum Event
        {
            A,
            B,
            X,
            Y,

            NoLights,
            WhiteLights,
            RedLights,
            BlueLights,

            Fire,

            BlueSparks,
            StrobeLights,

            Pose1,
            Pose2,
            Pose3,
            Pose4,
            Pose5,
            Pose6,
            Pose7,
            Pose8
        };

        public Event eventType;
        public int beats;

        public void Set( int beats, Event e )
        {
            this.beats = beats;
            this.eventType = e;
        }

        public Node( int beats, Event e )
        {
            this.beats = beats;
            this.eventType = e;
        }
        
        public Node( System.IO.BinaryReader reader )
        {
            beats = reader.ReadInt32();
            // The cast does not check its range, so an unknown number becomes an unnamed Event
            // value.
            eventType = (Event)reader.ReadInt32();
        }

        /// <summary>
        /// Does the same as the reader constructor, but refills an existing node.
        /// </summary>
        public void Read( System.IO.BinaryReader reader )
        {
            beats = reader.ReadInt32();
            eventType = (Event)reader.ReadInt32();
        }

        public void Write( System.IO.BinaryWriter writer )
        {
            writer.Write( beats );
            writer.Write( (int)eventType );
        }

    }
}
