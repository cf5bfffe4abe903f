/*
 * Keeps four slots, one per character index, tying each character in Game1.character to the local
 * gamepad or network gamer that controls it. A slot counts only while active is set; local slots
 * hold a gamepad index in playerID, and remote slots hold a netID plus a playerID that NetRead
 * sets to the slot index. GetPlayer turns a slot into a Player through Game1.player for local
 * slots or NetSession.netGame for remote ones, and the other lookups search the slots by netID or
 * by player. NetWrite and NetRead carry the whole table with each player's state, character and
 * band, and the reader rebuilds every slot from it.
 */
using System.Text;
using CharlieWin.xdktools;
using Microsoft.Xna.Framework.Net;
using CharlieWin.netplay;
using CharlieWin.character;
using Microsoft.Xna.Framework.GamerServices;

namespace CharlieWin.player
{
    /// <summary>
    /// One slot's record; Set marks it active, and the manager clears it by setting active false
    /// and gamerTag null, which leaves the other fields holding their last values.
    /// </summary>
    public class GamerPlayerMap
    {
        public bool active;
        public int idx;

        public int playerID;
        public bool local;

        public System.Text.StringBuilder gamerTag;
        public byte netID;

        /// <summary>
        /// Passes 0 as the netID; for local gamers NetRead stores the real Id right after this
        /// call.
        /// </summary>
        internal void Set(int gamePad, bool local)
        {
            Set(gamePad, local, 0);
        }

        internal void Set(int gamePad, bool local, byte netID)
        {
            this.playerID = gamePad;
            this.local = local;
            this.active = true;
            this.netID = netID;
        }

        /// <summary>
        /// Always marks the slot remote. C# picks this overload for a byte and an int argument, so
        /// NetRead's call with the gamer's Id and the slot index lands here and remote playerIDs
        /// equal character indices.
        /// </summary>
        internal void Set(byte netID, int playerID)
        {
            this.playerID = playerID;
            this.local = false;
            this.active = true;
            this.netID = netID;
        }
    }
    public class GamerPlayerMapMgr
    {
        /// <summary>
        /// Indexed by character ID, parallel to Game1.character; GetSelectedCharConflict and
        /// GetPlayer use 4 directly, which matches Length only while the array holds four slots.
        /// </summary>
        public GamerPlayerMap[] charID = new GamerPlayerMap[4];

        public GamerPlayerMapMgr()
        {
            for (int i = 0; i < charID.Length; i++)
            {
                charID[i] = new GamerPlayerMap();
            }
        }

        /// <summary>
        /// Returns the gamepad or remote playerID for an active slot and -1 for an inactive one; an
        /// ID outside 0 to 3 throws from the array index instead of returning -1.
        /// </summary>
        public int GetGamepadIdx(int ID)
        {
            if (charID[ID].active)
                return charID[ID].playerID;
            else
                return -1;
        }

        /// <summary>
        /// Returns the lowest inactive slot, so freed slots are reused from the bottom; -1 when all
        /// four are active.
        /// </summary>
        public int GetAvailable()
        {
            for (int i = 0; i < charID.Length; i++)
            {
                if (!charID[i].active)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Only players who have picked their character, in character select or in play, count as
        /// holding it. Players in other states never conflict.
        /// </summary>
        public bool GetSelectedCharConflict(Character me, Player p)
        {
            // Compares p's chosen character against every other slot's player, skipping the slot
            // of me. For example, if slot 2's player is PLAYING with charIdx 1 and p also has
            // charIdx 1, the call returns true at once.
            for (int i = 0; i < 4; i++)
            {
                if (me.ID == i)
                    continue;

                Player p2 = GetPlayer(Game1.character[i]);
                if (p2 != null)
                {
                    switch (p2.state)
                    {
                        case Player.PLAYERSTATE_SELECTEDCHARACTER:
                        case Player.PLAYERSTATE_PLAYING:
                            if (p2.charIdx == p.charIdx)
                            {
                                return true;
                            }
                            break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Bounds-checks the ID itself, unlike GetGamepadIdx, so any character can be passed. Local
        /// slots resolve through their gamepad index, remote ones through their playerID, and
        /// inactive slots give null.
        /// </summary>
        public Player GetPlayer(Character c)
        {
            if (c.ID >= 4 || c.ID < 0)
                return null;
            if (!charID[c.ID].active)
                return null;

            if (charID[c.ID].local)
                return Game1.player.GetLocalPlayer(charID[c.ID].playerID);

            return NetSession.netGame.GetRemotePlayer(charID[c.ID].playerID);
        }

        /// <summary>
        /// No active check: an inactive slot returns whatever playerID it last held.
        /// </summary>
        public int GetCharPlayerID(int charID)
        {
            return this.charID[charID].playerID;
        }

        /// <summary>
        /// The slot's local flag has to agree with p.remote, so a local gamepad index and a remote
        /// playerID with the same number are not mixed up; a remote player with ID 1 matches only a
        /// remote slot whose playerID is 1. The first match in slot order wins.
        /// </summary>
        public Character GetPlayerGamer(Player p)
        {
            for (int i = 0; i < charID.Length; i++)
            {
                if (!charID[i].active)
                    continue;
                if (p.remote)
                {
                    if ((!charID[i].local) && (charID[i].playerID == p.ID))
                        return Game1.character[i];
                }
                else
                {
                    if ((charID[i].local) && (charID[i].playerID == p.ID))
                        return Game1.character[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetPlayerGamer limited to local slots; a remote p always yields null.
        /// </summary>
        public Character GetLocalPlayerGamer(Player p)
        {
            for (int i = 0; i < charID.Length; i++)
            {
                if ((charID[i].active) && 
                        (!p.remote) && 
                        (charID[i].local) && 
                        (charID[i].playerID == p.ID))
                    return Game1.character[i];
            }
            return null;
        }

        public Character GetRemotePlayerGamer(byte netID)
        {
            for (int i = 0; i < charID.Length; i++)
            {
                if ((charID[i].active) &&
                        (!charID[i].local) &&
                        (charID[i].netID == netID))
                    return Game1.character[i];
            }
            return null;
        }

        /// <summary>
        /// Only active and gamerTag are cleared; playerID, local and netID keep their values until
        /// the next Set.
        /// </summary>
        internal void Reset()
        {
            for (int charIdx = 0; charIdx < charID.Length; charIdx++)
            {
                charID[charIdx].active = false;
                charID[charIdx].gamerTag = null;
            }
            NetSession.ResetNetGamePlayer();
        }

        /// <summary>
        /// Inactive slots are skipped, so a stale netID in a cleared slot cannot match.
        /// Local slots set without an explicit netID hold 0.
        /// </summary>
        internal int GetNetPlayerID(byte p)
        {
            for (int charIdx = 0; charIdx < charID.Length; charIdx++)
            {
                if ((charID[charIdx].active)
                        && (!charID[charIdx].local)
                        && (charID[charIdx].netID == p))
                {
                    return charID[charIdx].playerID;
                }
            }
            return -1;
        }

        internal bool IsLocalChar(int cID)
        {
            return charID[cID].local;
        }

        /// <summary>
        /// Unlike GetNetPlayerID this does not test active, so a cleared slot still marked local
        /// with netID p can match; it returns the gamepad index stored there.
        /// </summary>
        internal int GetLocalNetPlayerID(byte p)
        {
            for (int charIdx = 0; charIdx < charID.Length; charIdx++)
            {
                if ((charID[charIdx].local)
                        && (charID[charIdx].netID == p))
                {
                    return charID[charIdx].playerID;
                }
            }
            return -1;
        }

        internal Player GetNetPlayer(byte p)
        {
            return NetSession.netGame.GetRemotePlayer(GetNetPlayerID(p));
        }

        internal Player GetLocalNetPlayer(byte p)
        {
            return Game1.player.GetLocalPlayer(GetLocalNetPlayerID(p));
        }

        /// <summary>
        /// Compares the int against the byte netID and, like GetNetPlayerID, checks only active
        /// remote slots. The character is hidden and its executions cleared even when no player is
        /// found.
        /// </summary>
        internal void RemoveNetPlayer(int pID)
        {
            for (int charIdx = 0; charIdx < charID.Length; charIdx++)
            {
                if ((charID[charIdx].active)
                        && (!charID[charIdx].local)
                        && (charID[charIdx].netID == pID))
                {
                    Character c = Game1.character[charIdx];
                    // GetPlayer has to run before active is cleared below, since it returns null
                    // for an inactive slot.
                    Player p = GetPlayer(c);
                    if (p != null)
                        p.state = Player.PLAYERSTATE_NONE;
                    else
                    {
                        Game1.debug.AddConsole("Warning: Couldn't remove player.");
                    }
                    c.exists = false;
                    CharUpdate.CleanupExecutions(c.ID);
                    charID[charIdx].active = false;
                    charID[charIdx].gamerTag = null; 
                }
            }
        }

        /// <summary>
        /// Returns true when no slot is active (0 &gt;= 0). An active slot whose player cannot be
        /// resolved counts as dead.
        /// </summary>
        internal bool GetDeadStates()
        {
            // For example, with three active slots of which two are dead, 2 >= 3 is false; once
            // the third is dead it becomes true.
            int deadStates = 0;
            int total = 0;
            for (int charIdx = 0; charIdx < charID.Length; charIdx++)
            {
                if (charID[charIdx].active)
                {
                    total += 1;
                    Character c = Game1.character[charIdx];
                    Player p = GetPlayer(c);
                    if (p == null || p.IsDeadState(c))
                        deadStates += 1;
                }
            }
            return deadStates >= total;
        }

        internal void NetWrite(PacketWriter writer)
        {
            // Packet layout: this type byte, then for each of the four slots a boolean active
            // flag, and for an active slot the netID byte followed by state, charIdx and bandIdx
            // bytes.
            NetPacker.WriteByte(writer, NetGame.DATA_GAMER_PLAYER_MAP);
            for (int charIdx = 0; charIdx < charID.Length; charIdx++)
            {
                NetPacker.WriteBoolean(writer, charID[charIdx].active);
                if (charID[charIdx].active)
                {
                    writer.Write(charID[charIdx].netID);
                    Player p = GetPlayer(Game1.character[charIdx]);
                    if (p != null)
                    {
                        NetPacker.WriteByte(writer, p.state);
                        NetPacker.WriteByte(writer, p.charIdx);
                        NetPacker.WriteByte(writer, p.bandIdx);
                    }
                    else
                    {
                        // A slot whose player cannot be resolved still sends three bytes, so every
                        // active record has the same size and NetRead stays aligned.
                        NetPacker.WriteByte(writer, Player.PLAYERSTATE_NONE);
                        NetPacker.WriteByte(writer, 0);
                        NetPacker.WriteByte(writer, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the records that follow the type byte NetWrite puts first; it does not read that
        /// byte. Every slot is cleared first, so a slot not flagged active in the packet ends
        /// inactive, as does one whose netID matches no gamer in the session.
        /// </summary>
        internal void NetRead(PacketReader reader)
        {
            for (int charIdx = 0; charIdx < charID.Length; charIdx++)
            {
                charID[charIdx].active = false;
                charID[charIdx].gamerTag = null;
            }
            for (int charIdx = 0; charIdx < charID.Length; charIdx++)
            {
                if (!NetPacker.ReadBoolean(reader))
                    continue;
                byte netID = reader.ReadByte();
                foreach (LocalNetworkGamer l in NetSession.session.LocalGamers)
                {
                    if ((l.IsLocal) && (l.Id == netID))
                    {
                        //This is a local gamer.
                        charID[charIdx].Set((int)l.SignedInGamer.PlayerIndex, true);
                        charID[charIdx].gamerTag = new System.Text.StringBuilder(l.Gamertag);
                        charID[charIdx].netID = l.Id;
                        break;
                    }
                }
                foreach (NetworkGamer g in NetSession.session.RemoteGamers)
                {
                    if (g.Id == netID)
                    {
                        //This is a remote gamer.
                        charID[charIdx].Set(g.Id, charIdx); //playerIDs dependant on charID
                        charID[charIdx].gamerTag = new System.Text.StringBuilder(g.Gamertag);
                        Game1.player.NotifyNewGamerJoined();
                        break;
                    }
                }

                Player p = GetPlayer(Game1.character[charIdx]);
                // Only remote slots take the sent state, character and band; local slots keep this
                // machine's values and the three bytes are read and dropped below.
                // InitRemotePlayerCharacter runs after all three fields are set.
                if (p != null && !charID[charIdx].local)
                {
                    p.state = NetPacker.ReadByte(reader);
                    p.charIdx = NetPacker.ReadByte(reader);
                    p.bandIdx = NetPacker.ReadByte(reader);
                    Game1.player.InitRemotePlayerCharacter(charID[charIdx].netID);
                }
                else
                {
                    //Burn up the data if p is null
                    NetPacker.ReadByte(reader);
                    NetPacker.ReadByte(reader);
                    NetPacker.ReadByte(reader);
                }
            }
        }
    }
}
