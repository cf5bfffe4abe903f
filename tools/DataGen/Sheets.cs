using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SheetEdit.TextureSheet;
using SceneEdit.scene;
using ToastEdit.map;

namespace DataGen
{
    /// <summary>
    /// Writes the sprite sheets (gfx/master.zcm), the menu's background video
    /// (scene/data/city.zcx) and the boss toasts (draw/toast/data/master.ztm). Every sheet has 256
    /// cells, each a block of the sheet's single-colour texture (tools/ContentGen, same sizes).
    /// </summary>
    public static class Sheets
    {
        /// <summary>
        /// Every sheet written, by name, plus a stand-in "chars" (type 3, no cells; the game builds
        /// the real one) for the writers that look sheet types up (Seg.Write, ToastMap, WorldMap).
        /// </summary>
        public static Dictionary<string, XTexture> Textures = new Dictionary<string, XTexture>();

        // Kind: texture w, h; cell w, h; origin inside the cell.
        static readonly Dictionary<string, int[]> Kinds = new Dictionary<string, int[]>
        {
            { "part", new[] { 64, 64, 32, 32, 16, 16 } },      // body parts, items, effects
            { "weapon", new[] { 64, 64, 64, 16, 16, 8 } },     // held at the grip
            { "prop", new[] { 64, 64, 64, 64, 32, 64 } },      // stands on its foot point
            { "cloud", new[] { 256, 128, 128, 64, 64, 32 } },
            { "logo", new[] { 256, 128, 256, 128, 128, 64 } },
            { "world", new[] { 256, 256, 64, 64, 32, 32 } },
            { "toast", new[] { 128, 128, 128, 128, 64, 64 } },
            { "floor", new[] { 256, 128, 256, 128, 0, 0 } },   // map tile, placed by its top-left
            { "scenery", new[] { 128, 128, 128, 128, 64, 128 } },
        };

        // Names (space separated), type (1 eager, 2 map art, 4 unloadable, 5 monster variant), kind.
        static readonly (string Names, int Type, string Kind)[] List =
        {
            ("sprites charlie lester tommy rex kelly goobones blackbones items miscitems food smashbits squiddlus moat", 1, "part"),
            ("rcharlie rlester rtommy rrex rkelly dcharlie dlester dtommy drex dkelly mcharlie mlester mtommy mrex mkelly", 1, "part"),
            ("weapons weapongore", 1, "weapon"),
            ("smashables smashables2", 1, "prop"),
            ("clouds", 1, "cloud"),
            ("cmlogo", 1, "logo"),
            ("worldmap", 1, "world"),
            ("toast", 1, "toast"),
            ("clothes_whiteshirt clothes_jacket hat_beanie gloves_biker shoes_sneakers", 1, "part"),
            ("hat_charliehair hat_lesterhair hat_kellyhair hat_rcharliehair hat_rlesterhair hat_rkellyhair", 1, "part"),
            ("hat_dcharliehair hat_dlesterhair hat_dkellyhair hat_mcharliehair hat_mlesterhair hat_mkellyhair", 1, "part"),
            ("tattoo_belly tattoo_bellyflip tattoo_back tattoo_chest tattoo_upperarm tattoo_elbow tattoo_wrist tattoo_fist", 1, "part"),
            ("zombie ninja fatty potato tepes circe inker bartender paramedic racks punktroll imp goliath sasquatch", 4, "part"),
            ("zombie2", 5, "part"),
            ("mapfloor", 2, "floor"),
            ("mapprops", 2, "scenery"),
        };

        // Worn sheets: the body parts (cell flags) a sheet covers, by name prefix, in the parts of
        // the CharDefs (Characters.cs): 0 head, 1 torso, 2 front arm, 3 back arm, 4 front leg,
        // 5 back leg.
        static readonly (string Prefix, int[] Parts)[] Worn =
        {
            ("clothes_", new[] { 1, 2, 3 }),
            ("hat_", new[] { 0 }),
            ("gloves_", new[] { 2, 3 }),
            ("shoes_", new[] { 4, 5 }),
            ("tattoo_upperarm", new[] { 2, 3 }),
            ("tattoo_elbow", new[] { 2, 3 }),
            ("tattoo_wrist", new[] { 2, 3 }),
            ("tattoo_fist", new[] { 2, 3 }),
            ("tattoo_", new[] { 1 }),
        };

        // Cells that carry a flag (XSpriteFlags): hidden map markers and world-map animation codes.
        static readonly (string Sheet, int Cell, int Flags)[] Flagged =
        {
            ("mapfloor", 255, XSpriteFlags.MAP_FLAGS_4XLAYERBUMP),
            ("worldmap", 1, XSprite.FLAG_WAVE_BACK),
            ("mapprops", 27, XSpriteFlags.MAP_FLAGS_CARTWIN), ("mapprops", 47, XSpriteFlags.MAP_FLAGS_SCROLL_LIM), ("mapprops", 61, XSpriteFlags.MAP_FLAGS_MOAT),
        };

        public static void Write()
        {
            var sheets = new List<XTexture>();
            foreach (var l in List)
                foreach (string name in l.Names.Split(' '))
                    sheets.Add(Sheet(name, l.Type, Kinds[l.Kind]));
            using (var w = Program.Create("gfx/master.zcm"))
            {
                w.Write(sheets.Count);
                foreach (XTexture t in sheets)
                {
                    t.Write(w);
                    Textures.Add(t.name, t);
                }
            }
            Textures.Add("chars", new XTexture(null, new string[0]));
            WriteScene();
            WriteToasts();
        }

        // Cell i is a cell-sized block of the texture, row by row, wrapping over the texture.
        // Worn sheets (clothes, hair, tattoos) match a hero's part when char_ref is the hero's
        // defIdx + 1 and flags the part idx (CharDraw.cs); one cell per hero and covered part, the
        // rest match nothing.
        static XTexture Sheet(string name, int type, int[] k)
        {
            XTexture t = new XTexture(null, new string[0]) { name = name, type = type, neverUnload = false, cell = new XSprite[256] };
            int[] parts = Worn.Where(p => name.StartsWith(p.Prefix)).Select(p => p.Parts).FirstOrDefault();
            int cols = k[0] / k[2], rows = k[1] / k[3];
            for (int i = 0; i < t.cell.Length; i++)
            {
                var r = new Rectangle(i % cols * k[2], i / cols % rows * k[3], k[2], k[3]);
                t.cell[i] = new XSprite { srcRect = r, origin = new Vector2(r.X + k[4], r.Y + k[5]) };
                foreach (var f in Flagged)
                    if (f.Sheet == name && f.Cell == i) t.cell[i].flags = f.Flags;
                if (parts == null) continue;
                bool used = i < parts.Length * 5;
                t.cell[i].char_ref = used ? i / parts.Length + 1 : 0;
                t.cell[i].flags = used ? parts[i % parts.Length] : -1 - i;
            }
            return t;
        }

        // One scene (SceneMgr shows scene 0 only): a "cam" layer with one key per menu background
        // level 0..4 (Menu.cs) at time level*5 (Layer.GetKey), a "master" tint and two pictures,
        // content gfx/scene/<texture>.
        static void WriteScene()
        {
            var scene = new Scene { name = "city", duration = 10f };
            var cam = new Layer { name = "cam" };
            float[][] spots = { new[] { 0f, 0f, -10f }, new[] { 60f, 20f, -9f }, new[] { -60f, 20f, -9f }, new[] { 0f, 60f, -8f }, new[] { 0f, -40f, -11f } };
            for (int lev = 0; lev < spots.Length; lev++)
                cam.keyframe.Add(new Keyframe { loc = new Vector3(spots[lev][0], spots[lev][1], spots[lev][2]), time = lev * 5 });
            var master = new Layer { name = "master" };
            master.keyframe.Add(new Keyframe());
            scene.layer.Add(cam);
            scene.layer.Add(master);
            scene.layer.Add(Picture("sky", new Vector3(0f, 0f, 0f), new Vector2(30f, 18f)));
            scene.layer.Add(Picture("city", new Vector3(0f, 250f, 0f), new Vector2(30f, 4f)));
            var video = new Video { duration = scene.duration };
            video.scenes.Add(scene);
            using (var w = Program.Create("scene/data/city.zcx"))
                video.Write(w);
        }

        static Layer Picture(string texture, Vector3 loc, Vector2 scale)
        {
            var layer = new Layer { name = texture };
            layer.keyframe.Add(new Keyframe { texture = texture, loc = loc, scale = scale });
            return layer;
        }

        // Boss toasts (BossToast.Init): the shared fallback "bossmonster" and the bosses' own. Each is
        // a picture block and a banner on the "toast" sheet, around the screen centre (640, 360).
        static void WriteToasts()
        {
            string[] names = { "bossmonster", "tepes", "circe" };
            using (var w = Program.Create("draw/toast/data/master.ztm"))
            {
                w.Write(names.Length);
                foreach (string name in names)
                {
                    var map = new ToastMap { tR = 1f, tG = 1f, tB = 1f, contrast = 1f };
                    map.layer.seg[0] = new ToastSeg { idx = 0, texture = "toast", loc = new Vector2(450f, 340f), scaling = new Vector2(2.5f, 2.5f) };
                    map.layer.seg[1] = new ToastSeg { idx = 1, texture = "toast", loc = new Vector2(640f, 560f), scaling = new Vector2(8f, 0.6f) };
                    w.Write(name);
                    map.WriteMaster(w, Textures);
                }
            }
        }
    }
}
