/*
 * Checks the camera maths and the sheet record format directly, without driving a game.
 * ScrollManager's statics are set by hand, and its screen and world conversions are checked
 * against fixed numbers and against round trips. An XTexture is written to a memory stream and
 * read back through its reader constructor. Joining the game-statics collection keeps these tests
 * from running alongside other tests that set the same statics.
 */
using System.IO;
using System.Runtime.CompilerServices;
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SheetEdit.TextureSheet;
using Xunit;

namespace CharlieWin.Tests
{
    // The camera (ScrollManager) and the sheet records of gfx/master.zcm (XTexture).
    [Collection(GameStatics.NAME)]
    public class DrawingTests
    {
        [Fact]
        public void ScreenAndRealLocationsAreEachOthersInverseAtAnyCamera()
        {
            // The screen centre is (640, 360), so a point at the scroll position lands there at
            // zoom -8.
            ScrollManager.screenSize = new Vector2(1280, 720);
            ScrollManager.scroll = new Vector2(300, 200);
            ScrollManager.zoom = -8f;
            // At zoom -8 the play plane is drawn 1:1, centred on scroll; height lifts a point up.
            Assert.Equal(new Vector2(740, 360), ScrollManager.GetScreenLoc(new Vector2(400, 200)));
            // Y 250 is 50 below the scroll, so it would land at 410; a height of 100 lifts it to
            // 310. X behaves as on the line above.
            Assert.Equal(new Vector2(740, 310), ScrollManager.GetScreenLoc(new Vector3(400, 250, 100)));

            Vector2 point = new Vector2(-1234.5f, 678.25f);
            // Each vector packs one camera as scroll X, scroll Y and zoom, so the round trip is
            // checked at three zooms and at scrolls far from the origin.
            foreach (Vector3 cam in new[] { new Vector3(0, 0, -12), new Vector3(5000, -40, -8), new Vector3(-250, 900, -20) })
            {
                ScrollManager.scroll = new Vector2(cam.X, cam.Y);
                ScrollManager.zoom = cam.Z;
                foreach (float depth in new[] { 0f, 1f, 5f })
                {
                    // Converting to the screen and back at the same depth must return the starting
                    // point. The check holds to two decimals, which allows for float rounding at
                    // large scrolls.
                    Vector2 back = ScrollManager.GetRealLoc(ScrollManager.GetScreenLoc(point, depth), depth);
                    Assert.Equal(point.X, back.X, 2);
                    Assert.Equal(point.Y, back.Y, 2);
                }
            }
            // Deeper layers are drawn smaller.
            Assert.True(ScrollManager.GetSize(5f) < ScrollManager.GetSize(0f));
        }

        [Fact]
        public void SheetRecordWrittenIsReadBackWithItsCellsInTheirSlots()
        {
            // No constructor runs, so the test sets by hand every field it expects to see written.
            XTexture sheet = (XTexture)RuntimeHelpers.GetUninitializedObject(typeof(XTexture));
            sheet.name = "sprites";
            sheet.type = XTexture.TYPE_MAP;
            // The null middle slot checks that empty cells keep their place. The third cell has no
            // name, so it is read back as an empty string.
            sheet.cell = new XSprite[] {
                new XSprite { srcRect = new Rectangle(0, 16, 64, 32), origin = new Vector2(32.5f, 40), name = "glow", flags = 13, char_ref = -1, cVec = new Vector3(1, 0.5f, 0) },
                null,
                new XSprite { srcRect = new Rectangle(128, 0, 256, 512), origin = new Vector2(200, 500), flags = 71, char_ref = 3 }
            };

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // The record is written twice so the test can check that one read consumes exactly one
            // record.
            sheet.Write(writer);
            sheet.Write(writer);
            stream.Position = 0;
            BinaryReader reader = new BinaryReader(stream);
            // The reader constructor takes a content manager; one with an empty service container
            // is enough here.
            ContentManager content = new ContentManager(new GameServiceContainer());
            XTexture read = new XTexture(reader, content);

            Assert.Equal("sprites", read.name);
            Assert.Equal(XTexture.TYPE_MAP, read.type);
            Assert.Equal(3, read.cell.Length);
            Assert.Null(read.cell[1]);
            Assert.Equal(new Rectangle(0, 16, 64, 32), read.GetSpriteRect(0));
            Assert.Equal(new Vector2(32.5f, 40), read.GetSpriteOrigin(0));
            Assert.Equal("glow", read.cell[0].name);
            Assert.Equal(13, read.cell[0].flags);
            Assert.Equal(-1, read.cell[0].char_ref);
            Assert.Equal(new Vector3(1, 0.5f, 0), read.cell[0].cVec);
            Assert.Equal(new Rectangle(128, 0, 256, 512), read.GetSpriteRect(2));
            Assert.Equal(new Vector2(200, 500), read.GetSpriteOrigin(2));
            Assert.Equal("", read.cell[2].name);
            Assert.Equal(3, read.cell[2].char_ref);
            // Records follow one another in master.zcm: the next one starts where this one ended.
            Assert.Equal("sprites", new XTexture(reader, content).name);
            // After two reads the whole stream has been consumed, so nothing is left behind
            // between records.
            Assert.Equal(stream.Length, stream.Position);
        }
    }
}
