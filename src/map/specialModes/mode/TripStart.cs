/*
 * Runs a start-of-trip lobby in two modes. Mode 3, set by Init, places a pickup character in slot
 * i+4 beside each present player. It waits until every player has walked up to theirs and pressed
 * attack, then a short countdown in inReady lets the mode switch to 2. Mode 2 sets the map flag
 * and music, keeps the map waiting for a right-side exit, and fades in alpha. SetGradients uses
 * alpha for an oscillating colour effect driven by a frame that wraps at 2π. The network hooks
 * carry the ready state after the base data in both directions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using MapEdit.map;
using MapEdit;
using CharlieWin.character;

namespace CharlieWin.map.specialModes.mode
{
    public class TripStart : SpecialMode
    {
        const int FOOD_IDX = 42;
        /// <summary>
        /// Strength of the colour effect: 0 during mode 3, rising to 1 in mode 2.
        /// </summary>
        float alpha;

        public override void Init()
        {
            mode = 3;
            alpha = 0;
            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists)
                {
                    string aux = "charlie";
                    // Picks the pickup character's name from the player's defIdx; any value other
                    // than 1 to 4 keeps the default.
                    switch (Game1.character[i].defIdx)
                    {
                        case 1:  aux = "lester"; break;
                        case 2:  aux = "tommy" ;break;
                        case 3:  aux = "rex"; break;
                        case 4:  aux = "kelly"; break;
                    }
                    Game1.character[i + 4].Init(new Vector3(1530, 750, 0), -1, aux, Character.Team.GoodGuys);
                    Game1.character[i + 4].cAnim.SetAnimation("foodonly");
                    Game1.character[i + 4].foodFullImg = FOOD_IDX;
                }
            }
            base.Init();
        }
        override internal void HostNetReceive(PacketReader reader)
        {
            base.HostNetReceive(reader);
            // The ready data must be read right after the base data, in the same order the send
            // methods write it.
            RecvInPre(reader);
            ClearPlusFours();
        }
        override internal bool HostNetSend(PacketWriter writer)
        {
            base.HostNetSend(writer);
            SendInPre(writer);
            // Returns false whatever the base call returned.
            return false;
        }
        override internal void ClientNetReceive(PacketReader reader)
        {
            base.ClientNetReceive(reader);
            RecvInPre(reader);
            ClearPlusFours();
        }
        override internal void ClientNetSend(PacketWriter writer)
        {
            base.ClientNetSend(writer);
            SendInPre(writer);
        }

        /// <summary>
        /// Moves the pickup for player i back to its fixed spot; Update calls this each update, so
        /// the pickup stays put while mode 3 runs.
        /// </summary>
        void SetLoc(int i)
        {
            switch (i)
            {
                case 0: Game1.character[i + 4].loc.X = 1530; break;
                case 1: Game1.character[i + 4].loc.X = 1778; break;
                case 2: Game1.character[i + 4].loc.X = 2423; break;
                case 3: Game1.character[i + 4].loc.X = 2680; break;
            }
            Game1.character[i + 4].loc.Y = 750;
        }
        override internal void SetGradients(MapEdit.map.MapFX mapFx)
        {
            // Nothing is added before mode 2 starts raising alpha. With alpha at 1, gamma gains
            // between 0 and 0.02 and brightness between 0 and 0.2 as frame runs through its 2π
            // cycle.
            if (alpha > 0)
            {
                mapFx.sat += alpha * 2;
                mapFx.burnR += alpha * 2;
                mapFx.burnG += alpha * 2;
                mapFx.burnB += alpha * 2;
                mapFx.gamma += ((float)Math.Cos(frame) + 1) * 0.01f * alpha ;
                mapFx.brite += ((float)Math.Sin(frame) + 1) * 0.1f * alpha;
            }
        }
        override internal bool GetFriendlyFireBlock() { return true; }
        public override void Update()
        {
            switch (mode)
            {
                case 3:
                    FixDeadChars();


                    // Stays true only if every existing player has finished the pickup and waited
                    // out its delay. With no players present, it is never cleared.
                    bool canStart = true;
                    if (Game1.map.transMgr.trans == 0)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            if (!Game1.character[i].exists) { continue; }

                            // A value of 0 or less means this player has not picked up yet.
                            if (inReady[i] <= 0)
                            {
                                // Recreates the pickup if it has gone, using the default name
                                // rather than the one chosen in Init.
                                if (!Game1.character[i + 4].exists)
                                {
                                    Game1.character[i + 4].Init(new Vector3(1530, 750, 0), -1, "charlie", Character.Team.GoodGuys);
                                    Game1.character[i + 4].cAnim.SetAnimation("foodonly");
                                    Game1.character[i + 4].foodFullImg = FOOD_IDX;
                                }
                                SetLoc(i);
                                Game1.character[i + 4].ethereal = true;
                                canStart = false;
                                Vector3 disto = Game1.character[i].loc - Game1.character[i + 4].loc;
                                // Pickup needs the player within 100 units horizontally and 50
                                // vertically of the pickup, attack held, and both the teamup state
                                // and the character state at 0.
                                if (disto.X > -100 && disto.X < 100 &&
                                    disto.Y < 50 && disto.Y > -50 &&
                                    Game1.character[i].charKeys.keyAttack &&
                                    Game1.character[i].charTeamup.state == 0 &&
                                    Game1.character[i].state == 0)
                                {
                                    Game1.character[i + 4].exists = false;
                                    Game1.character[i].cAnim.SetAnimation("food",true);
                                    Game1.character[i].foodFullImg = FOOD_IDX;
                                    Game1.character[i].foodEmptyImg = 10;
                                    // Starts the delay at 0.5, so the else branch below needs
                                    // another 0.5 units of frame time before this player counts as
                                    // ready.
                                    inReady[i] = 0.5f;
                                    Game1.map.transMgr.canTransLeft = false;
                                    Game1.map.transMgr.blackTransLeft = false;
                                }
                            }
                            else
                            {
                                // Counts up after the pickup; for example, from 0.5 with a
                                // frameTime of 0.1 it takes five updates to reach 1.
                                inReady[i] += Game1.frameTime;
                                if (inReady[i] < 1) { canStart = false; }
                            }
                        }
                        if (canStart)
                        {
                            Game1.map.mapScript.SetFlag("active");
                            sfx.Music.SetMusic("beats");
                            mode = 2;
                            Game1.map.waitingForLeftX = false;
                            Game1.map.waitingForRightX = true;
                        }
                    }
                    break;
                case 2: // main mode
                    // Set on every update, not only once, so the right-side wait stays in force
                    // for all of mode 2.
                    Game1.map.waitingForRightX = true;
                    frame += Game1.frameTime;
                    // Wrapping keeps frame within one cycle of the Sin and Cos calls in
                    // SetGradients.
                    if ( frame > (float)Math.PI * 2)
                    {
                        frame -= (float)Math.PI * 2;
                    }
                    if (alpha < 1)
                    {
                        // At 0.15 per unit of time, alpha takes about 6.7 units to go from 0 to 1.
                        alpha += Game1.frameTime * 0.15f;
                        if (alpha > 1) { alpha = 1; }
                    }
                    break;
            }
            base.Update();
        }
        override internal bool OverrideWaitForRight()
        {
            if (mode == 2)
            {
                return true;
            }
            return false;
        }
        public override void DrawMarkers()
        {
            if (Game1.map.transMgr.trans == 0 && !debug.DebugMgr.vidRecordMode )
            {
                if (!debug.DebugCam.hideHud)
                {
                    if (mode == 3)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // Markers show only for players whose pickup is still waiting.
                            if (Game1.character[i + 4].exists && Game1.character[i].exists)
                            {
                                if (inReady[i] <= 0)
                                {
                                    DrawCharMarker(i + 4, i, 140);
                                }
                            }
                        }
                    }
                    base.DrawMarkers();
                }
            }
        }

        override internal Vector2 GetXActionVec(Character c)
        {
            if (Game1.map.transMgr.trans != 0)
            {
                return base.GetXActionVec(c);
            }
            else if (Game1.character[c.ID + 4].exists && inReady[c.ID] <= 0)
            {
                // Points the action prompt at the pickup when the player stands inside the same
                // box that Update checks for the pickup.
                Vector3 disto = c.loc - Game1.character[c.ID + 4].loc;
                if (disto.X > -100 && disto.X < 100 &&
                    disto.Y < 50 && disto.Y > -50)
                {
                    return ScrollManager.GetScreenLoc(Game1.character[c.ID + 4].loc, 0);
                }
            }
            return  base.GetXActionVec(c);
        }
    }
}
