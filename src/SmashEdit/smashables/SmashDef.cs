/*
 * Describes one breakable prop (sprite cell, collision size, hit points, draw offset and up to
 * sixteen spawn entries) and moves it to and from a binary stream. SmashDef.Read and Write fix the
 * field order and pass each used spawn to SmashSpawn.Read and Write, so the two pairs must change
 * together. Draw issues the TYPE_DRAW_SMASHBIT spawns first and the main image last, choosing
 * between two texture sheets by index. totalSpawns marks how many leading array slots are in use;
 * the rest stay as constructed.
 */
using System;
using Microsoft.Xna.Framework;
using System.IO;
using SheetEdit.TextureSheet;
using MapEdit;

namespace SmashEdit.smashables
{
    public class SmashDef
    {
        /// <summary>
        /// Codes named for the liftable field; this class stores and serialises liftable as a plain
        /// int without checking it against them.
        /// </summary>
        public const int LIFT_ALL = 0;
        public const int LIFT_HEAVY = 1;
        public const int LIFT_NONE = 2;
        public const int LIFT_DOOR = 3;
        public const int LIFT_HAZARD = 4;
        public const int LIFT_GRINDER = 5;
        public const int LIFT_INDESTRUCTIBLE = 6;
        public const int LIFT_SWITCH_1 = 7;
        public const int LIFT_SWITCH_2 = 8;

        //the individual spawns
        public struct SmashSpawn
        {
            /// <summary>
            /// Codes for SmashSpawn.type; within this file only TYPE_DRAW_SMASHBIT changes
            /// behaviour, in Draw.
            /// </summary>
            public const int TYPE_SMASHBIT = 0;
            public const int TYPE_WEAPON = 1;
            public const int TYPE_FLAME = 2;
            public const int TYPE_SMOKE = 3;
            public const int TYPE_DRAW_SMASHBIT = 4;
            public const int TYPE_FIREBALL = 5;
            public const int TYPE_EXPLODE = 6;
            public const int TYPE_SWAP = 7;
            public const int TYPE_AMBULANCELITE = 8;
            public const int TYPE_GOO = 9;
            public const int TYPE_CANDLE = 10;
            public const int TYPE_GUNS = 11;
            public const int TYPE_ACID = 12;
            public const int TYPE_BLADE = 13;
            public const int TYPE_RANDOM_SWAP = 14;
            public const int TYPE_GLINT = 15;
            public const int TYPE_TREASURE = 16;
            public const int TYPE_MEDKIT = 17;
            public const int TYPE_ACID_BOMB = 18;
            public const int TYPE_INSTAPOP = 19;
            public const int TYPE_CRASHLAND = 20;
            public const int TYPE_TORCH = 21;
            public const int TYPE_LAMP = 22;
            public const int TYPE_HARDWARE = 23;
            public const int TYPE_HARDWARE_OR_GUN = 24;


            //particle idx
            public const int PARTICLE_IDX_NORMAL = 0;
            public const int PARTICLE_IDX_10HP = 1;
            public const int PARTICLE_IDX_20HP = 2;
            public const int PARTICLE_IDX_90HP = 3;

            /// <summary>
            /// Offset of the spawn from the prop; Draw uses only X and Y, multiplied by the same
            /// scale as the image.
            /// </summary>
            public Vector3 loc;
            public Vector3 locRange;
            public Vector3 traj;
            public Vector3 trajRange;
            public int type;
            public int idx;
            //count is either how many smashbits or how many weapons to be spawned
            public int count;
            public float rotation;


            /// <summary>
            /// Writes twelve floats for the four vectors in X, Y, Z order, then type, idx, count
            /// and rotation, 64 bytes in all; Read consumes them in the same order.
            /// </summary>
            public void Write(BinaryWriter writer)
            {
                writer.Write(loc.X);
                writer.Write(loc.Y);
                writer.Write(loc.Z);
                writer.Write(locRange.X);
                writer.Write(locRange.Y);
                writer.Write(locRange.Z);
                writer.Write(traj.X);
                writer.Write(traj.Y);
                writer.Write(traj.Z);
                writer.Write(trajRange.X);
                writer.Write(trajRange.Y);
                writer.Write(trajRange.Z);
                writer.Write(type);
                writer.Write(idx);
                writer.Write(count);
                writer.Write(rotation);
            }

            public void Read(BinaryReader reader)
            {
                loc = new Vector3(
                    reader.ReadSingle(),
                    reader.ReadSingle(),
                    reader.ReadSingle());
                locRange = new Vector3(
                    reader.ReadSingle(),
                    reader.ReadSingle(),
                    reader.ReadSingle());
                traj = new Vector3(
                    reader.ReadSingle(),
                    reader.ReadSingle(),
                    reader.ReadSingle());
                trajRange = new Vector3(
                    reader.ReadSingle(),
                    reader.ReadSingle(),
                    reader.ReadSingle());
                type = reader.ReadInt32();
                idx = reader.ReadInt32();
                count = reader.ReadInt32();
                // A stored count of zero or below comes back as 1, the same default the SmashDef
                // constructor gives every slot, so after Read count is never below 1.
                if (count < 1)
                    count = 1;
                rotation = reader.ReadSingle();
            }

            /// <summary>
            /// SmashSpawn is a struct, so this changes the caller's storage only when called on a
            /// variable or array element, as SmashDef.CopyFrom does with spawn[i]; called on a
            /// copy, the copied values would not reach the original.
            /// </summary>
            internal void CopyFrom(SmashSpawn smashSpawn)
            {
                this.loc = smashSpawn.loc;
                this.locRange = smashSpawn.locRange;
                this.traj = smashSpawn.traj;
                this.trajRange = smashSpawn.trajRange;
                this.type = smashSpawn.type;
                this.idx = smashSpawn.idx;
                this.count = smashSpawn.count;
                this.rotation = smashSpawn.rotation;


            }
        }
        public String name;
        public int image; //texture idx
        public Vector3 size; //for interaction
        public float hp;
        public Vector2 offset; //offset draw to isometric drawing
        public float shadowAngle;
        public int liftable;
        public SmashSpawn[] spawn; //drop shock smoke gibbs etc
        /// <summary>
        /// Number of leading entries of spawn in use; Draw, Write and Read touch only indices below
        /// it, so it has to stay between 0 and 16.
        /// </summary>
        public int totalSpawns;

        public SmashDef()
        {
            // Sixteen slots are allocated once and never resized; Read fills them in place and
            // expects the stored totalSpawns to be at most 16.
            spawn = new SmashSpawn[16];
            for (int i = 0; i < spawn.Length; i++)
            {
                // Unused slots start with count 1, matching what Read produces for a non-positive
                // count.
                spawn[i].count = 1;
            }
        }

        /// <summary>
        /// Copies all sixteen spawn slots, not only the first totalSpawns, so slots past the count
        /// match as well. Each object keeps its own array; only the struct values move across.
        /// </summary>
        public void CopyFrom(SmashDef other)
        {
            this.name = other.name;
            this.image = other.image;
            this.size = other.size;
            this.hp = other.hp;
            this.offset = other.offset;
            this.shadowAngle = other.shadowAngle;
            this.liftable = other.liftable;
            this.totalSpawns = other.totalSpawns;
            for (int i = 0; i < spawn.Length; i++)
            {
                this.spawn[i].CopyFrom(other.spawn[i]);
            }
        }

        /// <summary>
        /// hitFrame squashes every sprite: horizontal scale is 1 + hitFrame / 2 and vertical 1 -
        /// hitFrame / 2, so hitFrame 0.4 gives (1.2, 0.8) times scale. brite is passed for red,
        /// green and blue alike, giving a grey tint.
        /// </summary>
        public void Draw(Vector2 loc, float scale, XTexture xtex, XTexture xTex2, float hitFrame, float brite)
        {
            for (int i = 0; i < totalSpawns; i++)
            {
                int type = spawn[i].type;

                // Only decorative smashbit spawns are drawn; every other spawn type is skipped
                // here.
                if (type == SmashSpawn.TYPE_DRAW_SMASHBIT)
                {
                    // Indices 0 to 63 come from xtex; 64 and above come from xTex2 at idx % 64, so
                    // idx 70 draws cell 6 of xTex2.
                    if (spawn[i].idx < 64)
                    {
                        xtex.Draw(loc + new Microsoft.Xna.Framework.Vector2(
                      spawn[i].loc.X, spawn[i].loc.Y) * scale,
                      spawn[i].idx,
                      new Vector2(1 + hitFrame * 0.5f, 1 - hitFrame * 0.5f) * scale, 0, brite, brite, brite, 1);
                    }
                    else
                    {
                        xTex2.Draw(loc + new Microsoft.Xna.Framework.Vector2(
                     spawn[i].loc.X, spawn[i].loc.Y) * scale,
                     spawn[i].idx % 64,
                     new Vector2(1 + hitFrame * 0.5f, 1 - hitFrame * 0.5f) * scale, 0, brite, brite, brite, 1);

                    }
                }
            }
            // The main image is issued after the spawn parts, with the same 64-per-sheet split:
            // image 65 draws cell 1 of xTex2.
            if (image < 64)
            {
                xtex.Draw(loc + offset * scale, image % 64,
               new Vector2(1 + hitFrame * 0.5f, 1 - hitFrame * 0.5f) * scale, 0, brite, brite, brite, 1);
            }
            else
            {
                xTex2.Draw(loc + offset * scale, image % 64,
               new Vector2(1 + hitFrame * 0.5f, 1 - hitFrame * 0.5f) * scale, 0, brite, brite, brite, 1);

            }
        }

        /// <summary>
        /// This field order is the file format: name, image, liftable, offset, shadowAngle, size,
        /// hp, then the spawn count and that many spawns. Read mirrors it exactly, so reordering
        /// breaks existing files.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(image);
            writer.Write(liftable);
            writer.Write(offset.X);
            writer.Write(offset.Y);
            writer.Write(shadowAngle);
            writer.Write(size.X);
            writer.Write(size.Y);
            writer.Write(size.Z);
            writer.Write(hp);

            writer.Write(totalSpawns);
            for (int i = 0; i < totalSpawns; i++)
            {
                spawn[i].Write(writer);
            }



        }

        /// <summary>
        /// Overwrites this object in place. Slots at or past the stored totalSpawns keep whatever
        /// they held before; Draw and Write ignore them.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            image = reader.ReadInt32();
            liftable = reader.ReadInt32();
            offset = new Vector2(
                reader.ReadSingle(),
                reader.ReadSingle());
            shadowAngle = reader.ReadSingle();
            size = new Vector3(
                reader.ReadSingle(),
                reader.ReadSingle(),
                reader.ReadSingle());
            hp = reader.ReadSingle();

            totalSpawns = reader.ReadInt32();

            for (int i = 0; i < totalSpawns; i++)
            {
                spawn[i].Read(reader);
            }
        }
    }
}
