/*
 * Keeps one roster member's saved progress apart from the live player: inventory, stats, level-up
 * state, flags, completed maps, level points, followers, cash and email. The constructor gives a
 * new member starting clothes based on its band and roster slot. Read and Write serialize the same
 * fields in the same order, with a "sanestats" marker between them, so any change to one must be
 * mirrored in the other. CopyFromPlayer snapshots the live player and character into this object,
 * and CopyToPlayer restores them, rebuilding the follower state through the squiddlus object.
 */
#region Using Statements
using CharlieWin.character;
using CharlieWin.player.inv;
using CharlieWin.player.squiddlus;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO;
#endregion

namespace CharlieWin.player
{
    public class RosterChar
    {
        public PlayerInv playerInv;
        public CharStats stats;
        public PlayerEmail email;
        public PlayerLevUp levup;
        public List<string> flags, completedMaps;
        public int levelPoints, followers;
        public float cash, hp;

        #region Stuff We Got Good At And Whatnot
        /// <summary>
        /// rosterID picks the slot within a band and bandID picks the outfit set; a bandID other
        /// than 0 to 3 adds no clothes.
        /// </summary>
        public RosterChar(Player p, int rosterID, int bandID)
        {
            playerInv = new PlayerInv(p);
            // Stats start from a null owner and index -1, and hp is taken from their maximum
            // before any clothes are added.
            stats = new CharStats(null, -1);
            completedMaps = new List<string>();
            flags = new List<string>();
            email = new PlayerEmail(p);
            levup = new PlayerLevUp(p);

            // Five slots per band, so rosterID 7 gives slot 2 and 12 also gives slot 2; in C# a
            // negative rosterID gives a negative remainder, which matches no case, so no clothes
            // are added.
            int rosterSlot = rosterID % 5;

            hp = stats.GetMaxHP();
            switch (bandID)
            {
                case 0: //manics
                    switch (rosterSlot)
                    {
                        case 0:
                            AddClothes("Charlie's Jacket");
                            // Equips clothes slot 0 with inventory index 0; every branch except
                            // the one in band 3 writes slot 0.
                            stats.clothesInvIdx[0] = 0;
                            break;
                        case 1:
                            AddClothes("Lester's T-Shirt");
                            stats.clothesInvIdx[0] = 0;
                            break;
                        case 2:
                            AddClothes("Tommy's Hoodie");
                            stats.clothesInvIdx[0] = 0;
                            break;
                        // This slot starts with no clothes in this band.
                        case 3:
                            break;
                        case 4:
                            AddClothes("Kelly's T-Shirt");
                            stats.clothesInvIdx[0] = 0;
                            break;
                    }
                    break;
                case 1: //button up
                    switch (rosterSlot)
                    {
                        case 0:
                            AddClothes("Charlie's Button Up");
                            stats.clothesInvIdx[0] = 0;
                            break;
                        case 1:
                            AddClothes("Lester's Gear");
                            stats.clothesInvIdx[0] = 0;
                            break;
                        case 2:
                            AddClothes("Tommy's Longsleeve");
                            stats.clothesInvIdx[0] = 0;
                            break;
                        case 3:
                            AddClothes("Button Up Rex");
                            stats.clothesInvIdx[0] = 0;
                            break;
                        case 4:
                            AddClothes("Kelly's Button Up");
                            stats.clothesInvIdx[0] = 0;
                            break;
                    }
                    break;
                case 2: //collar
                    switch (rosterSlot)
                    {
                        case 0:
                            AddClothes("Charlie's T-Shirt");
                            stats.clothesInvIdx[0] = 0;
                            break;
                        case 1:
                            AddClothes("Lester's Jacket");
                            stats.clothesInvIdx[0] = 0;
                            break;
                        case 2:
                            AddClothes("Tommy's Undershirt");
                            stats.clothesInvIdx[0] = 0;
                            break;
                        case 3:
                            AddClothes("White Collar Rex");
                            stats.clothesInvIdx[0] = 0;
                            break;
                        case 4:
                            AddClothes("Kelly's Hoodie");
                            stats.clothesInvIdx[0] = 0;
                            break;
                    }
                    break;
                // Only slot 2 gets an item in this band, and it goes into clothes slot 1 rather
                // than 0.
                case 3: //chaos
                    switch (rosterSlot)
                    {
                        case 2:
                            AddClothes("Tommy's Tricorn");
                            stats.clothesInvIdx[1] = 0;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Looks up the named clothes, sets defense to 1 and price to 0.25, and then adds the
        /// result to this member's inventory.
        /// </summary>
        private void AddClothes(string name)
        {
            ClothesEdit.clothes.Clothes c = Game1.clothes.GetClothes(name);
            c.attribs.defense = 1;
            c.attribs.price = 0.25f;
            playerInv.AddItem(c);
        }

        /// <summary>
        /// Must read fields in exactly the order Write writes them; a stream saved with a different
        /// layout goes out of step here.
        /// </summary>
        internal void Read(BinaryReader reader)
        {
            playerInv.Read(reader);
            stats.Read(reader);
            hp = reader.ReadSingle();

            // The marker string after hp checks that the inventory and stats were read to the
            // right length; a mismatch throws and stops the load partway through.
            if (reader.ReadString() != "sanestats") throw new Exception();
            levup.Read(reader);

            int flagCount = reader.ReadInt32();
            // The lists are cleared before filling so that reading again replaces their contents;
            // a count of zero leaves them empty.
            flags.Clear();
            for (int i = 0; i < flagCount; i++)
                flags.Add(reader.ReadString());

            int mapCount = reader.ReadInt32();
            completedMaps.Clear();
            for (int i = 0; i < mapCount; i++)
                completedMaps.Add(reader.ReadString());

            levelPoints = reader.ReadInt32();
            followers = reader.ReadInt32();
            cash = reader.ReadSingle();
            email.Read(reader);
        }
        #endregion

        internal void Write(BinaryWriter writer)
        {
            playerInv.Write(writer);
            stats.Write(writer);
            writer.Write(hp);

            // BinaryWriter writes strings with a length prefix, which ReadString reads back, so
            // the marker and the list entries round-trip.
            writer.Write("sanestats");
            levup.Write(writer);

            writer.Write(flags.Count);
            for (int i = 0; i < flags.Count; i++)
                writer.Write(flags[i]);

            writer.Write(completedMaps.Count);
            for (int i = 0; i < completedMaps.Count; i++)
                writer.Write(completedMaps[i]);

            writer.Write(levelPoints);
            writer.Write(followers);
            writer.Write(cash);
            email.Write(writer);
        }

        /// <summary>
        /// me is the live character whose stats and hp are saved, and player supplies everything
        /// else.
        /// </summary>
        internal void CopyFromPlayer(Player player, Character me)
        {
            // A character with this flag set is never saved: only a console warning is logged and
            // the roster data stays unchanged.
            if (me.neverEverCopyToRosterChar)
                Game1.debug.AddConsole("Warning: Attempted to write to roster character: " + me.ID + " to " + player.ID);
            else
            {
                playerInv.CopyFrom(player.inv);
                stats.CopyFrom(me.stats);
                levup.CopyFrom(player.levUp);
                hp = me.hp;

                // Entries are copied into this object's own lists, so later changes to the
                // player's lists do not reach the roster.
                completedMaps.Clear();
                foreach (string map in player.completedMaps)
                    completedMaps.Add(map);

                flags.Clear();
                foreach (string flag in player.flags)
                    flags.Add(flag);

                // The point count is saved separately from the levup copy and is written back into
                // player.levUp.points on restore.
                levelPoints = player.levUp.points;
                followers = player.squiddlus.followers;
                cash = player.cash;
                email.CopyFrom(player.email);
            }
        }

        /// <summary>
        /// Unlike CopyFromPlayer, this method has no guard and always overwrites the live player
        /// and character.
        /// </summary>
        internal void CopyToPlayer(Player player, Character me)
        {
            player.inv.CopyFrom(playerInv);
            me.stats.CopyFrom(stats);
            player.levUp.CopyFrom(levup);
            me.hp = hp;

            player.completedMaps.Clear();
            foreach (string map in completedMaps)
                player.completedMaps.Add(map);

            player.flags.Clear();
            foreach (string flag in flags)
                player.flags.Add(flag);

            player.levUp.points = levelPoints;
            // Followers are rebuilt from zero; at most 15 are added through AddFollower, and the
            // count is then set to the full saved value, so 40 saved followers give 15 AddFollower
            // calls and a final count of 40.
            player.squiddlus.followers = 0;

            for (int i = 0; i < (followers < 15 ? followers : 15); i++)
                player.squiddlus.AddFollower(me, true, 1);

            player.squiddlus.followers = followers;
            // The level is recomputed only after the final follower count is in place.
            player.squiddlus.UpdateLevel();
            player.cash = cash;
            player.email.CopyFrom(email);
        }
    }
}
