/*
 * Runs a guitar-mode song: Init loads the chart and resets the four CharTracks, and Update waits
 * until the audio is ready, then each frame advances the song, updates local players' lanes and
 * sets single-frame signals for a new beat, a pose change and character events. Every signal is
 * set back to -1 at the start of each later Update, so readers must check it after Update in the
 * same frame. Draw renders only local players' lanes, and End unlocks an achievement for flawless
 * players.
 */
using GuitarEdit.guitar;
using CharlieWin;
using CharlieWin.character;
using CharlieWin.map.script;
using CharlieWin.map.sequence;
using MapEdit.map;
using System;
using CharlieWin.sfx;
using CharlieWin.text;

namespace CharlieWin.map.specialModes.guitar
{
    public class TrackMgr
    {
        public GuitarMgr guitarMgr;
        public CharTrack[] charTrack;
        public bool active;

        public bool preparing;
        public bool waitingForEnd;
        long pauseTime;

		//Track is currently playing a pose
		//-Done to notify character to set up a pose
		public int[] charBeatSignal;

		//Track is on a new beat
		//-Done to notify overlay to play stuff
		public int trackBeatSignal;

		public int curPose;

		//Track is on a new pose
		//-Done to notify characters to activate their poses
		public int poseSignal;

		public int curBeat;

        /// <summary>
        /// Only ever set to 1.0, just before each guitarMgr.Update, so the scaling in Update leaves
        /// currentTime unchanged.
        /// </summary>
        float cheeseFactor = 1.0f;

        public TrackMgr()
        {
            guitarMgr = new GuitarMgr();

            // One lane per Game1.character slot 0–3, with each lane's ID equal to its slot.
            charTrack = new CharTrack[4];
            for (int i = 0; i < charTrack.Length; i++)
                charTrack[i] = new CharTrack(i);

			this.charBeatSignal = new int[6];
			for (int i = 0; i < this.charBeatSignal.Length; i++)
				this.charBeatSignal[i] = -1;

			this.trackBeatSignal = -1;

			this.poseSignal = -1;
			this.curPose = -1;
        }

        /// <summary>
        /// Reverses the beat conversion to find the chart's total length: 480 beats at bpm 120
        /// gives 480 / 240 × 60 = 120, so at currentTime 100 there are 20 units left.
        /// </summary>
        public float GetTimeLeft()
        {
            float timeRemain = (float)guitarMgr.beats / (guitarMgr.bpm*2);
            return (timeRemain * 60) - guitarMgr.currentTime;
        }

        public void Init(int name)
        {
            guitarMgr.Init(name);
            guitarMgr.currentTime = 0;

            for (int i = 0; i < 4; i++)
            {
                charTrack[i].Reset();
            }


            string song = guitarMgr.soloCatalog[name];
            guitarMgr.path = "map/specialModes/guitar/data/" + song + ".zgx";
            guitarMgr.Read();

            // preparing makes Update wait for GetReady before starting playback.
            preparing = true;
            active = true;
            waitingForEnd = false;

			this.curPose = -1;
			this.poseSignal = -1;
		}

        public void Play(int songName)
        {
            guitarMgr.songName = songName;
            guitarMgr.Play(guitarMgr.songName);
        }

        public void Pause()
        {
            if (active == true && guitarMgr.playing == true)
            {
                // The UTC tick count at pausing is what Resume passes back to Play.
                pauseTime = DateTime.UtcNow.Ticks;
                guitarMgr.Pause();
            }
        }
        public void Resume()
        {
            if (active == true && guitarMgr.paused == true)
                guitarMgr.Play(guitarMgr.songName, pauseTime);
        }

        public void Draw()
        {
            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists == true)
                {
                    Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[i]);

                    if (p != null)
                    {
                        // Sets the player whose lane is being drawn, and is put back to 0 after
                        // all lanes are drawn.
                        melvelinPort.RenderingPlayer = p.ID;

                        if (p.remote == false)
                           charTrack[i].Draw(guitarMgr, p);
                    }
                }
            }
            melvelinPort.RenderingPlayer = 0;
        }

        public void Update()
        {
            if (preparing == true)
            {
                if (guitarMgr.GetReady() == true)
                {
                    preparing = false;
                    guitarMgr.playing = false;
                    guitarMgr.Play(guitarMgr.songName);
                }
            }
            else
            {
                // Once the song reports done, Update does nothing more until Init is called again.
                if (waitingForEnd == true)
                    return;

                // Read before guitarMgr.Update so it holds the previous frame's beat, used to
                // detect beat crossings.
                float prevBeatTime = ((guitarMgr.currentTime)*cheeseFactor / 30.0f) * guitarMgr.bpm;

                cheeseFactor = 1.0f;
                guitarMgr.Update();
                guitarMgr.currentTime *= cheeseFactor;

                for (int i = 0; i < 4; i++)
                {
                    if (Game1.character[i].exists == true)
                    {
                        Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[i]);
                        if (p != null)
                        {
                            if (p.remote == false)
                                charTrack[i].Update(guitarMgr);
                        }
                    }
                }

                float beatTime = ((guitarMgr.currentTime) / 30.0f) * guitarMgr.bpm;

				this.curBeat = (int)beatTime;

				for (int i = 0; i < this.charBeatSignal.Length; i++)
					this.charBeatSignal[i] = -1;

				this.trackBeatSignal = -1;
				// Fires only on the frame where the whole beat changes: 11.8 to 12.1 signals 12.
				// If one frame passes several beats, only the last is signalled.
				if ((int)prevBeatTime != (int)beatTime)
					this.trackBeatSignal = (int)beatTime;

				int prevPose = this.curPose;
				// Row 7 holds poses; the last pose whose beat is already passed wins, and a pose
				// at beat 12 takes effect only once beatTime exceeds 12.
				for (int i = 0; i < this.guitarMgr.eventRows[7].Count; i++)
				{
					if (beatTime > this.guitarMgr.eventRows[7][i].beats)
						this.curPose = (int)this.guitarMgr.eventRows[7][i].eventType;
				}

				this.poseSignal = -1;
				if (this.curPose != prevPose)
					this.poseSignal = this.curPose;

				for (int i = 1; i < 6; i++)
                {
                    for (int j = 0; j < guitarMgr.eventRows[i].Count; j++ )
                    {
                        int time = guitarMgr.eventRows[i][j].beats;
                        // An event fires on the frame where the whole beat reaches it: previous
                        // 11.7 and now 12.2 fire beat 12, and the next frame at 12.6 does not,
                        // since 12 is not above 12. Events on the same row and beat overwrite one
                        // another, leaving the last.
                        if (time == (int)beatTime && time>(int)prevBeatTime)
                        {
							this.charBeatSignal[i] = (int)this.guitarMgr.eventRows[i][j].eventType;
						}
                    }
                }

                if (guitarMgr.GetDone() == true)
                {
                    waitingForEnd = true;
                }
            }
        }

        internal void End()
        {
            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists == false)
                    continue;

                Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[i]);

                if (p != null)
                {
                    // Unlocks for a player with no misses or a rounded score of 100; e.g. 50 hits
                    // and 1 miss give 98, so it is not unlocked.
                    int perc = (int)(charTrack[i].hitCount * 100f / (charTrack[i].hitCount + charTrack[i].missedCount));
                    if (charTrack[i].missedCount == 0 || perc == 100)
                        p.achievements.achievement[3].Unlock(false);
                }
            }
        }
    }
}
