/*
 * Saves and rebuilds the furniture of a player's home as smashables, stored in one player flag of
 * the form "#home#|def|x|y|def|x|y…". SetOwner picks the character, then ConstructScene clears
 * every smashable and re-adds each saved item. SaveScene replaces the flag with the smashables
 * that currently exist.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

using MapEdit.map;

using CharlieWin.character;
using CharlieWin.netplay;
using CharlieWin.draw;
using CharlieWin.sfx;

using CharlieWin.map.bucket;
using CharlieWin.debug;

namespace CharlieWin.map.specialModes.mode {
    public class Home : SpecialMode {
        const string HOME = "#home#";
        public int houseIdx;

        public override void Init() {
            base.Init();
        }
        public void SetOwner(int idx) {
            // idx is one-based; the character slot is idx - 1.
            houseIdx = idx-1;

            ConstructScene();
        }

        public void ConstructScene() {
            // Smashables are cleared before the player check, so a missing or remote player leaves
            // the room empty.
            for (int i = 0; i < Game1.sMan.smashable.Length; i++) {
                Game1.sMan.smashable[i].exists = false;
            }

            Character c = Game1.character[houseIdx];
            Player player = Game1.gamerPlayerMap.GetPlayer(c);
            if (player == null || player.remote) { return; }
            for (int i = 0; i < player.flags.Count; i++) {
                if (player.flags[i].StartsWith(HOME)) {
                    string[] splits = player.flags[i].Split('|');
                    // The flag is read in steps of three fields after the tag. Example:
                    // "#home#|5|100|200" splits into four parts, and j = 1 adds definition 5 at
                    // (100, 200, 0).
                    for (int j = 1; j < splits.Length-2; j += 3) {
                        Vector3 loc = new Vector3(Convert.ToSingle(splits[j + 1]), Convert.ToSingle(splits[j + 2]), 0);
                        int def = Convert.ToInt32(splits[j]);
                        // A client also registers each item with AddNetSmashable before adding it
                        // locally.
                        if (NetSession.IsClient()) {
                            Game1.sMan.AddNetSmashable(loc, def);
                        }
                        Game1.sMan.AddSmashable(loc, def, -1);
                    }
                    break;
                }
            }
        }

        internal override bool CanJoin() { return false; }

        public void SaveScene() {
            Character c = Game1.character[houseIdx];
            Player player = Game1.gamerPlayerMap.GetPlayer(c);
            if (player == null) { return; }
            // Only the first home flag is removed and replaced.
            for (int i = 0; i < player.flags.Count; i++) {
                if (player.flags[i].StartsWith(HOME)) {
                    player.flags.RemoveAt(i);
                    break;
                }
            }
            string flag = HOME;
            for (int i = 0; i < Game1.sMan.smashable.Length; i++) {
                if (Game1.sMan.smashable[i].exists) {
                    // Coordinates are truncated to whole numbers and Z is not saved, so restored
                    // items sit at Z = 0.
                    flag += "|" + Game1.sMan.smashable[i].def.ToString() + "|" + ((int)Game1.sMan.smashable[i].loc.X).ToString() + "|" + ((int)Game1.sMan.smashable[i].loc.Y).ToString();
                }
            }

            player.flags.Add(flag);
        }
    }
}
