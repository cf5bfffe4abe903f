/*
 * Base behaviour for one page of the menu. It holds the page's items and current selection, and
 * its per-frame Update reads input for the current page. Update moves the selection and routes
 * accept, locked-accept and cancel presses to the virtual Select, LockedSelect and Cancel hooks
 * that subclasses override. Update also eases the scroll offset toward the selected row, animates
 * each item's sel highlight value, and sets alpha from the menu's transition mode and frame. Draw
 * lays the items out as a vertical list that fades rows by their distance from the scroll
 * position. It records selectedScroll for the next Update and registers each row's hit area with
 * melvelinPort for the mouse. When leaderboard is set, both input and drawing go to Game1.leader
 * instead of the item list.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.text;
using Microsoft.Xna.Framework.Input;
using CharlieWin.character;
using CharlieWin.xdktools;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using CharlieWin.sfx;

namespace CharlieWin.menu.levels
{
    public class MenuLevel
    {
        public const int SPECIAL_UPDATE_NONE = 0;
        public const int SPECIAL_UPDATE_CHAR_SELECT = 1;

        public const string MENU = "menu";

        /// <summary>
        /// Rows of the page. Update and Draw index this array with selected, and a selected value
        /// outside 0..item.Length-1 is handled only by the accept path, which still calls Select.
        /// </summary>
        public MenuItem[] item;
        public int selected;
        /// <summary>
        /// Offset added to every drawn position. Draw resets it to zero before calling
        /// SelectedDraw, so a value set anywhere else lasts only until the next Draw; SelectedDraw
        /// may set it for the rest of that frame's layout.
        /// </summary>
        public Vector2 off;
        public StringBuilder title;
        public StringBuilder[] infos;
        /// <summary>
        /// Page opacity, set by Update from the transition state; Draw returns at once when it is
        /// 0.
        /// </summary>
        public float alpha;
        /// <summary>
        /// When true, Draw stops right after SelectedDraw, so the title, infos and rows are not
        /// drawn and the subclass draws the page itself.
        /// </summary>
        public bool hijackDraw;
        public int specialUpdate;

        /// <summary>
        /// Current vertical scroll of the rows; Update eases it toward selectedScroll.
        /// </summary>
        public float scroll;
        /// <summary>
        /// Unscrolled y of the selected row, written by Draw, so Update follows a selection change
        /// one frame later.
        /// </summary>
        public float selectedScroll;

        public bool leaderboard;
        /// <summary>
        /// Draw sets melvelinPort.ForceNoMenuString to the inverse of this while it draws the rows,
        /// and clears it again afterwards.
        /// </summary>
        public bool pressStartScreen;

        public bool showTitle;

        /// <summary>
        /// When true, Update ignores up/down, hover and left/right in the item list. Accept and
        /// cancel are still passed to Select and Cancel, which must check this themselves.
        /// </summary>
        public bool moveLocked;

        /// <summary>
        /// Called from Update with the accepting id when the selected item is active and unlocked,
        /// or when selected is out of range; the base does nothing.
        /// </summary>
        public virtual void Select( int o )
        {

        }

        /// <summary>
        /// Called when the selected item is locked, not inactive, and lockedClickable.
        /// </summary>
        public virtual void LockedSelect( int o )
        {

        }

        /// <summary>
        /// Called with the cancelling id, except on the time-trial-over page.
        /// </summary>
        public virtual void Cancel( int o )
        {

        }

        /// <summary>
        /// Runs at the start of each Update while this page is current, even during a transition,
        /// before any input is read.
        /// </summary>
        public virtual void SelectedUpdate()
        {

        }

        public virtual void SelectedDraw( float alpha )
        {

        }

        /// <summary>
        /// Called each frame with this page's ID. Input acts only while this page is current and no
        /// transition runs, but alpha is recomputed on every call, so pages that are not current
        /// are set to 0.
        /// </summary>
        public virtual void Update( int ID )
        {

            // Exponential ease at rate 5 per second. Example: scroll 0, selectedScroll 110,
            // frameTime 0.016 moves scroll by 110*5*0.016 = 8.8 this frame.
            scroll += ( selectedScroll - scroll ) * 5f * Game1.frameTime;

            if ( Game1.menu.curLev == ID )
            {
                SelectedUpdate();
            }


            if ( Game1.menu.curLev == ID && Game1.menu.transMode == Menu.TRANS_NONE )
            {
                // Id whose input drives this page. It stays -1 on the time-trial-over page and on
                // the world map with no owner, and the keys getters are then called with -1.
                int useID = -1;

                if ( ID == Menu.TIME_TRIAL_OVER_ID )
                {
                    useID = -1;
                }
                else if ( GameStateManager.gameState == GameStateManager.GAMESTATE_MENU && Game1.menu.curLev == Menu.LEVEL_WORLD_MAP )
                {
                    // On the world map the owner is a character value, turned into a player ID
                    // through gamerPlayerMap.
                    if ( Game1.menu.owner != -1 )
                    {
                        useID = Game1.gamerPlayerMap.GetCharPlayerID( Game1.menu.owner );
                    }
                }
                else
                {
                    // Outside the menu game state the owner drives input. Inside it, page 22 also
                    // uses the owner, and every other page uses the main player.
                    useID = ( GameStateManager.gameState != GameStateManager.GAMESTATE_MENU ? Game1.menu.owner : ( Game1.menu.curLev == 22 ? Game1.menu.owner : Game1.mainPlayerIndex ) );
                }
                
                

                // With no items, navigation is skipped but the unlock, accept and cancel handling
                // below still runs.
                if ( item.Length > 0 )
                {
                    // Leaderboard selection does not wrap. Moving past the first or last entry
                    // pages the leaderboard when it can, and otherwise clamps. Example: maxEntry
                    // 10, selected 9, Down with no further page gives 10, which is clamped back to
                    // 9.
                    if ( leaderboard )
                    {
                        int maxEntry = Game1.leader.entryCount;

                        if ( Game1.menu.keys.GetUp( useID ) > -1 || melvelinPort.MouseScrollDelta < 0 )
                        {
                            Sound.PlaySnd( Sound.Category.FX, "throw" );

                            selected--;

                            if ( selected < 0 )
                            {
                                if ( Game1.leader.CanPageUp() )
                                {
                                    Game1.leader.PageUp();
                                }
                                else
                                {
                                    selected = 0;
                                }
                            }

                        }

                        if ( Game1.menu.keys.GetDown( useID ) > -1 || melvelinPort.MouseScrollDelta > 0 )
                        {
                            Sound.PlaySnd( Sound.Category.FX, "swing" );

                            selected++;

                            if ( selected >= maxEntry )
                            {
                                if ( Game1.leader.CanPageDown() )
                                {
                                    Game1.leader.PageDown();
                                }
                                else
                                {
                                    selected = maxEntry - 1;
                                }
                            }

                        }

                        // Mouse hover overrides any keyboard movement made earlier this frame.
                        if ( melvelinPort.MouseHoverItem > -1 )
                        {
                            selected = melvelinPort.MouseHoverItem;
                        }

                        // Shoulder sticks and triggers are forwarded to the leaderboard; what they
                        // change is up to Game1.leader.
                        if ( Game1.menu.keys.GetLS( useID ) > -1 )
                        {
                            Game1.leader.LeftFilter();
                        }

                        if ( Game1.menu.keys.GetRS( useID ) > -1 )
                        {
                            Game1.leader.RightFilter();
                        }

                        if ( Game1.menu.keys.GetLeftTrigger( useID ) > -1 )
                        {
                            Game1.leader.Left();
                        }

                        if ( Game1.menu.keys.GetRightTrigger( useID ) > -1 )
                        {
                            Game1.leader.Right();
                        }

                        // Accept passes the leaderboard's own owner rather than useID, together
                        // with the selected entry.
                        if ( Game1.menu.keys.GetAccept( useID ) > -1 || melvelinPort.MouseClickItem )
                        {
                            Game1.leader.Accept( Game1.leader.owner, selected );
                        }
                    }
                    else
                    {
                        // On the character-select page during an active net session, this instance
                        // is cast to CharSelect so it can update its gamercard prompt.
                        if ( Game1.menu.curLev == Menu.LEVEL_CHAR_SELECT && CharlieWin.netplay.NetSession.IsActive() )
                        {
                            ((CharSelect)(object)this).UpdateViewGamercardUI();
                        }

                        // Movement is skipped on the time-trial-over page and while moveLocked;
                        // accept and cancel below still run.
                        if ( Game1.menu.curLev != Menu.TIME_TRIAL_OVER_ID && !moveLocked )
                        {
                            if ( Game1.menu.keys.GetUp( useID ) > -1 || melvelinPort.MouseScrollDelta > 0 )
                            {
                                // Wraps upward. With 5 items and selected 0, (0 + 5 - 1) % 5 = 4,
                                // so Up from the top goes to the bottom, and adding item.Length
                                // keeps the operand non-negative.
                                selected = ( selected + item.Length - 1 ) % item.Length;
                                Sound.PlaySnd( Sound.Category.FX, "throw" );
                            }

                            if ( Game1.menu.keys.GetDown( useID ) > -1 || melvelinPort.MouseScrollDelta < 0 )
                            {
                                // Down from the last item wraps to 0.
                                selected = ( selected + 1 ) % item.Length;
                                Sound.PlaySnd( Sound.Category.FX, "swing" );
                            }

                            if ( melvelinPort.MouseHoverItem > -1 )
                            {
                                selected = melvelinPort.MouseHoverItem;
                            }

                            // Left and right step through a multi-option item's options via selX,
                            // clamped to 0..str.Length-1 without wrapping. Setting sel to 0.25
                            // replays the highlight, and the sound plays even when selX is already
                            // at its end.
                            if ( ( Game1.menu.keys.GetLeft( useID ) > -1 || melvelinPort.MouseClickLeft ) && !item[selected].inactive && !item[selected].locked )
                            {
                                if ( item[selected].selX > 0 )
                                {
                                    item[selected].selX--;
                                    item[selected].sel = 0.25f;
                                }

                                Sound.PlaySnd( Sound.Category.FX, "throw" );
                            }

                            if ( ( Game1.menu.keys.GetRight( useID ) > -1 || melvelinPort.MouseClickRight ) && !item[selected].inactive && !item[selected].locked )
                            {
                                if ( item[selected].selX < item[selected].str.Length - 1 )
                                {
                                    item[selected].selX++;
                                    item[selected].sel = 0.25f;
                                }

                                Sound.PlaySnd( Sound.Category.FX, "swing" );
                            }

                        }
                    }
                }

                // On the world map, a client pressing unlock on any pad starts a transition to
                // page 22 and makes that pad the owner.
                if ( Game1.menu.curLev == Menu.LEVEL_WORLD_MAP && CharlieWin.netplay.NetSession.IsClient() )
                {
                    int pIdx = Game1.menu.keys.GetUnlock( -1 );
                    if ( pIdx > -1 )
                    {
                        Game1.menu.DoLevelTrans( 22 );
                        Game1.menu.owner = pIdx;
                    }
                }

                // On character select in a host or client session, unlock opens the friends list
                // for the pressing pad if it has a signed-in gamer whose gamercard can be viewed.
                // If unlock was not pressed, a right-stick press sends party invites from that pad
                // when its party has more than one member.
                if ( Game1.menu.curLev == Menu.LEVEL_CHAR_SELECT && ( CharlieWin.netplay.NetSession.IsHost() || CharlieWin.netplay.NetSession.IsClient() ) )
                {
                    int pIdx = Game1.menu.keys.GetUnlock( -1 );
                    if ( pIdx > -1 )
                    {
                        SignedInGamer signedInGamer = GuideStuff.GetSignedInGamerAtIndex( pIdx );
                        if ( signedInGamer != null && CharSelect.CanViewGamercard( pIdx ) && GuideStuff.GuideNotVisible() )
                        {
                            Guide.ShowFriends( (PlayerIndex)Enum.ToObject( typeof( PlayerIndex ), pIdx ) );
                        }
                    }
                    else
                    {
                        pIdx = Game1.menu.keys.GetRS( -1 );

                        if ( pIdx > -1 && GuideStuff.GuideNotVisible() )
                        {
                            SignedInGamer signedInGamer = GuideStuff.GetSignedInGamerAtIndex( pIdx );

                            if ( signedInGamer != null && signedInGamer.PartySize > 1 )
                            {
                                foreach ( LocalNetworkGamer netGamer in CharlieWin.netplay.NetSession.session.LocalGamers )
                                {
                                    // Both sides are compared by their PlayerIndex name, so the
                                    // int pIdx matches the gamer whose PlayerIndex has the same
                                    // value.
                                    if ( netGamer.SignedInGamer != null && Enum.GetName( typeof( PlayerIndex ), netGamer.SignedInGamer.PlayerIndex ) == Enum.GetName( typeof( PlayerIndex ), pIdx ) )
                                    {
                                        netGamer.SendPartyInvites();
                                    }
                                }
                            }
                        }
                    }
                }

                // In trial mode, unlock on the driving pad shows a sign-in message when no gamer
                // is signed in on it. Otherwise it clears SimulateTrialMode, and any exception
                // thrown there shows the same message.
                if ( GuideStuff.GetTrial() )
                {
                    if ( useID > -1 && Game1.menu.keys.GetUnlock( useID ) > -1 && GuideStuff.GuideNotVisible() )
                    {
                        Microsoft.Xna.Framework.GamerServices.SignedInGamer signedInGamer = GuideStuff.GetSignedInGamerAtIndex( useID );

                        if ( signedInGamer == null )
                        {
                            Game1.menu.messageMgr.AddMsg( CharlieText.sorry, new string[] { CharlieText.must_be_signed_in_xbl_1, CharlieText.must_be_signed_in_xbl_2 } );
                        }
                        else
                        {
                            try
                            {
                                Guide.SimulateTrialMode = false;
                            }
                            catch ( Exception )
                            {
                                Game1.menu.messageMgr.AddMsg( CharlieText.sorry, new string[] { CharlieText.must_be_signed_in_xbl_1, CharlieText.must_be_signed_in_xbl_2 } );
                            }
                        }
                    }
                }

                int pID = Game1.menu.keys.GetAccept( useID );

                // A mouse click on an item or on the press-start prompt counts as an accept from
                // useID; when useID is -1, the hovered item index is used as the id instead.
                if ( melvelinPort.MouseClickItem || melvelinPort.PressStartClick() )
                {
                    pID = useID;

                    if ( pID == -1 )
                    {
                        pID = melvelinPort.MouseHoverItem;
                    }
                }

                // An active, unlocked item calls Select and plays a hit sound. A locked but
                // lockedClickable item calls LockedSelect, and any other item only plays the
                // reject sound.
                if ( pID > -1 )
                {
                    if ( selected > -1 && selected < item.Length )
                    {
                        if ( !item[selected].inactive && !item[selected].locked )
                        {
                            Select( pID );
                            Sound.PlaySnd( Sound.Category.FX, "hit" );
                        }
                        else
                        {
                            if ( !item[selected].inactive && item[selected].locked && item[selected].lockedClickable )
                            {
                                LockedSelect( pID );
                                Sound.PlaySnd( Sound.Category.FX, "gitthump" );
                            }
                            else
                            {
                                Sound.PlaySnd( Sound.Category.FX, "gitthump" );
                            }
                        }
                    }
                    else
                    {
                        // With selected out of range, Select is still called, except on the world
                        // map. There it is skipped when the accepting pad has no character, or has
                        // a character other than the owner; when it has the owner's character, pID
                        // becomes that character's ID.
                        bool doSelect = false;

                        if ( Game1.menu.curLev == Menu.LEVEL_WORLD_MAP )
                        {
                            Player player = Game1.player.GetLocalPlayer( pID );
                            CharlieWin.character.Character chara = Game1.gamerPlayerMap.GetLocalPlayerGamer( player );

                            if ( chara != null )
                            {
                                if ( chara.ID == Game1.menu.owner )
                                {
                                    pID = chara.ID;
                                }
                                else
                                {
                                    doSelect = true;
                                }
                            }
                            else
                            {
                                doSelect = true;
                            }
                        }

                        if ( !doSelect )
                        {
                            Select( pID );
                        }
                    }
                }
                else
                {
                    // Cancel is checked only when nothing was accepted this frame, and it is
                    // ignored on the time-trial-over page.
                    pID = Game1.menu.keys.GetCancel( useID );

                    if ( pID > -1 && Game1.menu.curLev != Menu.TIME_TRIAL_OVER_ID )
                    {
                        Cancel( pID );
                        Sound.PlaySnd( Sound.Category.FX, "gitthump" );
                    }
                }

                // Highlight animation: the selected item's sel rises and every other item's sel
                // falls at 9 per second, clamped to 0..1, so a full change takes about 1/9 s,
                // roughly 7 frames at 60 fps.
                for ( int i = 0; i < item.Length; i++ )
                {
                    if ( i == selected )
                    {
                        if ( item[i].sel < 1f )
                        {
                            item[i].sel += Game1.frameTime * 9f;

                            if ( item[i].sel > 1f )
                            {
                                item[i].sel = 1f;
                            }
                        }
                    }
                    else
                    {
                        if ( item[i].sel > 0f )
                        {
                            item[i].sel -= Game1.frameTime * 9f;

                            if ( item[i].sel < 0f )
                            {
                                item[i].sel = 0f;
                            }
                        }
                    }
                }


            }

            // Alpha follows transFrame on the way in and 1 - transFrame on the way out.
            if ( Game1.menu.curLev == ID )
            {
                switch ( Game1.menu.transMode )
                {
                    case Menu.TRANS_NONE:
                        {
                            alpha = 1f;
                        }
                        break;
                    case Menu.TRANS_ALL_OUT:
                    case Menu.TRANS_OUT:
                        {
                            alpha = 1f - Game1.menu.transFrame;
                        }
                        break;
                    case Menu.TRANS_ALL_IN:
                    case Menu.TRANS_IN:
                        {
                            alpha = Game1.menu.transFrame;
                        }
                        break;

                }
            }
            else
            {
                alpha = 0f;
            }


        }

        /// <summary>
        /// Default button hints are accept, back, and in trial mode unlock full game; subclasses
        /// override this to change the set.
        /// </summary>
        public virtual void DrawBottomRightButtons()
        {
            BottomRightMessage.DrawButton( BottomRightMessage.Button.A, BottomRightMessage.Msg.Accept, 1 );
            BottomRightMessage.DrawButton( BottomRightMessage.Button.B, BottomRightMessage.Msg.Back, 0 );

            if ( GuideStuff.GetTrial() )
            {
                BottomRightMessage.DrawButton( BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 2 );
            }
        }

        /// <summary>
        /// Rows are centred horizontally and laid out from a start y, then scrolled, faded and
        /// re-anchored so the selected row settles at a fixed screen height.
        /// </summary>
        public virtual void Draw()
        {
            if ( alpha <= 0f )
            {
                return;
            }

            if ( leaderboard && alpha > 0f )
            {
                Game1.leader.Draw( selected, alpha );
            }
            else
            {
                float drawX = MapEdit.ScrollManager.screenSize.X / 2f;

                // Start y is half the screen minus 35 px per item. Example: screen height 720 with
                // 4 items gives 360 - 140 = 220.
                float drawY = ( MapEdit.ScrollManager.screenSize.Y / 2f ) - 35f * item.Length;

                off = new Vector2();

                SelectedDraw( alpha );

                if ( hijackDraw )
                {
                    return;
                }

                if ( showTitle )
                {
                    DrawTitle( drawX );
                }

                if ( infos != null )
                {
                    // Each info line pushes the rows down by 20 px, plus 20 more, so two infos add
                    // 60.
                    drawY += 20f + infos.Length * 20f;
                }

                melvelinPort.ForceNoMenuString = !pressStartScreen;

                for ( int i = 0; i < item.Length; i++ )
                {
                    float r = 1f;

                    // r is the highlight scaled to 0..0.2, and r2 = (1 + r) * 0.8 is the text
                    // scale, from 0.8 unselected up to 0.96 fully selected.
                    r = item[i].sel * 0.2f;
                    
                    // Rows are spaced 55 px apart in the menu game state and 70 px otherwise.
                    float sepDist = 70f;

                    if ( GameStateManager.gameState == GameStateManager.GAMESTATE_MENU )
                    {
                        sepDist = 55f;
                    }

                    float r2 = 1f + r;

                    r2 *= 0.8f;

                    float yRem = drawY + i * sepDist;

                    if ( selected == i )
                    {
                        selectedScroll = yRem;
                    }

                    float alphaUse = alpha;

                    yRem -= scroll;



                    // Fade by distance from the scroll position: full alpha within 50 px,
                    // invisible beyond 150 px, and linear between. Example: a distance of 100
                    // gives alpha * (150 - 100) / 100 = alpha * 0.5.
                    alphaUse = yRem;

                    if ( alphaUse < 0 )
                    {
                        alphaUse = -alphaUse;
                    }

                    alphaUse = alphaUse > 150f ? 0f : ( alphaUse > 50f ? alpha * ( ( 150f - alphaUse ) / 100f ) : alpha );

                    // Rows are shifted down to 61% of the screen height (75% on the
                    // time-trial-over page). Once scroll reaches selectedScroll, the selected row
                    // sits exactly on that line.
                    yRem = (Game1.menu.curLev != Menu.TIME_TRIAL_OVER_ID ? yRem + MapEdit.ScrollManager.screenSize.Y * 0.61f : yRem + MapEdit.ScrollManager.screenSize.Y * 0.75f);

                    if ( selected == i )
                    {
                        // The stars marker follows the selected row and is widened by 16 px for
                        // locked items. It is shown only for single-option items.
                        Game1.menu.stars.loc = new Vector2( drawX, yRem ) + off;
                        Game1.menu.stars.scale = new Vector2( Text.GetStringSpace( item[i].str[item[i].selX], 0.4f * r2 ) + ( item[i].locked ? 16f : 0f), 16f );
                        Game1.menu.stars.vis = item[i].str.Length <= 1;
                    }

                    // Two passes: j = 0 draws a black copy at half alpha, offset 2 px, as a
                    // shadow, and j = 1 draws the text itself. Green and blue drop to 0.2 at full
                    // highlight, and on the time-trial-over page 0.7 is added to every colour
                    // channel.
                    for ( int j = 0; j < 2; j++ )
                    {
                        float addColV = 0f;

                        if ( Game1.menu.curLev == Menu.TIME_TRIAL_OVER_ID )
                        {
                            addColV = 0.7f;
                        }

                        Text.DrawText( item[i].locked ? item[i].lockStr : item[i].str[item[i].selX], new Vector2( drawX, yRem ) + off + new Vector2( 1f - j, 1f - j ) * 2f, new Color( j + addColV, ( 1f - r * 4f ) * j + addColV, ( 1f - r * 4f ) * j + addColV, alphaUse * ( 0.5f + j * 0.5f ) ), r2, 1 );
                    }

                    // Multi-option rows get arrows set half the option width plus 20 px to each
                    // side, scaled by r2. An arrow dims to quarter alpha when selX cannot move
                    // further that way.
                    if ( item[i].str.Length > 1 )
                    {
                        Text.DrawText( Menu.leftStr, new Vector2( drawX + ( Text.GetStringSpace( item[i].str[item[i].selX], 1f ) + 40f ) * -0.5f * r2, yRem ) + off, new Color( 1f, 1f - r * 4f, 1f - r * 4f, alphaUse * ( item[i].selX > 0 ? 1f : 0.25f ) ), r2, 1 );
                        Text.DrawText( Menu.rightStr, new Vector2( drawX + ( Text.GetStringSpace( item[i].str[item[i].selX], 1f ) + 40f ) * 0.5f * r2, yRem ) + off, new Color( 1f, 1f - r * 4f, 1f - r * 4f, alphaUse * ( item[i].selX < item[i].str.Length - 1 ? 1f : 0.25f ) ), r2, 1 );
                    }

                    // Registers the row with melvelinPort for mouse hit testing: its position,
                    // text width, a height of 64 * r2, and for multi-option rows twice the arrow
                    // width.
                    melvelinPort.SetMouseMenuItem( i, new Vector2( drawX, yRem ) + off, Text.GetStringSpace( item[i].locked ? item[i].lockStr : item[i].str[item[i].selX], r2 ), 64f * r2, (item[i].str.Length>1) ? Text.GetStringSpace( Menu.leftStr, r2 ) * 2f : (Nullable<float>)null );

                }

                melvelinPort.ForceNoMenuString = false;
            }
        }

        /// <summary>
        /// Draws the title at y 100 and scale 1.5 with a half-alpha black shadow offset 2 px, then
        /// the info lines from y 190, 40 px apart, tinted light red. It uses the off value current
        /// in Draw.
        /// </summary>
        public void DrawTitle( float x )
        {
            for ( int i = 0; i < 2; i++ )
            {                
                Text.DrawText( title, off + new Vector2( x, 100f ) + new Vector2( 1f - i, 1f - i ) * 2f, new Color( 1f * i, 1f * i, 1f * i, alpha * ( 0.5f + i * 0.5f ) ), 1.5f, 1 );
            }

            if ( infos != null )
            {
                for ( int i = 0; i < infos.Length; i++ )
                {
                    Text.DrawText( infos[i], off + new Vector2( x, 190f + i * 40f ), new Color( 1f, 0.8f, 0.8f, alpha ), 0.7f, 1 );
                }
            }
        }
    }
}
