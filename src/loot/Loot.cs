/*
 * Keeps one item lying on the map and carries it through its life. Init fills it with a single
 * payload, which is clothes, food, a misc item or a relic index, and places it inside the map's X
 * bounds. Update drops it under gravity and, once it lands, nudges it away from nearby actors.
 * Draw renders a ground shadow and then the item, scaled by a pulse and a spawn grow-in. NetWrite
 * and NetRead carry the same state across the network behind a type byte; the copy constructor,
 * Init, NetWrite and Draw all check the payload in the order clothes, food, misc item, relic.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using CharlieWin.particles;
namespace CharlieWin.loot {
    /// <summary>
    /// Item that is on the map.
    /// </summary>
    public class Loot {
        /// <summary>
        /// loc is the world position, with Z as height; traj is a velocity in units per second,
        /// since Update multiplies it by Game1.frameTime.
        /// </summary>
        public Vector3 loc, traj;

        /// <summary>
        /// After Init, only the payload that was chosen is set and the others are null; relic uses
        /// -1 to mean none.
        /// </summary>
        public ClothesEdit.clothes.Clothes clothes;
        public FoodEdit.food.Food food;
        public miscItems.MiscItem miscItem;
        public int relic;

        /// <summary>
        /// frame counts up to 1 and wraps each second, driving the glint particles and the size
        /// pulse; spawnFrame rises from 0 to 1 over a quarter second so new loot grows in.
        /// </summary>
        float frame, spawnFrame; //animation frame
        public bool exists; //is on the map?

        /// <summary>
        /// exists starts false, so LootMgr treats a fresh instance as a free slot.
        /// </summary>
        public Loot() {
            this.relic = -1;
        }

        /// <summary>
        /// Copies only the payload, not loc, traj or exists, and takes the first non-null payload
        /// in priority order, deep-copied through its own copy constructor.
        /// </summary>
        public Loot(Loot loot) {
            this.relic = -1;
            if (loot.clothes != null) {
                this.clothes = new ClothesEdit.clothes.Clothes(loot.clothes); }
            else if (loot.food != null) {
                this.food = new FoodEdit.food.Food(loot.food); }
            else if (loot.miscItem != null) {
                this.miscItem = new miscItems.MiscItem(loot.miscItem); }
            else if (loot.relic > -1) {
                this.relic = loot.relic; }
        }

        /// <summary>
        /// Picks the first payload given, in priority order, copies it and clears the rest; with no
        /// payload and relic -1 it returns before touching any state, so a free slot in LootMgr
        /// stays free.
        /// </summary>
        public void Init(Vector3 loc, Vector3 traj, ClothesEdit.clothes.Clothes clothes, FoodEdit.food.Food food, miscItems.MiscItem miscItem, int relic) {
            if (clothes != null) {
                this.food = null;
                this.clothes = new ClothesEdit.clothes.Clothes(clothes);
                this.miscItem = null;
                this.relic = -1;
            }
            else
                if (food != null) {
                this.clothes = null;
                this.food = new FoodEdit.food.Food(food);
                this.miscItem = null;
                this.relic = -1;
            }
            else
                    if (miscItem != null) {
                this.clothes = null;
                this.food = null;
                this.miscItem = new miscItems.MiscItem(miscItem);
                this.relic = -1;
            }
            else
                        if (relic > -1) {
                this.food = null;
                this.clothes = null;
                this.miscItem = null;
                this.relic = relic;
            }
            else
                return;

            this.frame = 0;
            this.spawnFrame = 0;
            this.exists = true;
            //Make sure it doesn't spawn off the map
            if (loc.X < 128) {
                loc.X = 128;
                traj.X += 500; }
            if (loc.X > Game1.Map().xSize * 1280 - 128) {
                loc.X = Game1.Map().xSize * 1280 - 128;
                traj.X -= 500; }

            this.loc = loc;
            this.traj = traj;
        }

        /// <summary>
        /// Writes loc, traj, a type byte (1 clothes, 2 food, 4 misc, 3 relic, 0 none) and then the
        /// payload; the order must stay in step with NetRead.
        /// </summary>
        internal void NetWrite(PacketWriter writer) {
            netplay.NetPacker.WriteVec3(writer, this.loc);
            netplay.NetPacker.WriteVec3(writer, this.traj);

            if (this.clothes != null) {
                netplay.NetPacker.WriteByte(writer, 1);
                this.clothes.WriteMaster(writer);
                this.clothes.attribs.Write(writer);
            }
            else
                if (this.food != null) {
                netplay.NetPacker.WriteByte(writer, 2);
                this.food.Write(writer);
            }
            else
                    if (this.miscItem != null) {
                netplay.NetPacker.WriteByte(writer, 4);
                // def and flags go out raw, and then the catalog entry for def writes whatever
                // extra data that item kind carries.
                writer.Write(this.miscItem.def);
                writer.Write(this.miscItem.flags);
                loot.miscItems.MiscItemCatalog.itemDef[this.miscItem.def].Write(writer, this.miscItem);
            }
            else
                        if (this.relic > -1) {
                netplay.NetPacker.WriteByte(writer, 3);
                writer.Write(this.relic); }
            else
                netplay.NetPacker.WriteByte(writer, 0);

        }

        /// <summary>
        /// Sets exists before reading the type; a type byte outside 0..4 leaves the payload fields
        /// as they were.
        /// </summary>
        internal void NetRead(PacketReader reader) {
            this.loc = netplay.NetPacker.ReadVec3(reader);
            this.traj = netplay.NetPacker.ReadVec3(reader);
            this.exists = true;
            int type = netplay.NetPacker.ReadByte(reader);
            switch (type) {
                case 0:
                    this.relic = -1;
                    this.food = null;
                    this.clothes = null;
                    this.miscItem = null;
                    break;
                case 1:
                    this.clothes = new ClothesEdit.clothes.Clothes();
                    this.clothes.ReadMaster(reader);
                    this.clothes.attribs.Read(reader);
                    this.relic = -1;
                    this.food = null;
                    this.miscItem = null;
                    break;
                case 4:
                    this.miscItem = new loot.miscItems.MiscItem(0, 0);
                    this.miscItem.def = reader.ReadInt32();
                    this.miscItem.flags = reader.ReadInt32();
                    // A def outside the catalog hides the item and drops its payload, and the
                    // catalog Read is not called for it.
                    if (this.miscItem.def < 0 || this.miscItem.def >= System.Linq.Enumerable.Count(loot.miscItems.MiscItemCatalog.itemDef)) {
                        this.exists = false;
                        this.miscItem = null;
                        this.relic = -1;
                        this.food = null;
                        this.clothes = null;
                        break;
                    }
                    loot.miscItems.MiscItemCatalog.itemDef[this.miscItem.def].Read(reader, this.miscItem);
                    this.relic = -1;
                    this.food = null;
                    this.clothes = null;
                    break;
                case 2:
                    this.food = new FoodEdit.food.Food();
                    this.food.Read(reader);
                    this.relic = -1;
                    this.clothes = null;
                    this.miscItem = null;
                    break;
                case 3:
                    this.relic = reader.ReadInt32();
                    this.food = null;
                    this.clothes = null;
                    this.miscItem = null;
                    break;
            }
        }

        public void Update() {
            Vector3 parentLoc = loc;
            // gr is the ground height under the item; above it the item is airborne, at or below
            // it the item is resting.
            float gr = Game1.Map().GetGround(loc);
            if (loc.Z > gr) {
                // Gravity of 1600 units/s²; at a frameTime of 1/60 this takes about 26.7 from
                // traj.Z each frame.
                traj.Z -= 1600 * Game1.frameTime;
                loc += traj * Game1.frameTime;
                // Snaps onto the ground so a fast fall can't carry the item below it; the next
                // Update then takes the grounded branch.
                if (loc.Z <= gr)
                    loc.Z = gr;
                // On a collision only X and Y go back to their old values, so the item keeps
                // falling and slides down walls instead of sticking.
                if (Game1.Map().TestCol(loc)) {
                    loc.X = parentLoc.X;
                    loc.Y = parentLoc.Y;
                }
            }
            else {
                // Each existing actor with buyer set that is within 100 units on both X and Y
                // pushes the item away at 300 units/s per axis; pushes from several actors add up.
                for (int i = 0; i < Game1.actorMgr.actor.Length; i++) {
                    if (!Game1.actorMgr.actor[i].exists || !Game1.actorMgr.actor[i].buyer)
                        continue;
                    Vector3 vec3 = loc - Game1.actorMgr.actor[i].loc;
                    if (vec3.X < 100 && vec3.X > -100 && vec3.Y < 100 && vec3.Y > -100) {
                        if (vec3.X > 0)
                            loc.X += Game1.frameTime * 300f;
                        if (vec3.X < 0)
                            loc.X -= Game1.frameTime * 300f;
                        if (vec3.Y > 0)
                            loc.Y += Game1.frameTime * 300f;
                        if (vec3.Y < 0)
                            loc.Y -= Game1.frameTime * 300f;
                    }
                }
            }

            // A soft push of 300 units/s inward while within 300 of either X edge, on top of
            // Init's hard clamp at 128.
            if (loc.X < 300)
                loc.X += Game1.frameTime * 300;
            if (loc.X > Game1.Map().xSize * 1280 - 300)
                loc.X -= Game1.frameTime * 300;

            // Once a second, adds a glint near the item, but only while fewer than 150 particles
            // are alive.
            frame += Game1.frameTime;
            if (frame > 1) {
                frame--;
                if (Game1.pMan.totalParticles < 150)
                    Game1.pMan.AddParticle(ParticleCatalog.GLINT, loc + Rand.GetRandomVec3(-50, 50, 30, 50, 30, 80), new Vector3(), Rand.GetRandomFloat(0.3f, 0.5f), 0, 0, 0);
            }

            if (spawnFrame < 1f) {
                spawnFrame += Game1.frameTime * 4f;
                // At 4 per second spawnFrame reaches 1 after 0.25 s, and the clamp stops it there.
                if (spawnFrame > 1f)
                    spawnFrame = 1f;
            }
        }

        public void Draw() {
            // The shadow is drawn first, at ground height, and then the item at its own screen
            // position.
            DrawGroundShadow();
            Vector2 dloc = MapEdit.ScrollManager.GetScreenLoc(loc, 0);
            Draw(dloc);
        }

        /// <summary>
        /// Pulse: for frame in (0.8, 0.9] scale grows toward 1.1, and for (0.9, 1] it falls back
        /// toward 1; frame 0.85 and frame 0.95 both give 1.05. Multiplying by spawnFrame makes new
        /// loot grow in from zero.
        /// </summary>
        public void Draw(Vector2 dloc) {
            float scale = 1;
            if (frame > 0.9f)
                scale += (1f - frame);
            else
                if (frame > 0.8f)
                scale += frame - 0.8f;
            scale *= spawnFrame;

            if (this.clothes != null) {
                int imgIndex = 40;
                float depth = 1;
                // Type 0 picks its image by height above ground: gh 0 gives 45, 25 gives 43 and 35
                // gives 42, and otherwise 40 is used. Type 1 uses 41, or 82 with altImg, drawn at
                // 0.9 depth. Type 2 uses 60, or 61 when the absolute Z is under 5, plus 20 with
                // altImg.
                switch (this.clothes.type) {
                    case 0:
                        float gh = loc.Z - Game1.Map().GetGround(loc);
                        if (gh >= 0 && gh < 39)
                            imgIndex = 42 + (3 - (int)(gh / 10));
                        break;
                    case 1:
                        imgIndex = 41;
                        depth = 0.9f;
                        if (this.clothes.altImg)
                            imgIndex += 41;
                        break;
                    case 2:
                        imgIndex = 60;
                        if (loc.Z < 5)
                            imgIndex = 61;
                        if (this.clothes.altImg)
                            imgIndex += 20;
                        break;
                }
                CharlieWin.clothes.GameClothesDraw.Draw(this.clothes, dloc, MapEdit.ScrollManager.cannedDepth[0] * scale * depth, imgIndex, 0, Game1.textures, Game1.clothes);
            }
            else
                if (this.food != null) {
                // Food, misc items and relics are drawn 30 depth-scaled units above dloc; food and
                // misc items are drawn at 0.6 scale.
                CharlieWin.food.GameFoodDraw.DrawFood(dloc + new Vector2(0, MapEdit.ScrollManager.cannedDepth[0] * -30),
                    MapEdit.ScrollManager.cannedDepth[0] * scale * 0.6f, this.food, 1f);
            }
            else if (this.miscItem != null) {
                loot.miscItems.GameMiscItemDraw.Draw(dloc + new Vector2(0, MapEdit.ScrollManager.cannedDepth[0] * -30), 
                    MapEdit.ScrollManager.cannedDepth[0] * scale * 0.6f, this.miscItem);
            }
            else
                    if (this.relic > -1) {
                RelicMgr.DrawRelic(dloc + new Vector2(0, MapEdit.ScrollManager.cannedDepth[0] * -30),
                    MapEdit.ScrollManager.cannedDepth[0] * scale, this.relic, 1);
            }
        }

        /// <summary>
        /// Draws sprite 46 in black at 40% alpha on the ground under the item, squashed to half
        /// height.
        /// </summary>
        internal void DrawGroundShadow() {
            int imgNum = 46;
            SheetEdit.TextureSheet.XTexture tex = Game1.drawMgr.GetSpritesTexture();
            Texture2D pic = tex.GetTexture();
            Rectangle r = tex.GetSpriteRect(imgNum);
            Vector2 p = tex.GetSpriteOrigin(imgNum);
            // The origin is turned from sheet coordinates into coordinates relative to the sprite
            // rectangle by subtracting the rectangle's corner.
            p.X -= r.X;
            p.Y -= r.Y;
            SpriteTools.sprite.Draw(pic, MapEdit.ScrollManager.GetScreenLoc(new Vector3(loc.X, loc.Y, Game1.Map().GetGround(this.loc)), 0), r,
                new Color(0, 0, 0, 0.4f), 0, p, MapEdit.ScrollManager.cannedDepth[0] * new Vector2(1, 0.5f), SpriteEffects.None, 1);
        }
    }
}
