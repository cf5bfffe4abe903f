/*
 * Turns one player's raw stick, trigger and button reads into per-frame action flags. Update runs
 * once a frame: it clears every flag, reads the input port, then derives edge-triggered taps,
 * double-tap sprints and dodges, a timed counter window, a hold-to-charge heavy attack,
 * trigger-modified specials and a two-shoulder defib chord. The stick and trigger values kept at
 * the end of Update drive the next frame's edge checks. The timers also decay by frame time on
 * each call, so Update must be called once per frame for taps and windows to behave.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.character
{
    public class CharKeys
    {
        /// <summary>
        /// These are the counter timer's start value and the length of its live window, in seconds.
        /// COUNTER_WINDOW also sets the heavy-attack hold time that separates a tap from a charge.
        /// </summary>
        private const float COUNTER_MAX = 1.0f;
        private const float COUNTER_WINDOW = 0.25f;

        public bool keyLeft, keyRight, keyUp, keyDown;
        public Vector2 keyMove;

        public bool keySprintLeft, keySprintRight;
        public bool keyDodgeUp, keyDodgeDown;
        public bool keyTapLeft, keyTapRight, keyTapUp, keyTapDown;

        public bool keyAttack;
        public bool keyJump;
        public bool keySpecialX;
        public bool keySpecialY;
        public bool keySpecialA;
        public bool keySpecialB;
        public bool keySpecialTeamup;
        public bool keyStrong;
        public bool keyDebug;
        public bool keyBlock;
        public bool keyMagic;
        public bool keyGrab;
        public bool keyHoldX;
        public bool keyHoldA;
        public bool keyHoldY;
        public bool keyHealth;
        public bool keyMP;
        public bool keyRightFib;
        public bool keyLeftFib;
        public bool keyDefib;
        public bool keyInv;
        public bool keyPhone;
        public bool keyCamPhone;
        public bool keyLevup;
        public bool keyEmail;
        public bool keyWave, keyShrug, keyHooray;
        /// <summary>
        /// Holds the time left to press the other shoulder for a defib, and which shoulder opened
        /// that window.
        /// </summary>
        private float keyDefibwindow;
        private bool keyDefibLeft;

        public bool keyClickLT, keyClickRT;
        public float keyZoom;

        /// <summary>
        /// Holds the previous frame's move stick, look stick and trigger values, used for
        /// threshold-crossing checks.
        /// </summary>
        private Vector2 pls, prs;
        private float plt, prt;
        private bool heavyWasPressed;

        // Counterattack
        private float counterFrame;

        // SUPER DODGE + SPRINT
        private float tapTapLeft;
        private float tapTapRight;
        private float tapTapUp;
        private float tapTapDown;

        public bool keyDPadUp, keyDPadDown, keyDPadLeft, keyDPadRight;

        /// <summary>
        /// Sprint latches are set by a double tap and kept while the direction stays held.
        /// </summary>
        private bool sprintLeft;
        private bool sprintRight;

        /// <summary>
        /// Counts the seconds the heavy button has been held; it is reset on release.
        /// </summary>
        public float chargeVal;
        public bool keyCharge;

        public bool keyTapStrong;

        /// <summary>
        /// Resets every per-frame flag but not the timers, latches or previous-frame values, so
        /// gestures that span several frames survive the clear.
        /// </summary>
        public void Clear()
        {
            keyLeft = false;
            keyRight = false;
            keyUp = false;
            keyDown = false;
            keyMove.X = keyMove.Y = 0;
            keyAttack = false;
            keyJump = false;
            keySpecialX = false;
            keySpecialY = false;
            keySpecialA = false;
            keySpecialB = false;
            keySpecialTeamup = false;
            keyDodgeUp = false;
            keyDodgeDown = false;
            keyCharge = false;
            keyTapStrong = false;
            keyDebug = false;
            keyBlock = false;
            keyGrab = false;
            keyStrong = false;
            keyHoldX = false;
            keyRightFib = false;
            keyLeftFib = false;
            keyDefib = false;
            keyHealth = false;
            keyMP = false;
            keyHoldY = false;
            keyInv = false;
            keySprintLeft = false;
            keySprintRight = false;
            keyTapLeft = false;
            keyTapRight = false;
            keyTapUp = false;
            keyTapDown = false;
            keyHoldA = false;
            keyClickLT = false;
            keyClickRT = false;
            keyMagic = false;
            keyPhone = false;
            keyCamPhone = false;
            keyLevup = false;
            keyEmail = false;
            keyZoom = 0;
            keyDPadLeft = false;
            keyDPadRight = false;
            keyDPadUp = false;
            keyDPadDown = false;
            keyWave = false;
            keyShrug = false;
            keyHooray = false;
        }

        /// <summary>
        /// True only during the first 0.25 s after the block trigger is pulled. counterFrame starts
        /// at 1.0 and counts down, so after 0.1 s it is 0.9 and counts, while after 0.3 s it is 0.7
        /// and does not.
        /// </summary>
        public bool KeyCounter()
        {
            return counterFrame > COUNTER_MAX - COUNTER_WINDOW;
        }

        public void Update(int ID)
        {
            // Last frame's direction state is captured before Clear so that fresh presses can be
            // told from held ones. The sprint latches are copied and cleared, so they survive only
            // if the direction is still held below.
            bool prevLeft = keyLeft, prevRight = keyRight, prevUp = keyUp, prevDown = keyDown;
            bool wasSprintLeft = sprintLeft;
            sprintLeft = false;
            bool wasSprintRight = sprintRight;
            sprintRight = false;

            // These timers decay before the pause check, so they keep running on a paused client
            // even though no input is read.
            if (counterFrame > 0)
                counterFrame -= Game1.frameTime;

            if (tapTapLeft > 0)
                tapTapLeft -= Game1.frameTime;
            if (tapTapRight > 0)
                tapTapRight -= Game1.frameTime;
            if (tapTapUp > 0)
                tapTapUp -= Game1.frameTime;
            if (tapTapDown > 0)
                tapTapDown -= Game1.frameTime;

            Clear();

            // A paused network client gets no input this frame, with every flag already cleared.
            if (GameStateManager.pause && netplay.NetSession.IsClient())
            {
                return;
            }

            if (keyDefibwindow > 0)
            {
                keyDefibwindow -= Game1.frameTime;
            }

            Vector2 rawMove = melvelinPort.GetInputStick(ID, melvelinPort.InputAction.Move);
            Vector2 rawLook = melvelinPort.GetInputStick(ID, melvelinPort.InputAction.Look);

            // Stick Y is negated for keyMove only; the boolean direction flags below use the raw
            // sign, where positive Y means up.
            keyMove = rawMove * new Vector2(1, -1);

            // 0.3 is the dead zone used for both sticks and both triggers throughout.
            if (rawMove.X < -0.3f)
                keyLeft = true;
            if (rawMove.X > 0.3f)
                keyRight = true;
            if (rawMove.Y < -0.3f)
                keyDown = true;
            if (rawMove.Y > 0.3f)
                keyUp = true;

            // Taps fire only on the frame the stick crosses the dead zone, judged against last
            // frame's stick.
            if (rawMove.X < -0.3f && pls.X >= -0.3f)
                keyTapLeft = true;
            if (rawMove.X > 0.3f && pls.X <= 0.3f)
                keyTapRight = true;
            if (rawMove.Y < -0.3f && pls.Y >= -0.3f)
                keyTapDown = true;
            if (rawMove.Y > 0.3f && pls.Y <= 0.3f)
                keyTapUp = true;

            float lt = melvelinPort.GetInputAnalog(ID, melvelinPort.InputAction.Block);
            float rt = melvelinPort.GetInputAnalog(ID, melvelinPort.InputAction.AnarChi);

            // Zoom follows whichever trigger is pressed further.
            keyZoom = (lt > rt) ? lt : rt;

            // The first press of a direction opens a 0.4 s tap window, and a second press while it
            // is still open latches a sprint. Up and down work the same way but give a one-frame
            // dodge instead.
            if (keyLeft && !prevLeft)
            {
                if (tapTapLeft > 0)
                {
                    sprintLeft = true;
                }
                else
                {
                    tapTapLeft = 0.4f;
                }
            }
            if (keyRight && !prevRight)
            {
                if (tapTapRight > 0)
                {
                    sprintRight = true;
                }
                else
                {
                    tapTapRight = 0.4f;
                }
            }

            if (keyUp && !prevUp)
            {
                if (tapTapUp > 0)
                {
                    keyDodgeUp = true;
                }
                else
                {
                    tapTapUp = 0.4f;
                }
            }
            if (keyDown && !prevDown)
            {
                if (tapTapDown > 0)
                {
                    keyDodgeDown = true;
                }
                else
                {
                    tapTapDown = 0.4f;
                }
            }

            // A sprint stays latched for as long as the direction is held and ends on release.
            if (keyLeft)
            {
                if (wasSprintLeft) sprintLeft = true;
                if (sprintLeft) keySprintLeft = true;
            }
            if (keyRight)
            {
                if (wasSprintRight) sprintRight = true;
                if (sprintRight) keySprintRight = true;
            }

            if (lt > 0.3f)
            {
                keyBlock = true;
                // The counter window starts only when the trigger crosses the dead zone and no
                // earlier window is still running.
                if (plt <= 0.3f && counterFrame <= 0)
                {
                    counterFrame = COUNTER_MAX;
                }
            }
            else
            {
                // Phone, camera, email and level-up clicks are ignored while block is held. The
                // matching D-pad hold flags below are set either way.
                if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.NotTwitter))
                {
                    keyPhone = true;
                }
                if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.Camera))
                {
                    keyCamPhone = true;
                }
                if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.Email))
                {
                    keyEmail = true;
                }
                if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.Releveler))
                {
                    keyLevup = true;
                }
            }
            if (melvelinPort.GetInputDigital(ID, melvelinPort.InputAction.Releveler))
            {
                keyDPadLeft = true;
            }
            if (melvelinPort.GetInputDigital(ID, melvelinPort.InputAction.Email))
            {
                keyDPadRight = true;
            }
            if (melvelinPort.GetInputDigital(ID, melvelinPort.InputAction.NotTwitter))
            {
                keyDPadUp = true;
            }
            if (melvelinPort.GetInputDigital(ID, melvelinPort.InputAction.Camera))
            {
                keyDPadDown = true;
            }
            if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.NormalAttack))
            {
                keyAttack = true;
            }
            if (melvelinPort.GetInputDigital(ID, melvelinPort.InputAction.NormalAttack))
            {
                keyHoldX = true;
            }
            if (melvelinPort.GetInputDigital(ID, melvelinPort.InputAction.JumpAccept))
            {
                keyHoldA = true;
            }

            // For example, holding for 0.3 s sets keyCharge on each frame from 0.25 s onward.
            // Releasing after 0.1 s sets keyTapStrong on the release frame, since heavyWasPressed
            // holds last frame's state.
            bool heavy = melvelinPort.GetInputDigital(ID, melvelinPort.InputAction.HeavyAttack);
            if (heavy)
            {
                keyHoldY = true;
                chargeVal += Game1.frameTime;
                if (chargeVal >= COUNTER_WINDOW)
                    keyCharge = true;
            }
            else
            {
                if (chargeVal < COUNTER_WINDOW && heavyWasPressed)
                    keyTapStrong = true;
                chargeVal = 0;
            }

            if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.JumpAccept))
            {
                keyJump = true;
            }
            if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.Inventory))
            {
                // With stepping enabled in the debug manager, the inventory button toggles
                // stepping instead of opening the inventory.
                if (debug.DebugMgr.stepEnabled) debug.DebugMgr.stepping = !debug.DebugMgr.stepping;
                else keyInv = true;
            }
            if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.UseHealthItem))
            {
                keyHealth = true;
            }
            if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.UseCooldownItem))
            {
                keyMP = true;
            }
            if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.HeavyAttack))
            {
                keyStrong = true;
            }
            if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.GrabCancel))
            {
                keyGrab = true;
            }
            if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.DefibRight))
            {
                // The emote depends on the look stick at the moment of the click: up waves, down
                // shrugs, either side cheers, and centred gives none. The same click also feeds
                // the defib check below.
                if (rawLook.Y > 0.5f)
                    keyWave = true;
                else if (rawLook.Y < -0.5f)
                    keyShrug = true;
                else if (rawLook.X > 0.5f || rawLook.X < -0.5f)
                    keyHooray = true;
            }

            // Holding the right trigger turns each face-button click into its special and clears
            // the plain action, so the two never fire together.
            if (rt > 0.3f)
            {
                if (keyAttack)
                {
                    keySpecialX = true;
                    keyAttack = false;
                }
                if (keyStrong)
                {
                    keySpecialY = true;
                    keyStrong = false;
                }
                if (keyJump)
                {
                    keySpecialA = true;
                    keyJump = false;
                }
                if (keyGrab)
                {
                    keySpecialB = true;
                    keyGrab = false;
                }
            }

            // Both triggers held at once set the team-up key and cancel block.
            if (rt > 0.3f && lt > 0.3f)
            {
                keySpecialTeamup = true;
                keyBlock = false;
            }

            IniParser.FileIniDataParser fileIniData = new IniParser.FileIniDataParser();
            // The configuration file is read on every Update. bool.Parse throws unless the
            // PaxDemoMode value parses as a boolean.
            IniParser.Model.IniData data = fileIniData.ReadFile("Revamp_Configuration.ini");

            if (bool.Parse(data["Gameplay"]["PaxDemoMode"]) && keyBlock && melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.DefibLeft))
            {
                keyDebug = true;
            }

            // A defib needs both shoulders within 0.1 s. The first click opens the window and
            // records its side, and only a click on the other side inside that window sets
            // keyDefib. Pressing the same side again restarts the window instead.
            if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.DefibLeft))
            {
                if (keyDefibwindow > 0 && !keyDefibLeft)
                {
                    keyDefib = true;
                }
                else
                {
                    keyDefibwindow = 0.1f;
                    keyDefibLeft = true;
                }
            }
            if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.DefibRight))
            {
                if (keyDefibwindow > 0 && keyDefibLeft)
                {
                    keyDefib = true;
                }
                else
                {
                    keyDefibwindow = 0.1f;
                    keyDefibLeft = false;
                }
            }
            // The fib keys come from the two sticks being pushed in opposite vertical directions.
            if (rawMove.Y > 0.3f && rawLook.Y < -0.3f)
            {
                keyLeftFib = true;
            }
            if (rawMove.Y < -0.3f && rawLook.Y > 0.3f)
            {
                keyRightFib = true;
            }
            if (lt > 0.3f && plt <= 0.3f)
            {
                keyClickLT = true;
            }
            if (rt > 0.3f && prt <= 0.3f)
            {
                keyClickRT = true;
            }
            if (rt > 0.3f)
                keyMagic = true;
            // Special modes can switch off sprint, dodge and plain jump after they are derived.
            // keySpecialA, already taken from the jump click, is left as it is.
            if (Game1.map.specialModeMgr.GetNoSprintOrJump())
            {
                keyDodgeUp = false;
                keyDodgeDown = false;
                keySprintLeft = false;
                keySprintRight = false;
                keyJump = false;
            }

            // These are saved last so that next frame's tap, trigger-click, counter and tap-strong
            // checks compare against this frame.
            pls = rawMove;
            prs = rawLook;
            plt = lt;
            prt = rt;
            heavyWasPressed = heavy;
        }
    }
}
