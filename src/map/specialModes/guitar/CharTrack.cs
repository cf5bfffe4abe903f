/*
 * Runs one player's rhythm lane in the guitar mode: each Update matches button presses against the
 * note row for the character, marks notes as missed once they fall behind the song, adjusts
 * difficulty from the hit ratio and sets that row's audio volume. Per-note state lives in
 * nodeStatus, indexed in step with gMgr.eventRows[row], so every method must use the same row from
 * RowFromChar. Successful hits spawn short-lived GuitarSprite gems from a fixed pool, and Draw
 * scrolls the pending notes along a neck with a hit-percentage readout.
 */
using GuitarEdit.guitar;
using CharlieWin;
using CharlieWin.character;
using CharlieWin.map.sequence;
using CharlieWin.map.specialModes.guitar;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using MapEdit.map.sequence;
using System.Text;
using CharlieWin.sfx;
using CharlieWin.text;

namespace CharlieWin.map.specialModes.guitar
{
    public class CharTrack
    {
        /// <summary>
        /// Per-note states: NEW notes can still be hit or missed, HIT and MISSED are set when a
        /// note is played or passes, and DISABLED takes a note out of hitting, missing and drawing
        /// at lower difficulties.
        /// </summary>
        public const int NODE_STATUS_NEW = 0;
        public const int NODE_STATUS_HIT = 1;
        public const int NODE_STATUS_MISSED = 2;
        public const int NODE_STATUS_DISABLED = 3;
        /// <summary>
        /// Each step down in difficulty keeps only the notes whose beat is a multiple of 2, 4 or 8
        /// (see SetDifficulty).
        /// </summary>
        public const int DIFFICULTY_VERY_EASY = 0;
        public const int DIFFICULTY_EASY = 1;
        public const int DIFFICULTY_NORMAL = 2;
        public const int DIFFICULTY_HARD = 3;

        /// <summary>
        /// Fixed pool of 64 gem sprites reused by MakeGlow; a sprite is free whenever its frame is
        /// 0 or below.
        /// </summary>
        private GuitarSprite[] guitarSprite;

        /// <summary>
        /// Holds the NODE_STATUS_ value of each note, using the same index as the note's position
        /// in the character's event row.
        /// </summary>
        public int[] nodeStatus = new int[512];
        public int missedCount;
        /// <summary>
        /// True after the latest hit and false after any miss; Update turns it into full volume or
        /// 0.1 for this character's track.
        /// </summary>
        public bool successAudio;
        public int hitCount;
        public int difficulty = DIFFICULTY_HARD;

        /// <summary>
        /// Indexes Game1.character and also picks the lane's vertical position in GetOrig.
        /// </summary>
        public int ID;

        public CharTrack(int ID)
        {
            nodeStatus = new int[512];

            guitarSprite = new GuitarSprite[64];
            for (int i = 0; i < guitarSprite.Length; i++ )
                guitarSprite[i] = new GuitarSprite();

            this.ID = ID;
        }

        /// <summary>
        /// Returns the lane to its starting state; notes disabled by an earlier difficulty change
        /// become NEW again here, and difficulty goes back to HARD.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < nodeStatus.Length; i++)
                nodeStatus[i] = NODE_STATUS_NEW;

            for (int i = 0; i < guitarSprite.Length; i++)
                guitarSprite[i].frame = 0;

            hitCount = 0;
            missedCount = 0;
            successAudio = true;
            difficulty = DIFFICULTY_HARD;
        }

        /// <summary>
        /// Button presses are handled before the miss scan, so a note hit this frame is already HIT
        /// and cannot also be counted as missed.
        /// </summary>
        internal void Update(GuitarMgr gMgr)
        {
                // Each pressed key is a separate PlayNote call, so pressing two keys in one frame
                // can score two hits or two misses.
                if (Game1.character[ID].charKeys.keyAttack)
                   PlayNote(Node.Event.X, gMgr);
                if (Game1.character[ID].charKeys.keyJump)
                    PlayNote(Node.Event.A, gMgr);
                if (Game1.character[ID].charKeys.keyGrab)
                    PlayNote(Node.Event.B, gMgr);
                if (Game1.character[ID].charKeys.keyStrong)
                    PlayNote(Node.Event.Y, gMgr);

            // Converts song time to beats with currentTime / 30 * bpm; e.g. currentTime 3 at bpm
            // 120 gives beat 12. PlayNote, SetDifficulty and TrackMgr use the same conversion.
            float beatTime = ((gMgr.currentTime) / 30.0f) * gMgr.bpm;
            float beatOffset = 1.9f;
            // Misses lag 1.9 beats behind the song, so a note only counts as missed once the
            // latest PlayNote window (-1.9) has also passed.
            beatTime -= beatOffset;

            int row = RowFromChar(Game1.character[ID]);
            for (int i = 0; i < gMgr.eventRows[row].Count; i++)
            {
				GuitarEdit.guitar.Node node = gMgr.eventRows[row][i];
                // Only NEW notes can become missed, so disabled notes never count against the
                // player. The truncation means with beatTime 12.7 a note at beat 12 is not yet
                // missed; it becomes missed once beatTime reaches 13.0.
                int _nodeStatus = nodeStatus[i];

                //Old
                if (_nodeStatus == NODE_STATUS_NEW && node.beats < (int)beatTime)
                {
                    nodeStatus[i] = NODE_STATUS_MISSED;
                    missedCount++;
                    successAudio = false;
                }
            }

            // Runs after this frame's hits and misses are counted, so the ratio it checks already
            // includes them.
            UpdateDifficulty(gMgr);

            float volume = successAudio == true ? 1f : 0.1f;
            // The sound track index equals the event row index, so each character controls the
            // audio of its own row.
            int trackID = RowFromChar(Game1.character[ID]);
            Sound.SetTrackVolume(trackID, volume);

            // Gems move and age every frame whether or not anything was hit.
            for (int i = 0; i < guitarSprite.Length; i++)
            {
                guitarSprite[i].Update();
            }
        }

        /// <summary>
        /// A press that matches no note in any of the four windows counts as a miss, even when no
        /// note is near.
        /// </summary>
        private void PlayNote(Node.Event note, GuitarMgr gMgr)
        {
            float beatTime = ((gMgr.currentTime) / 30.0f) * gMgr.bpm;
            bool success = false;

            // Windows are tried from the oldest to the newest, so the earliest pending note is
            // used up first. With beatTime 20.5 the windows truncate to beats 18, 19, 20 and 21; a
            // matching NEW note on any of those is accepted.
            if (TryPick(note, gMgr, beatTime - 1.9f, ID))
            {
                success = true;
                hitCount++;
                successAudio = true;
            }
            else if (TryPick(note, gMgr, beatTime - 0.9f, ID))
            {
                success = true;
                hitCount++;
                successAudio = true;
            }
            else if (TryPick(note, gMgr, beatTime, ID))
            {
                success = true;
                hitCount++;
                successAudio = true;
            }
            else if (TryPick(note, gMgr, beatTime + 0.9f, ID))
            {
                success = true;
                hitCount++;
                successAudio = true;
            }

            if (success == false)
            {
                missedCount++;
                successAudio = false;
            }
        }

        /// <summary>
        /// Moves difficulty at most one level per call, using hit-ratio thresholds 0.9, 0.8 and
        /// 0.7; nothing changes until more than 5 notes have been judged.
        /// </summary>
        private void UpdateDifficulty(GuitarMgr gMgr)
        {
            int totalCount = hitCount + missedCount;
            if (totalCount <= 5)
                return;

            // Example: 9 hits and 2 misses give 0.818, so HARD drops to NORMAL and then stays
            // there, since 0.818 is between 0.8 and 0.9. A ratio of 0.5 from HARD reaches
            // VERY_EASY over three frames, one level each.
            float percentComplete = ((float)hitCount) / ((float)hitCount + missedCount);

            switch (difficulty)
            {
                case DIFFICULTY_HARD:
                    if (percentComplete < 0.9f)
                        SetDifficulty(DIFFICULTY_NORMAL, gMgr);
                    break;

                // Both checks run in this case, but no ratio is both above 0.9 and below 0.8, so
                // at most one change happens.
                case DIFFICULTY_NORMAL:
                    if (percentComplete > 0.9f)
                        SetDifficulty(DIFFICULTY_HARD, gMgr);
                    if (percentComplete < 0.8f)
                        SetDifficulty(DIFFICULTY_EASY, gMgr);
                    break;

                case DIFFICULTY_EASY:
                    if (percentComplete > 0.8f)
                        SetDifficulty(DIFFICULTY_NORMAL, gMgr);
                    if (percentComplete < 0.7f)
                        SetDifficulty(DIFFICULTY_VERY_EASY, gMgr);
                    break;

                case DIFFICULTY_VERY_EASY:
                    if (percentComplete > 0.7f)
                        SetDifficulty(DIFFICULTY_EASY, gMgr);
                    break;
            }
        }
        /// <summary>
        /// Re-filters the row for the new difficulty, changing only notes more than 10 beats ahead
        /// so the notes already on screen keep their status.
        /// </summary>
        private void SetDifficulty(int d, GuitarMgr gMgr)
        {
            int row = RowFromChar(Game1.character[ID]);
            difficulty = d;

            float beatTime = ((gMgr.currentTime) / 30.0f) * gMgr.bpm;

            for (int iNode = 0; iNode < gMgr.eventRows[row].Count; iNode++)
            {
				GuitarEdit.guitar.Node node = gMgr.eventRows[row][iNode];
                // Example: at beatTime 40.3 the limit is 40 + 10 = 50, so notes at beat 50 and
                // earlier are left alone and notes from beat 51 on are refiltered.
                if (node.beats <= (int)beatTime + 10)
                    continue;
                switch (difficulty)
                {
                    case DIFFICULTY_HARD:
                        if (nodeStatus[iNode] == NODE_STATUS_DISABLED)
                            nodeStatus[iNode] = NODE_STATUS_NEW;
                        break;

                    // Odd-beat notes are disabled and even-beat notes disabled earlier come back
                    // as NEW; EASY and VERY_EASY follow the same pattern with multiples of 4 and
                    // 8.
                    case DIFFICULTY_NORMAL:
                        if (node.beats % 2 != 0)
                            nodeStatus[iNode] = NODE_STATUS_DISABLED;
                        else if (nodeStatus[iNode] == NODE_STATUS_DISABLED)
                            nodeStatus[iNode] = NODE_STATUS_NEW;
                        break;

                    case DIFFICULTY_EASY:
                        if (node.beats % 4 != 0)
                            nodeStatus[iNode] = NODE_STATUS_DISABLED;
                        else if (nodeStatus[iNode] == NODE_STATUS_DISABLED)
                            nodeStatus[iNode] = NODE_STATUS_NEW;
                        break;

                    // This level only disables; multiples of 8 are multiples of 4, so they are
                    // still enabled from EASY, the only level that steps down to this one.
                    case DIFFICULTY_VERY_EASY:
                        if (node.beats % 8 != 0)
                            nodeStatus[iNode] = NODE_STATUS_DISABLED;
                        break;
                }
            }
        }

        /// <summary>
        /// Marks the first NEW note in the row with the pressed button whose beat equals the
        /// truncated beatTime as HIT, spawns its gems and returns true; returns false when no note
        /// matches.
        /// </summary>
        private bool TryPick(Node.Event note, GuitarMgr gMgr, float beatTime, int ID)
        {
            int row = RowFromChar(Game1.character[ID]);

            for (int iNode = 0; iNode < gMgr.eventRows[row].Count; iNode++)
            {
				GuitarEdit.guitar.Node node = gMgr.eventRows[row][iNode];
                if (node.eventType != note)
                    continue;

                int _nodeStatus = nodeStatus[iNode];

                //Not yet hit
                if (_nodeStatus == NODE_STATUS_NEW)
                {
                    //Hit
                    if (node.beats == (int)beatTime)
                    {
                        nodeStatus[iNode] = NODE_STATUS_HIT;
                        MakeGlow(node.eventType, ID);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Spawns up to 12 gems, each taking the first free pool slot; when the pool runs out,
        /// fewer are spawned. Each starts at the lane origin with a random trajectory and a colour
        /// set by the button.
        /// </summary>
        void MakeGlow(Node.Event eventType, int ID)
        {
            for (int j = 0; j < 12; j++)
            {
                for (int i = 0; i < guitarSprite.Length; i++)
                {
                    // Init sets frame to a positive value, so the next pass of the outer loop
                    // finds a different slot; the break ends this scan after one gem.
                    if (guitarSprite[i].frame <= 0)
                    {
                        // Stays GEMTYPE_BUTTONA for any event other than A, B, X or Y.
                        int type = 0;

                        switch (eventType)
                        {
                            case Node.Event.A:
                                type = GuitarSprite.GEMTYPE_BUTTONA;
                                break;
                            case Node.Event.B:
                                type = GuitarSprite.GEMTYPE_BUTTONB;
                                break;
                            case Node.Event.X:
                                type = GuitarSprite.GEMTYPE_BUTTONX;
                                break;
                            case Node.Event.Y:
                                type = GuitarSprite.GEMTYPE_BUTTONY;
                                break;
                        }

                        guitarSprite[i].Init(
                            GetOrig(),
                            Rand.GetRandomVec2(-200, 0, -100, 100),
                            type);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the neck, every NEW or MISSED note as a button icon scrolling toward the origin,
        /// the player icon, the hit percentage and the live gems; HIT and DISABLED notes are not
        /// drawn.
        /// </summary>
        internal void Draw(GuitarMgr gMgr, Player p)
        {
            Vector2 orig = GetOrig();

            int row = RowFromChar(Game1.character[ID]);

            //Neck
            Game1.drawMgr.GetSpritesTexture().Draw(orig, 35, new Vector2(1.0f, 1.0f) * 0.35f, MathHelper.PiOver2, 1.0f, 1.0f, 1.0f, 1.0f);

            for (int iNode = 0; iNode < gMgr.eventRows[row].Count; iNode++)
            {
				GuitarEdit.guitar.Node node = gMgr.eventRows[row][iNode];

                // Time until the note, found by reversing the beat conversion: beat 24 at bpm 120
                // is time 6, so at currentTime 5 diff is 1 and locX below is 200 before scaling.
                float diff = (((float)node.beats) * 30.0f) / gMgr.bpm;
                diff -= (gMgr.currentTime);

                switch(nodeStatus[iNode])
                {
                    case NODE_STATUS_NEW:
                    case NODE_STATUS_MISSED:

                        // Uses the same button pairing as Update: X with attack, Y with strong, A
                        // with jump and B with grab.
                        melvelinPort.InputAction action = melvelinPort.InputAction.JumpAccept;

                        switch (node.eventType)
                        {
                            case Node.Event.X:
                                action = melvelinPort.InputAction.NormalAttack;
                                break;
                            case Node.Event.Y:
                                action = melvelinPort.InputAction.HeavyAttack;
                                break;
                            case Node.Event.A:
                                action = melvelinPort.InputAction.JumpAccept;
                                break;
                            case Node.Event.B:
                                action = melvelinPort.InputAction.GrabCancel;
                                break;
                        }

                            // Here alpha only decides whether to draw: notes with locX of 300 or
                            // more, or of -100 or less, are skipped, so a note is shown for diff
                            // between -0.5 and 1.5.
                            float locX = diff*200.0f;
                            float alpha = 1;

                            if (locX > 250)
                                alpha = (300-locX) / 50.0f;

                            if (locX < -50)
                                alpha = (100+locX) / 50.0f;

                            // Scaling comes after the alpha test, so those cut-off limits are in
                            // unscaled units.
                            locX *= 1.5f;


                            if (alpha>0)
                            {
                                // Doubles the offset while keyboard prompts are being drawn.
                                float mul = melvelinPort.RenderingKeyboard() ? 2 : 1;
                                
                                melvelinPort.DrawButtonAttrib(action, orig + (new Vector2(locX, 0) * mul), new Color(1.0f, 1.0f, 1.0f, 1.0f),
                                0, new Vector2(64, 64), 0.5f, SpriteEffects.None, 1.0f);

                            // For the first 0.1 time units after a note's moment, a second icon
                            // fades from alpha 1 to 0 while growing from scale 0.5 to 0.75 (at
                            // diff -0.1, 0.5 × 1.5).
                            if (diff <= 0.0f && diff > -0.1f)
                            {
                                melvelinPort.DrawButtonAttrib(action, orig + (new Vector2(locX, 0) * mul), new Color(1.0f, 1.0f, 1.0f, diff*10+1.0f),
                                0, new Vector2(64, 64), 0.5f * (1.0f - diff*5), SpriteEffects.None, 1.0f);

                                }
                            }
                        break;
                }

            }

            //Player
            if (p != null)
                p.DrawIcon(orig + new Vector2(-64, 0), Game1.character[ID], 0.50f, false, false);

            //Percentage text
            int perc = 0;
            // Stays 0 until a note is judged; e.g. 7 hits and 3 misses show 70.
            if (missedCount + hitCount > 0)
                perc = (int)(hitCount * 100f / (hitCount + missedCount));

            float offset = -140;
            Text.DrawScore(perc, orig + new Vector2(offset, 0), new Color(1, 1, 1, 1), 0.5f, Text.ALIGN_RIGHT);
            Text.DrawText(new StringBuilder("%"), orig + new Vector2(offset+7, 0), new Color(1,1,1,1), 0.5f, Text.ALIGN_LEFT);

            //Gems
            for (int i = 0; i < guitarSprite.Length; i++)
            {
                if (guitarSprite[i].frame > 0)
                    guitarSprite[i].Draw();
            }
        }

        /// <summary>
        /// Example: on a 1280×720 screen, ID 2 gets (640 - 200, 360 + 100 + 120) = (440, 580).
        /// </summary>
        Vector2 GetOrig()
        {
            Vector2 orig = ScrollManager.screenSize / 2 + new Vector2(0, 100);
            orig.Y += (ID) * 60;
            orig.X -= 200;
            return orig;
        }

        /// <summary>
        /// Maps character definitions 0–4 to event rows 2, 3, 4, 1 and 5, and any other definition
        /// to row 5.
        /// </summary>
        internal static int RowFromChar(Character character)
        {
            switch (character.defIdx)
            {
                case 0: return 2;
                case 2: return 4;
                case 1: return 3;
                case 3: return 1;
                case 4: return 5;
            }

            return 5;
        }
    }
}
