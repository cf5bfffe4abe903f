/*
 * Lists each rebindable input action with its current binding and lets the main player rebind one:
 * select it, then press a new key or pad button. RefreshItems builds the list from melvelinPort
 * and adds the eight move and look actions only when the keyboard owns input. Select puts the
 * level into a listening state. Update then watches for a fresh press, hands it to melvelinPort
 * and relabels the affected items. The moveLocked and justBound flags stop the presses that start
 * or finish a binding from also driving the menu. Reset restores the device defaults, and Back
 * returns to level 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using Microsoft.Xna.Framework;
using CharlieWin.sfx;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CharlieWin.xdktools;

namespace CharlieWin.menu.levels
{
    public class Controls : MenuLevel
    {
        /// <summary>
        /// Each constant is an item ID and, through the (InputAction) casts below, the action it
        /// rebinds. Values 0 to 23 must match melvelinPort.InputAction's numbering. They also serve
        /// as item indices, because item[bindingActive] is read using the selected index.
        /// </summary>
        public const int JUMPACCEPT = 0;
        public const int GRABCANCEL = 1;
        public const int NORMALATTACK = 2;
        public const int HEAVYATTACK = 3;
        public const int USEHEALTHITEM = 4;
        public const int USECOOLDOWNITEM = 5;
        public const int ANARCHI = 6;
        public const int BLOCK = 7;
        public const int INVENTORY = 8;
        public const int PAUSECONFIRM = 9;
        public const int NOTTWITTER = 10;
        public const int RELEVELER = 11;
        public const int EMAIL = 12;
        public const int CAMERA = 13;
        public const int DEFIBLEFT = 14;
        public const int DEFIBRIGHT = 15;
        public const int MOVE_UP = 16;
        public const int MOVE_DOWN = 17;
        public const int MOVE_LEFT = 18;
        public const int MOVE_RIGHT = 19;
        public const int LOOK_UP = 20;
        public const int LOOK_DOWN = 21;
        public const int LOOK_LEFT = 22;
        public const int LOOK_RIGHT = 23;
        /// <summary>
        /// When the keyboard does not own input the eight move/look items are left out, so Reset
        /// and Back sit at indices 16 and 17 instead of 24 and 25. Select finds them at those
        /// shifted positions by comparing against MOVE_UP and MOVE_DOWN.
        /// </summary>
        public const int RESETCONTROLS = 24;
        public const int BACK = 25;

        /// <summary>
        /// Pad polled while listening, taken from Game1.mainPlayerIndex when listening starts.
        /// </summary>
        private PlayerIndex activePlayer;
        /// <summary>
        /// Index of the item, and of the action, waiting for a new binding; -1 when not listening.
        /// </summary>
        private int bindingActive;
        /// <summary>
        /// Snapshots from the previous poll. A key or button counts only if it was not already down
        /// here, so a press held when listening began is ignored. Select sets both snapshots
        /// afresh, and Update advances them only on polls that bind nothing.
        /// </summary>
        private GamePadState prevGPState;
        private KeyboardState prevKBState;
        /// <summary>
        /// True only from a completed binding until the start of the next Update. Select and Cancel
        /// do nothing while it is set.
        /// </summary>
        private bool justBound;
        /// <summary>
        /// keyboardBind picks which device is listened to for the current binding.
        /// </summary>
        private bool keyboardBind, keyboardMode;

        public Controls()
        {
            RefreshItems();
            bindingActive = -1;
            justBound = false;
            title = new StringBuilder(CharlieText.controls);
            showTitle = true;
            off = new Vector2(-50, 350);
        }

        public void Init()
        {
            // Rebuilds the labels on entry so they show current bindings and the item set for
            // whichever device owns input now.
            RefreshItems();
        }

        void RefreshItems()
        {
            // The order of the Add calls fixes each item's index, which must equal its ID so that
            // the relabelling in Update and Select touches the right entry.
            List<MenuItem> controlItems = new List<MenuItem>();

            controlItems.Add(new MenuItem(JUMPACCEPT, CharlieText.pc_jumpaccept + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.JumpAccept)));
            controlItems.Add(new MenuItem(GRABCANCEL, CharlieText.pc_grabcancel + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.GrabCancel)));
            controlItems.Add(new MenuItem(NORMALATTACK, CharlieText.pc_normalattack + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.NormalAttack)));
            controlItems.Add(new MenuItem(HEAVYATTACK, CharlieText.pc_heavyattack + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.HeavyAttack)));
            controlItems.Add(new MenuItem(USEHEALTHITEM, CharlieText.pc_healthitem + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.UseHealthItem)));
            controlItems.Add(new MenuItem(USECOOLDOWNITEM, CharlieText.pc_cooldownitem + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.UseCooldownItem)));
            controlItems.Add(new MenuItem(ANARCHI, "Anar-Chi: " + 
                melvelinPort.GetButtonString(melvelinPort.InputAction.AnarChi)));
            controlItems.Add(new MenuItem(BLOCK, CharlieText.pc_block + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.Block)));
            controlItems.Add(new MenuItem(INVENTORY, CharlieText.pc_inventory + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.Inventory)));
            controlItems.Add(new MenuItem(PAUSECONFIRM, CharlieText.pc_pauseconfirm + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.PauseConfirm)));
            controlItems.Add(new MenuItem(NOTTWITTER, "Squ.iddl.us: " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.NotTwitter)));
            controlItems.Add(new MenuItem(RELEVELER, CharlieText.releveler + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.Releveler)));
            controlItems.Add(new MenuItem(EMAIL, CharlieText.pc_email + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.Email)));
            controlItems.Add(new MenuItem(CAMERA, CharlieText.pc_camera + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.Camera)));
            controlItems.Add(new MenuItem(DEFIBLEFT, CharlieText.pc_defibleft + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.DefibLeft)));
            controlItems.Add(new MenuItem(DEFIBRIGHT, CharlieText.pc_defibright + ": " +
                melvelinPort.GetButtonString(melvelinPort.InputAction.DefibRight)));

            // Move and look actions are listed, and so rebindable here, only when the keyboard
            // owns input.
            if (melvelinPort.OwnerIsKeyboard())
            {
                controlItems.Add(new MenuItem(MOVE_UP, CharlieText.pc_moveup + ": " +
                    melvelinPort.GetButtonString(melvelinPort.InputAction.Move_UP)));
                controlItems.Add(new MenuItem(MOVE_DOWN, CharlieText.pc_movedown + ": " +
                    melvelinPort.GetButtonString(melvelinPort.InputAction.Move_DOWN)));
                controlItems.Add(new MenuItem(MOVE_LEFT, CharlieText.pc_moveleft + ": " +
                    melvelinPort.GetButtonString(melvelinPort.InputAction.Move_LEFT)));
                controlItems.Add(new MenuItem(MOVE_RIGHT, CharlieText.pc_moveright + ": " +
                    melvelinPort.GetButtonString(melvelinPort.InputAction.Move_RIGHT)));
                controlItems.Add(new MenuItem(LOOK_UP, CharlieText.pc_lookup + ": " +
                    melvelinPort.GetButtonString(melvelinPort.InputAction.Look_UP)));
                controlItems.Add(new MenuItem(LOOK_DOWN, CharlieText.pc_lookdown + ": " +
                    melvelinPort.GetButtonString(melvelinPort.InputAction.Look_DOWN)));
                controlItems.Add(new MenuItem(LOOK_LEFT, CharlieText.pc_lookleft + ": " +
                    melvelinPort.GetButtonString(melvelinPort.InputAction.Look_LEFT)));
                controlItems.Add(new MenuItem(LOOK_RIGHT, CharlieText.pc_lookright + ": " +
                    melvelinPort.GetButtonString(melvelinPort.InputAction.Look_RIGHT)));
            }

            // Reset and Back have no colon in their text, which works only because those two items
            // are never relabelled.
            controlItems.Add(new MenuItem(RESETCONTROLS, CharlieText.pc_resettodefaults));
            controlItems.Add(new MenuItem(BACK, CharlieText.back));
            item = controlItems.ToArray();
        }

        public override void DrawBottomRightButtons()
        {
            BottomRightMessage.DrawButton(BottomRightMessage.Button.B,
                BottomRightMessage.Msg.Back, (int)BottomRightMessage.position.left);

            if (GuideStuff.GetTrial())
            {
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X,
                    BottomRightMessage.Msg.UnlockFullGame, (int)BottomRightMessage.position.middle);
            }
        }

        public override void Update(int ID)
        {
            // Clears the guard left by a binding completed on the previous Update. moveLocked, set
            // by Select while listening, is released too, so menu navigation resumes.
            if (justBound)
            {
                justBound = false;
                moveLocked = false;
            }

            if (bindingActive >= 0)
            {
                if (keyboardBind)
                {
                    KeyboardState currKBState = Keyboard.GetState();
                    Keys? newKeyBind = null;
                    Keys[] prevKeys = prevKBState.GetPressedKeys();
                    Keys[] currKeys = currKBState.GetPressedKeys();

                    // A binding is taken only when more keys are down than in the previous
                    // snapshot, and the key bound is the last entry of the current list. Example:
                    // prev holds Enter, still held from selecting, and the player adds Z. The list
                    // grows from one key to two, and whichever key ends it is bound. Releasing
                    // Enter alone shrinks the list and binds nothing.
                    if (currKeys.Length > prevKeys.Length)
                    {
                        newKeyBind = currKeys[currKeys.Length - 1];
                    }

                    if (newKeyBind.HasValue)
                    {
                        // A non-negative return names a second action whose binding changed as a
                        // side effect; its label is rebuilt below as well.
                        int extrabind = melvelinPort.BindKey(
                            (melvelinPort.InputAction)bindingActive, newKeyBind.Value);
                        string temp;
                        // The relabel keeps the text before the first colon and appends the new
                        // binding. A label with no colon makes IndexOf return -1 and Substring
                        // throw, and a name that itself contains a colon is cut at that colon.
                        temp = item[bindingActive].str[0].ToString();
                        item[bindingActive] = new MenuItem(bindingActive,
                            temp.Substring(0, temp.IndexOf(":")) + ": " +
                            melvelinPort.GetButtonString((melvelinPort.InputAction)bindingActive));

                        if (extrabind >= 0)
                        {
                            temp = item[extrabind].str[0].ToString();
                            item[extrabind] = new MenuItem(extrabind,
                                temp.Substring(0, temp.IndexOf(":")) + ": " +
                                melvelinPort.GetButtonString((melvelinPort.InputAction)extrabind));
                            // The hit sound plays when the other affected action is anything but
                            // Jump/Accept.
                            if (extrabind != JUMPACCEPT)
                                Sound.PlaySnd(Sound.Category.FX, "hit");
                        }

                        // Listening ends here. justBound then stays set until the next Update, so
                        // Select and Cancel ignore input for the rest of this call, including
                        // base.Update below.
                        bindingActive = -1;
                        justBound = true;
                    }
                    else
                    {
                        // Nothing new was pressed, so this poll becomes the baseline and released
                        // keys lower the count before the next comparison.
                        prevKBState = currKBState;
                    }
                }
                else
                {
                    GamePadState currGPState = GamePad.GetState(activePlayer);
                    Buttons? newButtonBind = null;

                    // Buttons are tested in a fixed order, and only the first one newly pressed
                    // this poll is bound. Triggers are read through their Buttons values;
                    // thumbstick directions are not tested.
                    if (currGPState.IsButtonDown(Buttons.A) && prevGPState.IsButtonUp(Buttons.A))
                    {
                        newButtonBind = Buttons.A;
                    }
                    else if (currGPState.IsButtonDown(Buttons.B) && prevGPState.IsButtonUp(Buttons.B))
                    {
                        newButtonBind = Buttons.B;
                    }
                    else if (currGPState.IsButtonDown(Buttons.X) && prevGPState.IsButtonUp(Buttons.X))
                    {
                        newButtonBind = Buttons.X;
                    }
                    else if (currGPState.IsButtonDown(Buttons.Y) && prevGPState.IsButtonUp(Buttons.Y))
                    {
                        newButtonBind = Buttons.Y;
                    }
                    else if (currGPState.IsButtonDown(Buttons.LeftShoulder) && prevGPState.IsButtonUp(Buttons.LeftShoulder))
                    {
                        newButtonBind = Buttons.LeftShoulder;
                    }
                    else if (currGPState.IsButtonDown(Buttons.RightShoulder) && prevGPState.IsButtonUp(Buttons.RightShoulder))
                    {
                        newButtonBind = Buttons.RightShoulder;
                    }
                    else if (currGPState.IsButtonDown(Buttons.LeftTrigger) && prevGPState.IsButtonUp(Buttons.LeftTrigger))
                    {
                        newButtonBind = Buttons.LeftTrigger;
                    }
                    else if (currGPState.IsButtonDown(Buttons.RightTrigger) && prevGPState.IsButtonUp(Buttons.RightTrigger))
                    {
                        newButtonBind = Buttons.RightTrigger;
                    }
                    else if (currGPState.IsButtonDown(Buttons.Back) && prevGPState.IsButtonUp(Buttons.Back))
                    {
                        newButtonBind = Buttons.Back;
                    }
                    else if (currGPState.IsButtonDown(Buttons.Start) && prevGPState.IsButtonUp(Buttons.Start))
                    {
                        newButtonBind = Buttons.Start;
                    }
                    else if (currGPState.IsButtonDown(Buttons.DPadUp) && prevGPState.IsButtonUp(Buttons.DPadUp))
                    {
                        newButtonBind = Buttons.DPadUp;
                    }
                    else if (currGPState.IsButtonDown(Buttons.DPadDown) && prevGPState.IsButtonUp(Buttons.DPadDown))
                    {
                        newButtonBind = Buttons.DPadDown;
                    }
                    else if (currGPState.IsButtonDown(Buttons.DPadLeft) && prevGPState.IsButtonUp(Buttons.DPadLeft))
                    {
                        newButtonBind = Buttons.DPadLeft;
                    }
                    else if (currGPState.IsButtonDown(Buttons.DPadRight) && prevGPState.IsButtonUp(Buttons.DPadRight))
                    {
                        newButtonBind = Buttons.DPadRight;
                    }
                    else if (currGPState.IsButtonDown(Buttons.LeftStick) && prevGPState.IsButtonUp(Buttons.LeftStick))
                    {
                        newButtonBind = Buttons.LeftStick;
                    }
                    else if (currGPState.IsButtonDown(Buttons.RightStick) && prevGPState.IsButtonUp(Buttons.RightStick))
                    {
                        newButtonBind = Buttons.RightStick;
                    }

                    if (newButtonBind.HasValue)
                    {
                        // Same relabelling and second-action handling as the keyboard branch.
                        int extrabind = melvelinPort.BindButton(
                            (melvelinPort.InputAction)bindingActive, newButtonBind.Value);
                        string temp;
                        temp = item[bindingActive].str[0].ToString();
                        item[bindingActive] = new MenuItem(bindingActive,
                            temp.Substring(0, temp.IndexOf(":")) + ": " +
                            melvelinPort.GetButtonString((melvelinPort.InputAction)bindingActive));

                        if (extrabind >= 0)
                        {
                            temp = item[extrabind].str[0].ToString();
                            item[extrabind] = new MenuItem(extrabind,
                                temp.Substring(0, temp.IndexOf(":")) + ": " +
                                melvelinPort.GetButtonString((melvelinPort.InputAction)extrabind));
                            if (extrabind != JUMPACCEPT)
                                Sound.PlaySnd(Sound.Category.FX, "hit");
                        }

                        bindingActive = -1;
                        justBound = true;
                    }
                    else
                    {
                        // The baseline advances only when nothing bound, so a button held since
                        // Select stays ignored until it is released and pressed again.
                        prevGPState = currGPState;
                    }
                }
            }

            base.Update(ID);
        }

        public override void Select(int o)
        {
            // Ignored while listening for a binding and until the Update after one completes.
            if (moveLocked || justBound) return;

            // With a non-keyboard owner, index 17 (MOVE_DOWN's value) holds Back, because the
            // move/look items are absent.
            if (selected == BACK ||
                (!melvelinPort.OwnerIsKeyboard() && selected == MOVE_DOWN))
            {
                Game1.menu.DoLevelTrans(1);
                base.Select(o);
            }

            else if (selected == RESETCONTROLS ||
                (!melvelinPort.OwnerIsKeyboard() && selected == MOVE_UP))
            {
                // With a non-keyboard owner, index 16 holds Reset. Only the defaults of the device
                // that owns input are restored, then the whole list is rebuilt so every label
                // shows the restored bindings.
                if (melvelinPort.OwnerIsKeyboard())
                {
                    melvelinPort.ResetKeyboardControls();
                }
                else
                {
                    melvelinPort.ResetGamePadControls();
                }
                RefreshItems();

                base.Select(o);
            }
            else
            {
                // Any other item starts listening. bindingActive takes the selected index and both
                // devices' states are captured as baselines. The keyboard is used for this binding
                // only when the main player's pad is not connected.
                bindingActive = selected;
                activePlayer = (PlayerIndex)Game1.mainPlayerIndex;
                prevGPState = GamePad.GetState(activePlayer);
                prevKBState = Keyboard.GetState();
                keyboardBind = !prevGPState.IsConnected;

                string temp;
                temp = item[bindingActive].str[0].ToString();
                // The label reads "Name: ??? (old binding)" until a new key or button arrives.
                item[bindingActive] = new MenuItem(bindingActive,
                    temp.Substring(0, temp.IndexOf(":")) + ": ??? (" +
                    melvelinPort.GetButtonString((melvelinPort.InputAction)bindingActive) + ")");
                // moveLocked stays set until Update completes a binding, and Select and Cancel do
                // nothing meanwhile.
                moveLocked = true;
            }
        }

        public override void Cancel(int o)
        {
            // Leaves to level 1 only when neither listening nor just bound, so a back key pressed
            // as a new binding does not also leave the menu.
            if (!moveLocked && !justBound)
            {
                Game1.menu.DoLevelTrans(1);
                base.Cancel(o);
            }
        }
    }
}
