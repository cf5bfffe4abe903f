/*
 * Writes character definitions, maps and monster definitions to files, then reads them back
 * through the game's own loaders and checks each field after the round trip. Each instance of the
 * class makes its own temporary directory and deletes it in Dispose, and xUnit creates one
 * instance per test, so tests never see each other's files. The map test assigns the static
 * Game1.map, which is why the class belongs to the game-statics collection and does not run
 * alongside other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using CharlieWin.chars.script;
using MapEdit.map;
using MonsterEdit.monsters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SheetEdit.TextureSheet;
using xCharEdit.Character;
using Xunit;

namespace CharlieWin.Tests
{
    // Character defs (character/data/*.zsx) and maps (map/data/*.zax) as the loader reads them.
    [Collection(GameStatics.NAME)]
    public class CharacterDataTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no hyphens, so each instance gets a
        /// directory name no other instance uses.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "charliewin-tests-" + Guid.NewGuid().ToString("N"));

        public CharacterDataTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive flag removes the directory together with the .zsx, .zax and .zmx files
            // the test wrote into it.
            Directory.Delete(dir, true);
        }

        static XTexture Sheet(string name, int type, params XSprite[] cells)
        {
            // GetUninitializedObject builds the sheet without running any XTexture constructor, so
            // only name, type and cell get values and every other field keeps its default zero or
            // null.
            XTexture sheet = (XTexture)RuntimeHelpers.GetUninitializedObject(typeof(XTexture));
            sheet.name = name;
            sheet.type = type;
            sheet.cell = cells;
            return sheet;
        }

        [Fact]
        public void CharDefWrittenIsLoadedWithItsAnimationsScriptsAndParts()
        {
            KeyFrame key = new KeyFrame { frameRef = 1, duration = 3, lerp = true };
            // The null in the middle slot is checked again after reading, so the format must keep
            // empty command slots as well as the filled ones.
            key.scriptCommand = new ScriptCommand[] { new ScriptCommand(ScriptCommandParser.COMMAND_SETANIM, 0, "idle"), null, new ScriptCommand(ScriptCommandParser.COMMAND_GOTOFRAME, 2, "") };
            Animation idle = new Animation { name = "idle", keyFrame = new[] { key, new KeyFrame { frameRef = 0, duration = 1 } } };
            Frame pose = new Frame { parts = 2, part = new[] {
                new Part { idx = 12, location = new Vector2(-10.5f, 40), rotation = 6.2f, scaling = new Vector2(1, -1), flip = 1 },
                new Part { idx = 1004, location = new Vector2(0, -80) } } };
            // Animation slot 0 is null and frame 0 is a bare Frame, so the test covers empty
            // entries at the start of both arrays.
            CharDef def = new CharDef("charlie", new Animation[] { null, idle }, new Frame[] { new Frame(), pose });

            string path = Path.Combine(dir, "charlie.zsx");
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
                def.Write(writer);

            // The path constructor only takes the texture name; loaded stays false until Load
            // reads the animations and frames.
            CharDef read = new CharDef(path, new Dictionary<string, XTexture>());
            Assert.Equal("charlie", read.texName);
            Assert.False(read.loaded);
            read.Load();
            Assert.True(read.loaded);

            // An empty animation slot keeps its place, so the indices characters use stay put.
            Assert.Null(read.GetAnimation(0));
            Animation anim = read.GetAnimation(1);
            Assert.Equal("idle", anim.name);
            Assert.Equal(2, anim.getKeyFrameArray().Length);
            KeyFrame k = anim.keyFrame[0];
            Assert.Equal(1, k.frameRef);
            Assert.Equal(3, k.duration);
            Assert.True(k.lerp);
            Assert.Equal(3, k.GetScriptCommandArray().Length);
            Assert.Equal(ScriptCommandParser.COMMAND_SETANIM, k.GetScriptCommand(0).command);
            Assert.Equal("idle", k.GetScriptCommand(0).sParam);
            Assert.Null(k.GetScriptCommand(1));
            Assert.Equal(ScriptCommandParser.COMMAND_GOTOFRAME, k.GetScriptCommand(2).command);
            Assert.Equal(2, k.GetScriptCommand(2).iParam);

            Assert.Equal(0, read.GetFrame(0).parts);
            Part[] parts = read.GetFrame(1).GetPartArray();
            Assert.Equal(2, parts.Length);
            Assert.Equal(12, parts[0].idx);
            Assert.Equal(new Vector2(-10.5f, 40), parts[0].location);
            Assert.Equal(6.2f, parts[0].rotation);
            Assert.Equal(new Vector2(1, -1), parts[0].scaling);
            Assert.Equal(1, parts[0].flip);
            Assert.Equal(1004, parts[1].idx);
            // Part 1 was written without a scaling, yet it reads back as (1, 1).
            Assert.Equal(Vector2.One, parts[1].scaling);
        }

        [Fact]
        public void MapWrittenIsReadBackWithItsLayersSegsCollisionAndScript()
        {
            // The map is built with an empty service container, so it has no services registered
            // at all.
            Game1.map = new CharlieWin.map.GameMap(new ContentManager(new GameServiceContainer()));
            Dictionary<string, XTexture> textures = new Dictionary<string, XTexture> {
                ["deco"] = Sheet("deco", TextureType.Deco,
                    new XSprite(),
                    new XSprite { flags = 13, cVec = new Vector3(0.2f, 0.4f, 0.6f) },
                    new XSprite { flags = XSpriteFlags.MAP_FLAGS_4XLAYERBUMP }),
                ["chars"] = Sheet("chars", TextureType.MapFlags,
                    new XSprite { name = "zombie" }, new XSprite { name = "imp" })
            };

            // With xSize 3 the reader sets rightLightX to 3 * CELL_WIDTH, which is checked after
            // reading.
            Map map = new Map { xSize = 3, brite = 0.8f, burnB = 0.3f, level = 4 };
            map.layer[0].seg[7] = new Seg { idx = 1, texture = "deco", loc = new Vector2(100, 200), rotation = 1.5f, scaling = new Vector2(2, 0.5f) };
            map.layer[1].seg[0] = new Seg { idx = 0, texture = "deco", loc = new Vector2(10, 20), scaling = Vector2.One };
            map.layer[1].seg[1] = new Seg { idx = 2, texture = "deco", scaling = Vector2.One };
            map.layer[1].seg[5] = new Seg { idx = 0, texture = "deco", loc = new Vector2(300, 500), scaling = Vector2.One };
            // Saved under a cell index the sheet no longer has for that monster: the name wins.
            map.layer[2].seg[1023] = new Seg { idx = 0, texture = "chars", monsterDef = "imp", flag = 9, food = "pizza", scaling = Vector2.One };
            map.col[0, 0] = Map.COL_FULL;
            map.col[2, 3] = Map.COL_LEV_2;
            // Index 99 is the highest column used here, so the collision grid is written and read
            // out to that far column.
            map.col[99, 9] = Map.COL_PIT;
            map.script[0] = "wait 1";
            map.script[2] = "spawn imp";

            string path = Path.Combine(dir, "street.zax");
            map.Write(path, textures);
            Map read = new Map();
            // Script slot 10 is set before reading to show that Read clears it; the assertions
            // expect every slot from 3 onward to be "".
            read.script[10] = "left from an earlier map";
            read.Read(path, textures);

            Assert.Equal(3, read.xSize);
            Assert.Equal(0.8f, read.brite);
            Assert.Equal(0.3f, read.burnB);
            Assert.Equal(4, read.level);
            // rightLightX is never written by the test, so this value is derived from xSize during
            // reading.
            Assert.Equal(3 * Map.CELL_WIDTH, read.rightLightX);

            Seg back = read.layer[0].seg[7];
            // Seg 6 was never set, and the gap before seg 7 must still read back as null.
            Assert.Null(read.layer[0].seg[6]);
            Assert.Equal(new Vector2(100, 200), back.loc);
            Assert.Equal(1.5f, back.rotation);
            Assert.Equal(new Vector2(2, 0.5f), back.scaling);
            // A deco marker cell hands its colour to the seg; plain cells leave "no colour".
            Assert.Equal(new Vector3(0.2f, 0.4f, 0.6f), back.cVec);
            Assert.Equal(new Vector3(-1, -1, -1), read.layer[1].seg[0].cVec);
            // Depths run from the layer's depth and a 4x layer bump brings later segs nearer.
            Assert.Equal(5f, back.depth);
            Assert.Equal(1f, read.layer[1].seg[1].depth);
            Assert.Equal(0f, read.layer[1].seg[5].depth);
            // Heights come from the collision under each seg.
            Assert.Equal(128f, read.layer[1].seg[5].height);

            Seg actor = read.layer[2].seg[1023];
            Assert.Equal("imp", actor.monsterDef);
            // The seg was written with idx 0, but "imp" is cell 1 of the chars sheet, so reading
            // resolves the index to 1.
            Assert.Equal(1, actor.idx);
            Assert.Equal(9, actor.flag);
            // The clothes field was never set, and it reads back as an empty string rather than
            // null.
            Assert.Equal("", actor.clothes);
            Assert.Equal("pizza", actor.food);

            Assert.Equal(Map.COL_FULL, read.col[0, 0]);
            Assert.Equal(Map.COL_LEV_2, read.col[2, 3]);
            Assert.Equal(Map.COL_PIT, read.col[99, 9]);
            Assert.Equal(Map.COL_NONE, read.col[1, 0]);
            // script[..3] takes slots 0 to 2; slot 1 was never set and reads back as "".
            Assert.Equal(new[] { "wait 1", "", "spawn imp" }, read.script[..3]);
            Assert.All(read.script[3..], line => Assert.Equal("", line));
        }

        // Monster defs (monster/data/master.zmx): a new one, saved before its char def or
        // texture is picked, reads back.
        [Fact]
        public void NewMonsterDefWrittenIsReadBack()
        {
            string path = Path.Combine(dir, "master.zmx");
            // A MonsterDef fresh from its default constructor is saved straight away, with no char
            // def or texture chosen.
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
                new MonsterDef().Write(writer);
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                // The texture dictionary is empty, and reading still succeeds because the def's
                // texture field is empty.
                MonsterDef read = new MonsterDef(reader, new Dictionary<string, XTexture>());
                Assert.Equal(("New", "", ""), (read.name, read.charDef, read.texture));
                // A new monster's maximum hit points default to 100, and that value survives the
                // round trip.
                Assert.Equal(100, read.mhp);
            }
        }
    }
}
