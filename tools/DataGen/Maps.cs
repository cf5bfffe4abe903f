using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using MapEdit.map;
using WorldMapEdit.map;
using SheetEdit.TextureSheet;
using MonsterEdit.monsters;
using WeaponEdit.weapons;
using SmashEdit.smashables;

namespace DataGen
{
    /// <summary>
    /// Writes the level maps (map/data/*.zax, through Map.Write) and the world map
    /// (worldmap/data/world.zwm, through WorldMap.Write). A new game falls into hell; walking off
    /// its right edge leads to street, and street's to the bar (shop, tattoos, mash and ferment),
    /// whose door opens the world map; the bar also leads to the ring and to the home hall.
    /// </summary>
    public static class Maps
    {
        // name | xSize | backdrop (MapBack idx) | things, ';' apart | script, ';' apart.
        // Things (layer-1 segs): "w <weapon> x y" a weapon lying there, "s <smashable> x y",
        // "a <monster> x y anim [food]" a "chars" actor playing that CharDef animation (racks:
        // 23 world-map door, 14 shop counter, 98 mash, 100 ferment, clothes_/hat_ racks) that
        // sells food, or "misc_<item>" / "relic_<relic name>" (GameMap.Read).
        static readonly string[] Levels = new[]
        {
            "hell|3|4|w bat 900 800;w pipe 1800 1000;s crate 1300 700;s barrel 2600 900|" +
                "music choir;midcheck;makebucket 3 10;addbucket imp;addbucket ogre;bucketwait;midend;setclear;xit 0;endlevel street",
            "street|4|6|w hammer 1200 900;w katana 2800 800;s crate 900 700;s trashcan 2000 1000;s box 3300 750|" +
                "music metal;makebucket 3 6;addbucket zombie;addbucket ninja;bucketwait;xhold 3840;" +
                "makebucket 4 8;addbucket zombie;addbucket ninja;addbucket fatty;bucketwait;wait 8;postscreen;postwait;setclear;xit 0;endlevel bar",
            "bar|2|6|a racks 300 700 23;a racks 800 650 14;a racks 1100 650 1;a racks 1300 650 2;" +
                "a bartender 1600 700 0 Burger;a inker 1900 700 0;a racks 900 1050 98;a racks 1300 1050 100;" +
                "a racks 1800 1050 37;a bartender 2200 650 0 misc_RedDye;a bartender 2200 850 0 relic_Rusty Key;" +
                "s crate 2300 1000|camcash 1000 900;setclear;altlevel ring;xit 0;endlevel homehall",
            // The ring (PvP, two heroes or more) is entered by the bar's travel door (anim 37).
            "ring|2|6||ringmode;setringhall bar",
            // One door (anim 37) per player, in 1280-wide segments 1..4, to that player's home; in
            // homehall mode no other door works (PlayerSell.cs:146), so the ways out are walking
            // left, to the bar, and right, to the set-piece hall (SetPieceMaps).
            "homehall|6|6|a racks 1920 560 37;a racks 3200 560 37;a racks 4480 560 37;a racks 5760 560 37|" +
                "homehall;setclear;leftexit bar;altlevelseg 1 home1;altlevelseg 2 home2;altlevelseg 3 home3;altlevelseg 4 home4;xit 0;endlevel setpiecehall",
        }.Concat(Enumerable.Range(1, 4).Select(i => "home" + i + "|2|6|a racks 640 600 37;a racks 1800 600 23|home " + i + ";altlevel homehall")).ToArray();

        // World-map nodes: map | title (a GameWorldMap strcatalog key) | x y | neighbour slots.
        static readonly string[] Nodes =
        {
            "hell|The Netherlands|4000 -300|1",
            "street|Art Street|4300 -200|0 2",
            "bar|O'Flanagan's Alley|4600 -300|1",
        };

        const int FloorRow = 4;     // collision rows 0..3 are wall, 4..9 floor (y 512..1280)
        const int BumpCell = 255;   // "mapfloor" cell flagged 4X layer bump

        static Dictionary<string, XTexture> tex;
        static List<string> monsters = new List<string>();
        static WeaponCatalog weapons = new WeaponCatalog();
        static SmashCatalog smash = new SmashCatalog();

        public static void Write()
        {
            tex = Sheets.Textures;
            // Map's weather starts random rain drops, as Game1.Initialize sets up the Random.
            CharlieWin.Rand.rand ??= new Random(0);
            using (BinaryReader r = new BinaryReader(File.OpenRead(Path.Combine(Program.Root, "monster/data/master.zmx"))))
                for (int n = r.ReadInt32(); n > 0; n--)
                    monsters.Add(new MonsterDef(r, tex).name);
            weapons.Read(Path.Combine(Program.Root, "weapons/master.zwx"));
            smash.Read(Path.Combine(Program.Root, "smashable/master.zsx"));
            foreach (string l in Levels)
                WriteLevel(l.Split('|'));
            WriteWorld();
        }

        internal static void WriteLevel(string[] f)
        {
            Map map = new Map();
            map.xSize = int.Parse(f[1]);
            map.glowBrite = map.darkBrite = map.sat = 1f;
            map.lR = map.lG = map.lB = map.rR = map.rG = map.rB = map.burnR = map.burnG = map.burnB = 1f;
            map.level = 1;
            for (int x = 0; x < map.xSize * 10; x++)
                for (int y = 0; y < Map.COL_LEV_8; y++)
                    map.col[x, y] = y < FloorRow ? Map.COL_FULL : Map.COL_NONE;

            float width = map.xSize * Map.CELL_WIDTH;
            // Back layer: pillars at depth 5 whose feet hide behind the floor.
            for (float x = 320; x < width; x += 640)
                Add(map, 0, Box("mapprops", 0, x - 96, -324, 192, 1024));
            // Play layer: the bump marker brings the floor tiles to the play plane, then one tile
            // per 1280 covering the floor rows.
            Add(map, 1, new Seg { texture = "mapfloor", idx = BumpCell, loc = new Vector2(-2000f), scaling = Vector2.One });
            for (float x = 0; x < width; x += Map.CELL_WIDTH)
                Add(map, 1, Box("mapfloor", 0, x, FloorRow * 128, Map.CELL_WIDTH, 1280 - FloorRow * 128));

            foreach (string thing in f[3].Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] t = thing.Split(' ');
                Seg s = new Seg { loc = new Vector2(float.Parse(t[2]), float.Parse(t[3])), scaling = Vector2.One };
                switch (t[0])
                {
                    case "w":
                        s.texture = "weapons";
                        s.idx = (weapons.catalog.Find(w => w.name == t[1]) ?? throw new Exception("Maps: no weapon " + t[1])).idx;
                        break;
                    case "m":
                        // A hidden marker: a map-art cell the code reads by its flag (Sheets.Flagged).
                        s.texture = "mapprops";
                        s.idx = int.Parse(t[1]);
                        break;
                    case "s":
                        s.texture = "smashables";
                        s.idx = (Array.Find(smash.smash, d => d.name == t[1]) ?? throw new Exception("Maps: no smashable " + t[1])).image;
                        break;
                    default:
                        s.texture = "chars";
                        s.idx = monsters.IndexOf(t[1]);
                        if (s.idx < 0) throw new Exception("Maps: no monster " + t[1]);
                        s.monsterDef = t[1];
                        s.flag = int.Parse(t[4]);
                        s.food = t.Length > 5 ? string.Join(" ", t, 5, t.Length - 5) : "";
                        break;
                }
                Add(map, 1, s);
            }

            string[] script = ("background " + f[2] + ";" + f[4]).Split(';');
            foreach (string line in script)
                foreach (string word in new[] { "addbucket ", "monster " })
                    if (line.StartsWith(word) && !monsters.Contains(line.Substring(word.Length)))
                        throw new Exception("Maps: no monster in " + line);
            script.CopyTo(map.script, 0);

            map.Write(Target("map/data/" + f[0] + ".zax"), tex);
        }

        // A seg stretching a sheet cell over the rectangle x, y, w, h (its origin placed to fit).
        static Seg Box(string sheet, int idx, float x, float y, float w, float h)
        {
            XSprite c = tex[sheet].cell[idx];
            Vector2 scale = new Vector2(w / c.srcRect.Width, h / c.srcRect.Height);
            Vector2 origin = c.origin - new Vector2(c.srcRect.X, c.srcRect.Y);
            return new Seg { texture = sheet, idx = idx, loc = new Vector2(x, y) + origin * scale, scaling = scale };
        }

        static void Add(Map map, int layer, Seg s)
        {
            Seg[] segs = map.layer[layer].seg;
            segs[Array.IndexOf(segs, null)] = s;
        }

        static void WriteWorld()
        {
            WorldMap world = new WorldMap();
            for (int i = 0; i < Nodes.Length; i++)
            {
                string[] f = Nodes[i].Split('|');
                string[] xy = f[2].Split(' ');
                WorldMapNode n = new WorldMapNode { map = f[0], title = f[1], texture = "worldmap", idx = 0, scaling = Vector2.One };
                n.loc = new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
                foreach (string nb in f[3].Split(' '))
                    n.neighbors.Add(int.Parse(nb));
                world.layer[WorldMap.LAYER_NODES].seg[i] = n;
                world.layer[WorldMap.LAYER_MAP].seg[i] = new WorldMapSeg { texture = "worldmap", idx = 1, loc = n.loc, scaling = new Vector2(4f, 2f) };
            }
            world.Write(Target("worldmap/data/world.zwm"), tex);
        }

        // The game's writers open with OpenOrCreate, which keeps the old tail of a longer file.
        internal static string Target(string path)
        {
            string full = Path.Combine(Program.Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.Delete(full);
            return full;
        }
    }
}
