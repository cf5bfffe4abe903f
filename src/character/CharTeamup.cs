/*
 * Runs a two-character team-up move, with each character owning one instance that reaches its
 * partner through the shared Game1.character array by index. DoComboMagic either joins a character
 * already showing the "hostinit" animation, or puts the caller into that waiting pose and, when no
 * other player is there to be alerted, spawns a computer-controlled partner in a free slot. Init
 * on both characters starts STATE_IN, where the joiner flies in an arc onto the host. When the arc
 * ends, FinishInit runs on both and switches them to STATE_ACTIVE, and the host's Update then
 * drives the joint move per defIdx until about six seconds pass or a ten-second timeout hits. On a
 * network client the join is only flagged for sending, and on a network host the static fields
 * hold the pair to announce.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CharlieWin.xdktools.achievements.achieves;
using CharlieWin.debug;
#endregion Using Statements

namespace CharlieWin.character
{
    /// <summary>
    /// One instance per character, bound to it by ID; the partner instance is reached through
    /// Game1.character[other].charTeamup, and both sides read and write each other's state.
    /// </summary>
    public class CharTeamup
    {
        /// <summary>
        /// Team-up phases: STATE_OFF is idle, STATE_IN is the fly-in arc, STATE_ACTIVE is the
        /// joined move.
        /// </summary>
        public const int STATE_OFF = 0;
        public const int STATE_IN = 1;
        public const int STATE_ACTIVE = 2;

        const float TEAM_TIME = 6f;

        /// <summary>
        /// Index of the owning character in Game1.character, copied once in the constructor.
        /// </summary>
        int ID;

        /// <summary>
        /// Start point of the fly-in arc, taken from the character's position when Init runs.
        /// </summary>
        private Vector3 origLoc;
        /// <summary>
        /// End point of the fly-in arc; for a host in the circling move (defIdx 0 or 4) it is also
        /// the centre of the orbit that the directional keys move around.
        /// </summary>
        private Vector3 destLoc;
        /// <summary>
        /// Counts down from π during STATE_IN as the arc angle, then counts up from 0 in
        /// STATE_ACTIVE as seconds, where it also feeds the orbit angle.
        /// </summary>
        private float frame;
        /// <summary>
        /// True for the character that leads the joint move; its Update ends the move for both.
        /// </summary>
        public bool host;
        /// <summary>
        /// Index of the partner character; several paths check it lies in 0..3 before using it.
        /// </summary>
        private int other;
        public int state;
        /// <summary>
        /// canTeam gates starting a team-up from DoComboMagic; canTeamFrame drives the on-screen
        /// prompt, starting at -0.2 for a short shake and then cycling through 0..1.
        /// </summary>
        public bool canTeam;
        public float canTeamFrame;
        /// <summary>
        /// Set on a network client instead of pairing locally, naming the character to join, so a
        /// send step elsewhere can pass the request on.
        /// </summary>
        public bool needsNetSendInit;
        public int needsNetSendOther;
        /// <summary>
        /// Static because only one pairing is announced at a time by the network host: the host
        /// character's index and the joining character's index.
        /// </summary>
        public static bool needsSendHostInit;
        public static int needsSendHostHost;
        public static int needsSendHostOther;
        /// <summary>
        /// Seconds spent in STATE_ACTIVE; past 10 the character leaves the move on its own.
        /// </summary>
        public float timeoutframe;
        /// <summary>
        /// Starts idle; canTeam stays false until SetCanTeam grants it.
        /// </summary>
        public CharTeamup(Character character)
        {
            this.ID = character.ID;
            this.state = STATE_OFF;
        }
        /// <summary>
        /// Grants the team-up only to a character with a player whose unlock[4] is set, and never
        /// in ring mode; canTeamFrame -0.2 makes DrawInterface shake the prompt for the first 0.2
        /// seconds, e.g. a 2-pixel jitter at -0.2 fading to none at 0.
        /// </summary>
        public void SetCanTeam()
        {
            Player player = Game1.gamerPlayerMap.GetPlayer(Game1.character[ID]);
            if (player != null && player.levUp.unlock[4] && !Game1.map.specialModeMgr.IsRingMode())
            {
                this.canTeam = true;
                this.canTeamFrame = -0.2f;
                sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "teamhost");
            }
        }
        /// <summary>
        /// Called on both partners in the same step: the host gets destLoc equal to its own
        /// position so it only hops in place, while the joiner's destLoc is the host's position at
        /// this moment.
        /// </summary>
        public void Init(bool host, int other)
        {
            // Update lowers frame by 5 per second, so the arc from π to 0 lasts π/5, about 0.63
            // seconds.
            this.frame = (float)Math.PI;
            this.host = host;
            this.other = other;
            this.state = STATE_IN;
            this.timeoutframe = 0f;

            this.origLoc = Game1.character[this.ID].loc;
            if (host)
                this.destLoc = this.origLoc;
            else
                this.destLoc = Game1.character[other].loc;

            // Puts the character into state 1 with an upward trajectory and the "fly" animation,
            // the same setup used whenever a teammate is released at the end.
            Game1.character[this.ID].state = 1;
            Game1.character[this.ID].traj = new Vector3(0, 0, 500f);

            Game1.character[this.ID].cAnim.SetAnimation("fly");
        }
        /// <summary>
        /// Per-frame step: cycles the prompt timer, then runs the current phase; the STATE_IN
        /// branch may switch both partners to STATE_ACTIVE through FinishInit.
        /// </summary>
        internal void Update()
        {
            if (canTeam)
            {
                // Wraps the prompt timer into 0..1 so DrawInterface's pulse repeats each second;
                // the starting -0.2 only counts up once.
                canTeamFrame += Game1.frameTime;
                if (canTeamFrame > 1f)
                    canTeamFrame -= 1f;
            }

            //hax, specifically important to keep the move that is pressed, pressing
            //the move pressed
            if (state == STATE_ACTIVE && !host && Game1.character[ID].controlIdx == -1)
                Game1.character[ID].charKeys.keyAttack = Game1.character[other].charKeys.keyAttack;

            // STATE_OFF falls through with no action.
            switch (state)
            {
                //flying to other person
                case STATE_IN:
                    // f is the arc progress from 0 to 1; with frame at π/2, f is 0.5, the position
                    // is halfway from origLoc to destLoc, and Sin adds a peak height of 500.
                    this.frame -= Game1.frameTime * 5f;
                    float f = ((float)Math.PI - frame) / (float)Math.PI;
                    Game1.character[this.ID].loc = ((this.destLoc - this.origLoc) * f) + this.origLoc;
                    Game1.character[this.ID].loc.Z += (float)Math.Sin((double)this.frame) * 500f;
                    // Trajectory is reset every frame so that outside physics keeps the character
                    // floating while its position is set directly.
                    Game1.character[this.ID].traj = new Vector3(0f, 0f, 500f);
                    Game1.character[this.ID].ethereal = true;

                    // The joiner rises higher above the host for defIdx 3 (250) and 2 (550),
                    // scaled by f so the extra height only reaches its full value at landing.
                    if (!this.host)
                    {
                        //get the transform offset
                        switch (Game1.character[this.other].defIdx)
                        {
                            case 3:
                                Game1.character[this.ID].loc.Z += f * 250f;
                                break;
                            case 2:
                                Game1.character[this.ID].loc.Z += f * 550f;
                                break;
                        }
                    }

                    // Whichever partner reaches the end first finishes both, so the other is
                    // already in STATE_ACTIVE and skips this branch on its own update.
                    if (this.frame <= 0f)
                    {
                        Game1.character[this.other].charTeamup.FinishInit();
                        FinishInit();
                    }
                    break;

                //after the finish init is called, the other teammate is moved to the same pace
                //move teammates around
                case STATE_ACTIVE:
                    // Both characters are kept ethereal on every active frame, not only at setup.
                    Game1.character[this.ID].ethereal = true;
                    Game1.character[this.other].ethereal = true;

                    // Leaves on its own if the partner stops existing or 10 seconds pass,
                    // launching upward with 300 sideways in the direction the partner faces.
                    this.timeoutframe += Game1.frameTime;
                    if (!Game1.character[this.other].exists || this.timeoutframe > 10f)
                    {
                        this.state = STATE_OFF;

                        Game1.character[this.ID].grabbedBy = -1;
                        Game1.character[this.ID].state = 1;
                        Game1.character[this.ID].cAnim.SetAnimation("fly");
                        Game1.character[this.ID].traj = new Vector3(
                            (Game1.character[this.other].face == 1 ? 1f : -1f) * 300f, 0f,
                            1500f);
                        Game1.character[this.ID].charTeamup.state = STATE_OFF;
                    }
                    else
                    {
                        // In video-record mode, computer-controlled partners are not sent into
                        // self-destruct at the end.
                        bool extra = DebugMgr.vidRecordMode;

                        // Only the host advances the move; the non-host branch below just watches
                        // whether the pairing still holds.
                        if (this.host)
                        {
                            switch (Game1.character[this.ID].defIdx)
                            {
                                // After 6 seconds of "hostrun" the host lands and drops its rider,
                                // who flies off upward; a computer-controlled rider is also set to
                                // self-destruct with traj.Y 1800.
                                case 3:
                                    this.frame += Game1.frameTime;
                                    Game1.character[this.ID].cAnim.SetAnimation("hostrun");

                                    if (this.frame > 6f)
                                    {
                                        // The partner is only touched when its index is a valid
                                        // slot 0..3; the host still turns off after the check
                                        // either way.
                                        if (other >= 0 && other < 4)
                                        {
                                            Game1.character[this.ID].grabbing = -1;

                                            Game1.character[this.ID].cAnim.SetAnimation("land", true);

                                            Game1.character[this.other].grabbedBy = -1;
                                            Game1.character[this.other].state = 1;
                                            Game1.character[this.other].cAnim.SetAnimation("fly");
                                            Game1.character[this.other].traj = new Vector3(
                                                (Game1.character[this.other].face == 1 ? 1f : -1f) * 300f, 0f,
                                                1500f);
                                            Game1.character[this.other].charTeamup.state = STATE_OFF;

                                            Game1.character[this.ID].ethereal = true;
                                            Game1.character[this.other].ethereal = true;

                                            if (Game1.character[other].controlIdx == -1 && !extra)
                                            {
                                                Game1.character[other].teamupEndSelfDestructMode = true;
                                                Game1.character[other].traj.Y = 1800f;
                                            }
                                        }
                                        this.state = STATE_OFF;
                                    }
                                    break;
                                // Same 6-second release as defIdx 3, ending with "roboend"; the
                                // host animation is not re-set each frame here.
                                case 2:
                                    this.frame += Game1.frameTime;
                                    if (this.frame > 6f)
                                    {
                                        if (other >= 0 && other < 4)
                                        {
                                            Game1.character[this.ID].grabbing = -1;

                                            Game1.character[this.ID].cAnim.SetAnimation("roboend", true);

                                            Game1.character[this.other].grabbedBy = -1;
                                            Game1.character[this.other].state = 1;
                                            Game1.character[this.other].cAnim.SetAnimation("fly");
                                            Game1.character[this.other].traj = new Vector3(
                                                (Game1.character[this.other].face == 1 ? 1f : -1f) * 300f, 0f,
                                                1500f);
                                            Game1.character[this.other].charTeamup.state = STATE_OFF;

                                            Game1.character[this.ID].ethereal = true;
                                            Game1.character[this.other].ethereal = true;

                                            if (Game1.character[other].controlIdx == -1 && !extra)
                                            {
                                                Game1.character[other].teamupEndSelfDestructMode = true;
                                                Game1.character[other].traj.Y = 1800f;
                                            }
                                        }
                                        this.state = STATE_OFF;
                                    }
                                    break;
                                // Same 6-second release, ending with "beastend".
                                case 1:
                                    this.frame += Game1.frameTime;

                                    if (this.frame > 6f)
                                    {
                                        if (other >= 0 && other < 4)
                                        {
                                            Game1.character[this.ID].grabbing = -1;

                                            Game1.character[this.ID].cAnim.SetAnimation("beastend", true);

                                            Game1.character[this.other].grabbedBy = -1;
                                            Game1.character[this.other].state = 1;
                                            Game1.character[this.other].cAnim.SetAnimation("fly");
                                            Game1.character[this.other].traj = new Vector3(
                                                (Game1.character[this.other].face == 1 ? 1f : -1f) * 300f, 0f,
                                                1500f);
                                            Game1.character[this.other].charTeamup.state = STATE_OFF;

                                            Game1.character[this.ID].ethereal = true;
                                            Game1.character[this.other].ethereal = true;

                                            if (Game1.character[other].controlIdx == -1 && !extra)
                                            {
                                                Game1.character[other].teamupEndSelfDestructMode = true;
                                                Game1.character[other].traj.Y = 1800f;
                                            }
                                        }
                                        this.state = STATE_OFF;
                                    }
                                    break;
                                // Circling move: the two characters orbit a shared centre that the
                                // host steers with its directional keys.
                                case 0:
                                case 4:

                                    //move around the characters
                                    Vector3 last = this.destLoc;
                                    // The centre moves 500 units per second; each axis is tested
                                    // for collision separately and undone on its own, so the
                                    // centre can still slide along a wall.
                                    if (Game1.character[this.ID].charKeys.keyRight)
                                        this.destLoc.X += Game1.frameTime * 500f;
                                    if (Game1.character[this.ID].charKeys.keyLeft)
                                        this.destLoc.X -= Game1.frameTime * 500f;
                                    if (Game1.Map().TestCol(this.destLoc))
                                        this.destLoc.X = last.X;
                                    if (Game1.character[this.ID].charKeys.keyUp)
                                        this.destLoc.Y -= Game1.frameTime * 500f;
                                    if (Game1.character[this.ID].charKeys.keyDown)
                                        this.destLoc.Y += Game1.frameTime * 500f;
                                    if (Game1.Map().TestCol(this.destLoc))
                                        this.destLoc.Y = last.Y;

                                    // The orbit is an ellipse of 500 by 300 at 10 radians per
                                    // second, one lap in about 0.63 seconds; the host sits at
                                    // centre+loc and the partner at the mirrored centre-loc.
                                    this.frame += Game1.frameTime;
                                    Vector3 loc = new Vector3((float)Math.Cos((double)(this.frame * 10f)) * 500f,
                                        (float)Math.Sin((double)(this.frame * 10f)) * 300f,
                                        0f);
                                    // Trajectory is set to the gap between each character's target
                                    // point and its current position, not a fixed speed.
                                    Game1.character[this.ID].traj = (destLoc + loc) - Game1.character[this.ID].loc;
                                    Game1.character[this.other].traj = (destLoc - loc) - Game1.character[this.other].loc;
                                    // The host faces right while its orbit offset is on the
                                    // positive X side, e.g. cos > 0 gives face 1.
                                    if ((float)Math.Cos((double)(this.frame * 10f)) > 0f)
                                        Game1.character[this.ID].face = 1;
                                    else
                                        Game1.character[this.ID].face = 0;

                                    // While the partner plays "slamspecial", the host's left and
                                    // right keys aim the partner; otherwise the partner faces
                                    // opposite to the host.
                                    if (Game1.character[this.other].cAnim.animName == "slamspecial")
                                    {
                                        if (Game1.character[this.ID].charKeys.keyLeft)
                                            Game1.character[this.other].face = 0;
                                        if (Game1.character[this.ID].charKeys.keyRight)
                                            Game1.character[this.other].face = 1;
                                    }
                                    else
                                        Game1.character[this.other].face = 1 - Game1.character[this.ID].face;


                                    // "slamdance" is re-applied only when neither "special" nor
                                    // "slamspecial" is playing, so those animations run to their
                                    // end.
                                    if (Game1.character[this.ID].cAnim.animName != "slamdance" &&
                                        Game1.character[this.ID].cAnim.animName != "special" &&
                                        Game1.character[this.ID].cAnim.animName != "slamspecial")
                                        Game1.character[this.ID].cAnim.SetAnimation("slamdance");
                                    if (Game1.character[this.other].cAnim.animName != "slamdance" &&
                                        Game1.character[this.other].cAnim.animName != "special" &&
                                        Game1.character[this.other].cAnim.animName != "slamspecial")
                                        Game1.character[this.other].cAnim.SetAnimation("slamdance");

                                    // After 6 seconds both are launched upward the way they face,
                                    // and the host returns to STATE_OFF.
                                    if (this.frame > 6f)
                                    {
                                        Game1.character[this.ID].state = 1;
                                        Game1.character[this.ID].cAnim.SetAnimation("fly");
                                        Game1.character[this.ID].traj = new Vector3(
                                            (Game1.character[this.ID].face == 1 ? 1f : -1f) * 300f, 0f,
                                            1500f);
                                        if (other >= 0 && other < 4)
                                        {
                                            Game1.character[this.other].state = 1;
                                            Game1.character[this.other].cAnim.SetAnimation("fly");
                                            Game1.character[this.other].traj = new Vector3(
                                                (Game1.character[this.other].face == 1 ? 1f : -1f) * 300f, 0f,
                                                1500f);
                                            Game1.character[this.other].charTeamup.state = STATE_OFF;

                                            Game1.character[this.ID].ethereal = true;
                                            Game1.character[this.other].ethereal = true;

                                            if (Game1.character[other].controlIdx == -1 && !extra)
                                            {
                                                Game1.character[other].teamupEndSelfDestructMode = true;
                                                Game1.character[other].traj.Y = 1800f;
                                            }
                                        }
                                        this.state = STATE_OFF;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            //if your friend isn't combo active
                            if (this.other >= 0 && this.other < 4)
                            {
                                // The joiner stays active only while the host still points back to
                                // it and the host has not gone to STATE_OFF; an invalid partner
                                // index ends it at once.
                                if (Game1.character[this.other].charTeamup.other != this.ID)
                                    this.state = STATE_OFF;
                                if (Game1.character[this.other].charTeamup.state == STATE_OFF)
                                    this.state = STATE_OFF;
                            }
                            else
                                this.state = STATE_OFF;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Switches to STATE_ACTIVE and restarts frame as the move timer; only the host sets up the
        /// joint pose, so calling order between the two partners does not matter.
        /// </summary>
        internal void FinishInit()
        {
            //transform char
            this.state = STATE_ACTIVE;
            this.frame = 0f;

            if (this.host)
            {
                Game1.character[this.ID].state = 0;

                // The host's player is credited through Host() and the partner's through Join(),
                // on achievement slot 10; each is skipped if it has no player.
                Player player = Game1.gamerPlayerMap.GetPlayer(Game1.character[this.ID]);
                Player player2 = Game1.gamerPlayerMap.GetPlayer(Game1.character[this.other]);
                if (player != null)
                    ((Teamup)(object)player.achievements.achievement[10]).Host();
                if (player2 != null)
                    ((Teamup)(object)player2.achievements.achievement[10]).Join();

                // For defIdx 1, 2 and 3 the host grabs the partner as a rider with matching
                // animations; defIdx 0 and 4 play a sound and start the side-by-side "slamdance"
                // with no grab; other defIdx values get no pose change.
                switch (Game1.character[this.ID].defIdx)
                {
                    case 3:
                        Game1.character[this.ID].grabbing = other;
                        Game1.character[other].grabbedBy = ID;
                        Game1.character[this.ID].cAnim.SetAnimation("hostrun");
                        Game1.character[other].cAnim.SetAnimation("ride");

                        Game1.character[this.ID].ethereal = true;
                        Game1.character[other].ethereal = true;
                        break;
                    case 1:
                        Game1.character[this.ID].grabbing = other;
                        Game1.character[other].grabbedBy = ID;
                        Game1.character[this.ID].cAnim.SetAnimation("beastmorph");
                        Game1.character[other].cAnim.SetAnimation("ride");

                        Game1.character[this.ID].ethereal = true;
                        Game1.character[other].ethereal = true;
                        break;
                    case 2:
                        Game1.character[this.ID].grabbing = other;
                        Game1.character[other].grabbedBy = ID;
                        Game1.character[this.ID].cAnim.SetAnimation("robomorph");
                        Game1.character[other].cAnim.SetAnimation("robotop");

                        Game1.character[this.ID].ethereal = true;
                        Game1.character[other].ethereal = true;
                        break;
                    case 0:
                        sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "yell");
                        Game1.character[this.ID].cAnim.SetAnimation("slamdance");
                        Game1.character[other].cAnim.SetAnimation("slamdance");
                        Game1.character[other].state = 0;
                        Game1.character[this.ID].ethereal = true;
                        Game1.character[other].ethereal = true;
                        break;
                    case 4:
                        sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "scream");
                        Game1.character[this.ID].cAnim.SetAnimation("slamdance");
                        Game1.character[other].cAnim.SetAnimation("slamdance");
                        Game1.character[other].state = 0;
                        Game1.character[this.ID].ethereal = true;
                        Game1.character[other].ethereal = true;
                        break;
                }

                // Both are snapped to the ground height under the host, so the partner lands at
                // the host's level even after arriving higher.
                Game1.character[this.ID].loc.Z = Game1.Map().GetGround(Game1.character[this.ID].loc);
                Game1.character[other].loc.Z = Game1.character[this.ID].loc.Z;
                Game1.character[this.ID].state = 0;
                Game1.character[other].state = 0;
            }
            else
            {
                // The joiner only resets its timer; the host's pose setup covers both characters.
                this.frame = 0f;
            }
        }
        /// <summary>
        /// Draws the team-up prompt under orig: two sprite-14 icons 40 apart with the AnarChi and
        /// Block button images on top.
        /// </summary>
        internal void DrawInterface(Vector2 orig) {
            Vector2 loc = orig + new Vector2(0f, 100f);
            // Shake strength falls with the negative timer: at -0.2 the offset is up to 2 in each
            // direction, reaching 0 at 0.
            if (this.canTeamFrame < 0f) {
                loc += ((0f - this.canTeamFrame) * 10f) * Rand.GetRandomVec2(-1f, 1f, -1f, 1f);
            }
            loc += new Vector2(-32f, -40f);
            // Opacity follows a triangle wave plus 0.5: at 0.25 and 0.75 it is 0.75, at 0.5 it
            // peaks at 1.0, at exactly 0 it is 0.5, and during the opening shake at -0.2 it is
            // 0.7.
            float transpLoc = 0f;
            if (this.canTeamFrame < 0f) {
                transpLoc += 0f - this.canTeamFrame;
            }
            if (this.canTeamFrame > 0f && this.canTeamFrame < 0.5f) {
                transpLoc = this.canTeamFrame;
            }
            if (this.canTeamFrame >= 0.5f) {
                transpLoc = 1f - this.canTeamFrame;
            }
            transpLoc = transpLoc + 0.5f;
            Game1.drawMgr.GetSpritesTexture().Draw(loc + new Vector2(-20f, 0f),
                                               14,
                                               new Vector2(2f, 2f) * 0.35f,
                                               0f,
                                               1f,
                                               1f,
                                               1f,
                                               transpLoc);
            Game1.drawMgr.GetSpritesTexture().Draw(loc + new Vector2(20f, 0f),
                                               14,
                                               new Vector2(2f, 2f) * 0.35f,
                                               0f,
                                               1f,
                                               1f,
                                               1f,
                                               transpLoc);

            // Buttons grow only while the timer is between 0.4 and 0.6, peaking at 0.45 + 0.1 =
            // 0.55 at 0.5.
            float scaleBut = 0.45f;
            if (this.canTeamFrame > 0.4f && this.canTeamFrame < 0.6f) {
                scaleBut += ((this.canTeamFrame >= 0.5f) ? 0.6f - this.canTeamFrame : this.canTeamFrame - 0.4f);
            }


            melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.AnarChi, loc + new Vector2(-20f, 0f), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(64f), scaleBut, SpriteEffects.None, 1f);
            melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.Block, loc + new Vector2(20f, 0f), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(64f), scaleBut, SpriteEffects.None, 1f);

        }

        /// <summary>
        /// Drops both the permission and any phase; it does not release a partner or reset the
        /// character's animation.
        /// </summary>
        internal void Reset()
        {
            this.canTeam = false;
            this.state = STATE_OFF;
        }
        /// <summary>
        /// Called when this character uses its team-up input; does nothing in ring mode. It pairs
        /// with a waiting character if one exists, otherwise it starts waiting.
        /// </summary>
        internal void DoComboMagic(Character c, CharAnim cAnim)
        {
            if (Game1.map.specialModeMgr.IsRingMode())
                return;
            //if someone is doing magic too, then combo mode!!

            //find the char
            int combo = -1;
            // A waiting partner is any other existing character in "hostinit"; when several wait,
            // the highest index wins.
            for (int i = 0; i < 4; i += 1)
            {
                if (i != c.ID && Game1.character[i].exists &&
                    Game1.character[i].cAnim.animName == "hostinit")
                    combo = i;
            }

            //found support
            if (combo > -1)
            {
                // A network client only records the request; pairing here happens on the host or
                // offline, where the waiting character becomes host and the caller becomes the
                // joiner without needing its own canTeam.
                if (netplay.NetSession.IsClient())
                {
                    needsNetSendInit = true;
                    needsNetSendOther = combo;
                }else {
                    if (netplay.NetSession.IsHost())
                    {
                        needsSendHostInit = true;
                        needsSendHostHost = combo;
                        needsSendHostOther = c.ID;
                    }

                    Game1.character[combo].charTeamup.canTeam = false;
                    Game1.character[combo].charTeamup.Init(true, c.ID);
                    Init(false, combo);
                }
            }
            else //no support
            {
                // With nobody waiting, the caller needs canTeam to start waiting in "hostinit".
                if (!canTeam)
                    return;

                cAnim.SetAnimation("hostinit");
                sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "snap");

                //let other players know they should get ready!
                bool alert = false;
                // The caller's team-up tutorial hint is removed, and every other existing
                // character with a player gets the hint; any such player counts as an alert.
                for (int i = 0; i < 4; i += 1)
                {
                    Character temp = Game1.character[i];
                    if (!temp.exists)
                        continue;

                    Player player = Game1.gamerPlayerMap.GetPlayer(temp);
                    if (player != null)
                    {
                        if (i == c.ID)
                            player.tut.KillTeamupHelp();
                        else
                        {
                            player.tut.SetTeamupHelp();
                            alert = true;
                        }
                    }
                }
                // In video-record mode, character 0 starting to wait makes character 1 react at
                // once, and character 1 then finds character 0 in "hostinit" and joins it.
                if (DebugMgr.vidRecordMode && c.ID == 0 &&
                    Game1.character[1].exists)
                    Game1.character[1].charTeamup.DoComboMagic(Game1.character[1], Game1.character[1].cAnim);

                // When another player was alerted, the caller stays waiting with canTeam still
                // true and no partner is spawned.
                if (alert) //don't summon anyone yet
                    return;

                // Past this point no other player is present, so a computer-controlled partner is
                // spawned and the caller's permission is used up.
                c.charTeamup.canTeam = false;

                // The name list per defIdx is chosen by rand; the switches cover 0 to 3, and any
                // other value or defIdx keeps "rex". For example, defIdx 1 with rand 0 gives
                // "charlie".
                int rand = Rand.GetRandomInt(0, 4);
                string name = "rex";
                switch (c.defIdx)
                {
                    case 0:
                        switch (rand)
                        {
                            case 0:
                                name = "lester";
                                break;
                            case 1:
                                name = "tommy";
                                break;
                            case 2:
                                name = "rex";
                                break;
                            case 3:
                                name = "kelly";
                                break;
                        }
                        break;
                    case 1:
                        switch (rand)
                        {
                            case 0:
                                name = "charlie";
                                break;
                            case 1:
                                name = "tommy";
                                break;
                            case 2:
                                name = "rex";
                                break;
                            case 3:
                                name = "kelly";
                                break;
                        }
                        break;
                    case 2:
                        switch (rand)
                        {
                            case 0:
                                name = "lester";
                                break;
                            case 1:
                                name = "charlie";
                                break;
                            case 2:
                                name = "rex";
                                break;
                            case 3:
                                name = "kelly";
                                break;
                        }
                        break;
                    case 3:
                        switch (rand)
                        {
                            case 0:
                                name = "lester";
                                break;
                            case 1:
                                name = "tommy";
                                break;
                            case 2:
                                name = "charlie";
                                break;
                            case 3:
                                name = "kelly";
                                break;
                        }
                        break;
                    case 4:
                        switch (rand)
                        {
                            case 0:
                                name = "lester";
                                break;
                            case 1:
                                name = "tommy";
                                break;
                            case 2:
                                name = "rex";
                                break;
                            case 3:
                                name = "charlie";
                                break;
                        }
                        break;
                }

                //find an empty slot
                for (int i = 0; i < 4; i++)
                {
                    // The first slot with no character that is also not an active gamer slot gets
                    // the partner, placed 600 left of that slot's stored position with control
                    // index -1; it becomes the joiner and the caller the host. If no slot
                    // qualifies, nothing is spawned.
                    if (!Game1.character[i].exists)
                    {
                        bool canBackFill = false;
                        if (Game1.gamerPlayerMap.charID[i].active)
                            canBackFill = true;

                        if (!canBackFill)
                        {
                            Game1.character[i].Init(Game1.character[i].loc + new Vector3(-600, 0f, 0), -1, name, Character.Team.GoodGuys);
                            Game1.character[i].SetDefaultClothes(false);
                            Game1.character[i].charTeamup.canTeam = false;
                            Game1.character[i].charTeamup.Init(false, c.ID);
                            Init(true, i);

                            break;
                        }
                    }
                }
            }
        }
    }
}
