/*
 * Lists each mouse-bindable action with its current button and lets the player rebind it by
 * selecting the row and then clicking a mouse button. Select enters a binding state by setting
 * bindingActive and moveLocked and showing a placeholder label. Update then watches Mouse.GetState
 * for a newly pressed button, stores it with melvelinPort.BindMouse, and relabels the rebound row
 * and any row reported back by BindMouse. justBound keeps the end of a binding alive for one extra
 * frame so the same click is not also handled as accept. Reset restores the default bindings and
 * rebuilds the rows, while Back and cancel transition to page 1.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using CharlieWin.xdktools;
using CharlieWin.sfx;
using Microsoft.Xna.Framework.Input;

namespace CharlieWin.menu.levels
{
    /// <summary>
    /// Screen for rebinding mouse buttons to actions. Item constants up to DEFIBRIGHT are cast
    /// straight to melvelinPort.InputAction and also used as item indices, so their order must
    /// match both the enum and RefreshItems.
    /// </summary>
    public class MouseControls : MenuLevel
    {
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
        public const int RESETCONTROLS = 16;
        public const int BACK = 17;

        /// <summary>
        /// Index of the row and action being rebound, or -1 when no binding is in progress.
        /// </summary>
        private int bindingActive;
        /// <summary>
        /// Mouse state from the last frame without a new press. A button counts only on a
        /// Released-to-Pressed change against it, so a button already held when binding starts must
        /// be released and pressed again.
        /// </summary>
        MouseState prevMState;

        /// <summary>
        /// Set on the frame a binding completes and cleared at the start of the next Update; while
        /// set, Select and Cancel do nothing.
        /// </summary>
        private bool justBound;

        public MouseControls()
        {
            RefreshItems();
            bindingActive = -1;
            justBound = false;
            title = new System.Text.StringBuilder( CharlieText.controls );

            showTitle = true;

            off = new Vector2( -50f, 350f );
        }

        /// <summary>
        /// Rebuilds the labels so the rows show the current bindings.
        /// </summary>
        public void Init()
        {
            RefreshItems();
        }

        /// <summary>
        /// Labels take the form name, colon, button. Rebinding later keeps the text before the
        /// first ':' as the name, so these names must not contain a colon of their own. The last
        /// two rows have no colon and are never rebound, because Select handles them first.
        /// </summary>
        private void RefreshItems()
        {
            List<MenuItem> items = new List<MenuItem>();

            items.Add( new MenuItem( JUMPACCEPT, CharlieText.pc_jumpaccept + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.JumpAccept ) ) );
            items.Add( new MenuItem( GRABCANCEL, CharlieText.pc_grabcancel + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.GrabCancel ) ) );
            items.Add( new MenuItem( NORMALATTACK, CharlieText.pc_normalattack + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.NormalAttack ) ) );
            items.Add( new MenuItem( HEAVYATTACK, CharlieText.pc_heavyattack + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.HeavyAttack ) ) );
            items.Add( new MenuItem( USEHEALTHITEM, CharlieText.pc_healthitem + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.UseHealthItem ) ) );
            items.Add( new MenuItem( USECOOLDOWNITEM, CharlieText.pc_cooldownitem + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.UseCooldownItem ) ) );
            items.Add( new MenuItem( ANARCHI, "Anar-Chi: " + melvelinPort.GetMouseString( melvelinPort.InputAction.AnarChi ) ) );
            items.Add( new MenuItem( BLOCK, CharlieText.pc_block + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.Block ) ) );
            items.Add( new MenuItem( INVENTORY, CharlieText.pc_inventory + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.Inventory ) ) );
            items.Add( new MenuItem( PAUSECONFIRM, CharlieText.pc_pauseconfirm + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.PauseConfirm ) ) );
            items.Add( new MenuItem( NOTTWITTER, "Squ.iddl.us: " + melvelinPort.GetMouseString( melvelinPort.InputAction.NotTwitter ) ) );
            items.Add( new MenuItem( RELEVELER, CharlieText.releveler + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.Releveler ) ) );
            items.Add( new MenuItem( EMAIL, CharlieText.pc_email + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.Email ) ) );
            items.Add( new MenuItem( CAMERA, CharlieText.pc_camera + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.Camera ) ) );
            items.Add( new MenuItem( DEFIBLEFT, CharlieText.pc_defibleft + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.DefibLeft ) ) );
            items.Add( new MenuItem( DEFIBRIGHT, CharlieText.pc_defibright + ": " + melvelinPort.GetMouseString( melvelinPort.InputAction.DefibRight ) ) );
            items.Add( new MenuItem( RESETCONTROLS, CharlieText.pc_resettodefaults ) );
            items.Add( new MenuItem( BACK, CharlieText.back ) );

            item = items.ToArray();
        }

        /// <summary>
        /// No accept hint on this page: back takes the first slot, and trial unlock takes the next.
        /// </summary>
        public override void DrawBottomRightButtons()
        {
            BottomRightMessage.DrawButton( BottomRightMessage.Button.B, BottomRightMessage.Msg.Back, 0 );

            if ( GuideStuff.GetTrial() )
            {
                BottomRightMessage.DrawButton( BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 1 );
            }
        }


        public override void Update( int ID )
        {
            // Reaching this on the following frame restores list movement that was locked while
            // binding.
            if ( justBound ) //For mouse because there's no keyboard check
            {
                justBound = false;
                moveLocked = false;
            }

            if ( bindingActive >= 0 )
            {
                // Only the first newly pressed button is taken, checked in the order left, right,
                // middle, X1, X2.
                MouseState mState = Mouse.GetState();

                int? buttonPress = null;

                if ( mState.LeftButton == ButtonState.Pressed &&
                    prevMState.LeftButton == ButtonState.Released)
                {
                    buttonPress = 0; // MOUSE1
                }
                else if ( mState.RightButton == ButtonState.Pressed &&
                    prevMState.RightButton == ButtonState.Released)
                {
                    buttonPress = 1; // MOUSE2
                }
                else if ( mState.MiddleButton == ButtonState.Pressed &&
                    prevMState.MiddleButton == ButtonState.Released)
                {
                    buttonPress = 2; // MOUSE3
                }
                else if ( mState.XButton1 == ButtonState.Pressed &&
                    prevMState.XButton1 == ButtonState.Released)
                {
                    buttonPress = 3; // MOUSE4
                }
                else if ( mState.XButton2 == ButtonState.Pressed &&
                    prevMState.XButton2 == ButtonState.Released)
                {
                    buttonPress = 4; // MOUSE5
                }
                if ( buttonPress.HasValue)
                {
                    // A non-negative return value is used as the index of another row and action
                    // to relabel.
                    int prevVal = melvelinPort.BindMouse( (melvelinPort.InputAction)bindingActive, buttonPress.Value );

                    // Keeps the text before the first ':' and appends the new button name.
                    string temp = item[bindingActive].str[0].ToString();
                    item[bindingActive] = new MenuItem( bindingActive, temp.Substring( 0, temp.IndexOf( ":" ) ) + ": " + melvelinPort.GetMouseString( (melvelinPort.InputAction)bindingActive ) );

                    if ( prevVal >= 0 )
                    {
                        temp = item[prevVal].str[0].ToString();
                        item[prevVal] = new MenuItem( prevVal, temp.Substring( 0, temp.IndexOf( ":" ) ) + ": " + melvelinPort.GetMouseString( (melvelinPort.InputAction)prevVal ) );

                        // A hit sound marks that another action's label changed, unless that
                        // action is JumpAccept.
                        if ( prevVal != (int)melvelinPort.InputAction.JumpAccept )
                        {
                            Sound.PlaySnd( Sound.Category.FX, ("hit") );
                        }
                    }

                    // Binding ends; justBound stops the base Update below from handling this same
                    // click as accept or back.
                    bindingActive = -1;
                    justBound = true;
                }
                else
                {
                    // prevMState advances only while no new press has been found.
                    prevMState = mState;
                }
            }

            // The base Update runs even while binding; moveLocked blocks movement there, and the
            // checks in Select and Cancel block accept and back.
            base.Update( ID );
        }

        /// <summary>
        /// Ignored while binding is in progress and on the frame a binding ends.
        /// </summary>
        public override void Select( int o )
        {
            if ( !moveLocked && !justBound )
            {
                if ( selected == BACK )
                {
                    Game1.menu.DoLevelTrans( 1 );
                    base.Select( o );
                }
                else if ( selected ==  RESETCONTROLS )
                {
                    melvelinPort.ResetMouseControls();
                    RefreshItems();
                    base.Select( o );
                }
                else
                {
                    // Any other row starts binding. Its index doubles as the InputAction value,
                    // the label shows ??? with the old button in brackets, and moveLocked holds
                    // the selection on this row.
                    bindingActive = selected;

                    // Snapshot taken so the button that selected this row is not bound straight
                    // away.
                    prevMState = Mouse.GetState();

                    string temp = item[bindingActive].str[0].ToString();
                    item[bindingActive] = new MenuItem( bindingActive, temp.Substring( 0, temp.IndexOf( ":" ) ) + ": ??? (" + melvelinPort.GetMouseString( (melvelinPort.InputAction)bindingActive ) + ")" );

                    moveLocked = true;
                }
            }
        }

        /// <summary>
        /// Goes back to page 1 unless a binding is in progress or has just finished.
        /// </summary>
        public override void Cancel( int o )
        {
            if ( !moveLocked && !justBound )
            {
                Game1.menu.DoLevelTrans( 1 );
                base.Cancel( o );
            }
        }
    }
}
