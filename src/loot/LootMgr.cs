/*
 * Holds loot in a fixed pool of slots, where a slot is free while its exists flag is false.
 * AddLoot fills the first free slot on a host or in a local game, and the host also raises
 * hostSendLootStatus. On a client the new loot is queued in clientNetSendLoot instead of the pool.
 * SendLootStatus writes a snapshot of every slot in use, and ReceiveLootStatus replaces the whole
 * pool with one. The random helpers build a payload and hand it to AddLoot.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
namespace CharlieWin.loot {
    /// <summary>
    /// Manages a list of Loot.
    /// </summary>
    public class LootMgr {
        /// <summary>
        /// Fixed at 64 slots, and every slot index fits in the single byte that SendLootStatus
        /// writes.
        /// </summary>
        public Loot[] loot;

        /// <summary>
        /// Set whenever the host adds loot; nothing in this class clears it.
        /// </summary>
        public bool hostSendLootStatus;
        /// <summary>
        /// Created on first use, and holds loot that has been through Init but sits outside the
        /// pool.
        /// </summary>
        public List<Loot> clientNetSendLoot;

        public LootMgr() {
            this.loot = new Loot[64];
            for (int i = 0; i < this.loot.Length; i++) {
                this.loot[i] = new Loot(); }
        }

        public void Update() {
            for (int i = 0; i < this.loot.Length; i++) {
                if (this.loot[i].exists)
                    this.loot[i].Update();
            }
        }

        /// <summary>
        /// Adds a random piece of clothing on the map.
        /// </summary>
        internal void AddRandomClothes(Vector3 loc, int level, int rarity) {
            // The category index i is 2 for t1 < 0.3, 1 for 0.3 to 0.6 and 0 otherwise, giving
            // about 30%, 30% and 40%.
            float t1 = Rand.GetRandomFloat(0, 1);
            int i = 0;
            if (t1 < 0.6f)
                i = 1;
            if (t1 < 0.3f)
                i = 2;
            ClothesEdit.clothes.Clothes c = new ClothesEdit.clothes.Clothes();
            c = new ClothesEdit.clothes.Clothes(Game1.clothes.GetRandomClothes(i, false, level));
            c.attribs.Randomize(level, i, rarity);
            c.SetRandomColor();
            // Launches from 40 units above loc with a random trajectory; the other random helpers
            // use the same offset and ranges.
            AddLoot(loc + new Vector3(0, 0, 40), Rand.GetRandomVec3(-50, 50, -50, 50, 500, 600), c);
        }

        internal void AddRandomRelic(Vector3 loc, float val) {
            // The relic index is picked at random from CamSpot.freeCatalog.
            AddLoot(loc + new Vector3(0, 0, 40), Rand.GetRandomVec3(-50, 50, -50, 50, 500, 600),
                player.squiddlus.CamSpot.freeCatalog[Rand.GetRandomInt(0, player.squiddlus.CamSpot.freeCatalog.Count)]);
        }


        internal void AddLoot(Vector3 loc, Vector3 traj, ClothesEdit.clothes.Clothes clothes) {
            // Each typed overload passes null for the other payloads and -1 for relic, so Init
            // takes the one given.
            AddLoot(loc, traj, clothes, null, null, -1);
        }

        internal void AddLoot(Vector3 loc, Vector3 traj, FoodEdit.food.Food food) {
            AddLoot(loc, traj, null, food, null, -1);
        }

        internal void AddLoot(Vector3 loc, Vector3 traj, miscItems.MiscItem miscItem) {
            AddLoot(loc, traj, null, null, miscItem, -1);
        }

        internal void AddLoot(Vector3 loc, Vector3 traj, int relic) {
            AddLoot(loc, traj, null, null, null, relic);
        }


        internal void AddLoot(Vector3 loc, Vector3 traj, ClothesEdit.clothes.Clothes clothes, FoodEdit.food.Food food, miscItems.MiscItem miscItem, int relic) {
            // A client never fills its own pool here; the queued loot reaches the pool only
            // through some other path.
            if (netplay.NetSession.IsClient()) {
                if (this.clientNetSendLoot == null)
                    this.clientNetSendLoot = new List<Loot>();
                Loot newLoot = new Loot();
                newLoot.Init(loc, traj, clothes, food, miscItem, relic);
                this.clientNetSendLoot.Add(newLoot);
            }
            else {
                if (netplay.NetSession.IsHost())
                    this.hostSendLootStatus = true;
                // Takes the first free slot; when all 64 are in use the loot is dropped without
                // notice, though the host flag is still set.
                for (int i = 0; i < this.loot.Length; i++) {
                    if (!this.loot[i].exists) {
                        this.loot[i].Init(loc, traj, clothes, food, miscItem, relic);
                        return;
                    }
                }
            }
        }

        internal void SendLootStatus(PacketWriter writer) {
            // Packet layout: message byte 15, a count byte, and then each slot index followed by
            // that slot's NetWrite data.
            netplay.NetPacker.WriteByte(writer, 15);
            int c = 0;
            for (int i = 0; i < this.loot.Length; i++) {
                if (this.loot[i].exists)
                    c++;
            }
            netplay.NetPacker.WriteByte(writer, c);
            for (int i = 0; i < this.loot.Length; i++) {
                if (this.loot[i].exists) {
                    netplay.NetPacker.WriteByte(writer, i);
                    this.loot[i].NetWrite(writer);
                }
            }
        }

        /// <summary>
        /// Every slot is cleared first so the snapshot replaces the state outright; an out-of-range
        /// index stops reading, leaving the remaining slots cleared.
        /// </summary>
        internal void ReceiveLootStatus(PacketReader reader) {
            int c = netplay.NetPacker.ReadByte(reader);
            for (int i = 0; i < this.loot.Length; i++) {
                this.loot[i].exists = false; }
            for (int i = 0; i < c; i++) {
                int i2 = netplay.NetPacker.ReadByte(reader);
                if (i2 < 0 || i2 >= this.loot.Length)
                    return;
                this.loot[i2].NetRead(reader);
            }
        }

        internal void AddRandomItem(Vector3 loc) {
            miscItems.MiscItem newMiscItem = new miscItems.MiscItem(2, 0);
            float t2 = Rand.GetRandomFloat(0, 1);
            // A 97.5% roll picks from six common defs and the rest from ten rarer ones, one per
            // switch case.
            if (t2 < 0.975f) {
                switch (Rand.GetRandomInt(0, 6)) {
                    case 0:
                        newMiscItem.def = 2;
                        break;
                    case 1:
                        newMiscItem.def = 6;
                        break;
                    case 2:
                        newMiscItem.def = 1;
                        break;
                    case 3:
                        newMiscItem.def = 5;
                        break;
                    case 4:
                        newMiscItem.def = 4;
                        break;
                    case 5:
                        newMiscItem.def = 7;
                        break;
                }
            }
            else {
                switch (Rand.GetRandomInt(0, 10)) {
                    case 0:
                        newMiscItem.def = 12;
                        break;
                    case 1:
                        newMiscItem.def = 13;
                        break;
                    case 2:
                        newMiscItem.def = 14;
                        break;
                    case 3:
                        newMiscItem.def = 15;
                        break;
                    case 4:
                        newMiscItem.def = 16;
                        break;
                    case 5:
                        newMiscItem.def = 17;
                        break;
                    case 6:
                        newMiscItem.def = 18;
                        break;
                    case 7:
                        newMiscItem.def = 11;
                        break;
                    case 8:
                        newMiscItem.def = 19;
                        break;
                    case 9:
                        newMiscItem.def = 20;
                        break;
                }
            }
            AddLoot(loc + new Vector3(0, 0, 40), Rand.GetRandomVec3(-50, 50, -50, 50, 500, 600), newMiscItem);
        }
    }
}
