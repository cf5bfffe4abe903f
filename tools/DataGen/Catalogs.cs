using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ClothesEdit.clothes;
using FoodEdit.food;
using Microsoft.Xna.Framework;
using MonsterEdit.monsters;
using SmashEdit.smashables;
using WeaponEdit.weapons;

namespace DataGen
{
    /// <summary>
    /// Writes the item and monster catalogs the game reads at start (clothes, food, weapons,
    /// smashables, monsters) and the load groups, through the game's own record writers.
    /// </summary>
    public static partial class Catalogs
    {
        public static void Write()
        {
            WriteClothes();
            WriteFood();
            WriteWeapons();
            WriteSmashables();
            WriteMonsters();
            WriteLoadGroups();
        }

        /// <summary>Full path under the output root; the old file is removed first, since the
        /// game's path writers open without truncating.</summary>
        static string Fresh(string path)
        {
            string full = Path.Combine(Program.Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            if (File.Exists(full)) File.Delete(full);
            return full;
        }

        // type | altImg | level | name | layer sheets ('+' between); '*' before a name keeps its
        // colour fixed (hero outfits, hair). Level-1 items T-Shirt, Black Beanie, Biker Gloves and
        // Shoes are the reference items GameClothesDraw looks up by name.
        static readonly string[] ClothesTable =
        {
            "0|0|1|T-Shirt|clothes_whiteshirt",
            "0|0|1|Hoodie|clothes_jacket",
            "0|0|2|Jacket|clothes_jacket+clothes_whiteshirt",
            "0|0|3|Longsleeve|clothes_whiteshirt",
            "0|0|4|Comfy Sweater|clothes_jacket",
            "1|0|1|Black Beanie|hat_beanie",
            "1|0|1|Trucker Cap|hat_beanie",
            "1|0|2|Skull Beanie|hat_beanie",
            "1|1|2|Hockey Mask|hat_beanie",
            "1|0|3|Scally Cap|hat_beanie",
            "1|0|4|Star Beanie|hat_beanie",
            "2|0|1|Biker Gloves|gloves_biker",
            "2|0|1|Red Wraps|gloves_biker",
            "2|0|2|Brawlers|gloves_biker",
            "2|0|3|Gray Wraps|gloves_biker",
            "2|0|4|Heavy Brawlers|gloves_biker",
            "3|0|1|Shoes|shoes_sneakers",
            "3|0|2|Boots|shoes_sneakers",
            // Hair (PlayerMgr) and the band outfits every roster member starts in (RosterChar).
            "1|0|1|*Charlie's Hair|hat_charliehair",
            "1|0|1|*Lester's Hair|hat_lesterhair",
            "1|0|1|*Kelly's Hair|hat_kellyhair",
            "0|0|1|*Charlie's Jacket|clothes_jacket+clothes_whiteshirt",
            "0|0|1|*Lester's T-Shirt|clothes_whiteshirt",
            "0|0|1|*Tommy's Hoodie|clothes_jacket",
            "0|0|1|*Kelly's T-Shirt|clothes_whiteshirt",
            "0|0|1|*Charlie's Button Up|clothes_whiteshirt",
            "0|0|1|*Lester's Gear|clothes_jacket",
            "0|0|1|*Tommy's Longsleeve|clothes_whiteshirt",
            "0|0|1|*Button Up Rex|clothes_whiteshirt",
            "0|0|1|*Kelly's Button Up|clothes_whiteshirt",
            "0|0|1|*Charlie's T-Shirt|clothes_whiteshirt",
            "0|0|1|*Lester's Jacket|clothes_jacket+clothes_whiteshirt",
            "0|0|1|*Tommy's Undershirt|clothes_whiteshirt",
            "0|0|1|*White Collar Rex|clothes_whiteshirt",
            "0|0|1|*Kelly's Hoodie|clothes_jacket",
            "1|0|1|*Tommy's Tricorn|hat_beanie",
        };

        static void WriteClothes()
        {
            using (BinaryWriter w = Program.Create("clothes/master.zcm"))
            {
                w.Write(ClothesTable.Length);
                foreach (string row in ClothesTable)
                {
                    string[] f = row.Split('|');
                    bool fixedColour = f[3].StartsWith("*");
                    Clothes c = new Clothes();
                    c.type = int.Parse(f[0]);
                    c.altImg = f[1] == "1";
                    c.attribs.level = int.Parse(f[2]);
                    c.attribs.name = new StringBuilder(f[3].TrimStart('*'));
                    foreach (string sheet in f[4].Split('+'))
                    {
                        c.AddLayer(sheet);
                        ClothesLayer l = c.layer[c.layer.Count - 1];
                        if (!fixedColour) l.minR = l.minG = l.minB = 0.3f;
                    }
                    c.WriteMaster(w);
                }
            }
        }

        // name | level | image | eatenImage | type (0 drink, 1 food) | hp | mp [| flags]. Images index
        // the "food" sheet; 40 and 41 are the medkit images FoodCatalog.GetMedkit looks for. The
        // eight brews (flags 1, booze) are the beers the ferment station makes, in BEER_ order.
        static readonly string[] FoodTable =
        {
            "Sammich|1|0|1|1|40|0",
            "Fries|1|2|3|1|60|0",
            "Burger|2|4|5|1|100|0",
            "Chixburger|3|6|7|1|150|0",
            "Pain Pills|1|41|43|1|80|0",
            "Medkit|2|40|42|1|200|0",
            "Space Needle Roast|1|10|11|0|0|30",
            "Latte Mocha Espresso|2|12|13|0|0|60",
            "Winged Red Lager|2|14|15|0|60|0|1", "Unhinged Pilsner|2|14|15|0|60|0|1",
            "Sunken Dunkel|2|14|15|0|60|0|1", "Brainy Doppelbock|2|14|15|0|60|0|1",
            "Stone Red Ale|2|14|15|0|60|0|1", "Mermer Witbier|2|14|15|0|60|0|1",
            "Dark Throne Stout|2|14|15|0|60|0|1", "Phantom Pale Ale|2|14|15|0|60|0|1",
        };

        static void WriteFood()
        {
            FoodCatalog cat = new FoodCatalog();
            foreach (string row in FoodTable)
            {
                string[] f = row.Split('|');
                Food food = new Food();
                food.name = new StringBuilder(f[0]);
                food.level = int.Parse(f[1]);
                food.image = int.Parse(f[2]);
                food.eatenImage = int.Parse(f[3]);
                food.type = int.Parse(f[4]);
                food.hp = int.Parse(f[5]);
                food.mp = int.Parse(f[6]);
                if (f.Length > 7) food.flags = int.Parse(f[7]);
                food.price = food.MakePrice(4) - 0.01f;
                cat.food.Add(food);
            }
            cat.Write(Fresh("food/master.zfx"));
        }

        // name | type | damage | reach | flags | hp | thrown | attackType | ammo. Catalog weapon k
        // draws from "weapons" cell 4k mod 256 (cells 4k+1..4k+3 are its lying/whirl frames) and is placed
        // on maps by a "weapons" segment of idx 4k. Every name the code looks up is here.
        static readonly string[] WeaponTable =
        {
            "bat|0|12|60|0|12|0|0|0",
            "pipe|0|12|60|0|20|0|0|0",
            "hammer|0|14|50|0|15|0|0|0",
            "wrench|0|12|50|0|15|0|0|0",
            "wrench2|0|13|55|0|15|0|0|0",
            "maul|0|18|70|0|15|0|6|0",
            "fireaxe|0|16|70|0|15|0|8|0",
            "katana|0|16|80|0|20|0|8|0",
            "broom|0|8|80|0|10|0|0|0",
            "chainsaw|2|20|70|0|30|0|8|0",
            "circlesaw|2|18|60|0|30|0|8|0",
            "crate|1|15|40|0|1|1|0|0",
            "grenade|0|30|20|4|1|1|1|0",
            "pistol|3|15|40|0|10|0|0|12",
            "flintlock|3|20|40|0|10|0|0|6",
            "flaregun|3|15|40|0|10|0|1|4",
            "nailgun|3|8|40|0|10|0|0|20",
            "smg|4|8|40|0|10|0|0|30",
            "mp5k|4|8|40|0|10|0|0|30",
            "shotty|5|25|40|0|10|0|0|8",
            "rpg|6|60|40|0|10|0|0|3",
            "assault|8|10|40|0|10|0|0|30",
            "ak47|8|10|40|0|10|0|0|30",
            "flamethrower|9|6|40|0|10|0|1|50",
            "rifle|11|40|40|0|10|0|0|5",
            // RingMode drops 25-28 by number, with their ammo.
            "grapple|0|10|120|0|10|0|6|5",
            "boomerang|1|12|40|0|10|1|0|5",
            "comet|3|20|40|0|10|0|1|5",
            "chain|0|14|100|0|15|0|8|5",
            "xbow|12|25|40|0|10|0|0|8",
            "speargun|12|25|40|0|10|0|0|4",
            "key|0|2|30|0|50|0|0|0",
            "trash1|0|5|40|0|3|1|0|0",
            "trash2|0|5|40|0|3|1|0|0",
            "trash3|0|5|40|0|3|1|0|0",
            "trashkey|0|5|40|0|3|1|0|0",
            "cart|0|15|80|0|50|0|6|0",
            "stand|0|10|80|1|20|0|0|0",
            "gstand|0|10|80|1|20|0|0|0",
            // The code also names entries by number up to 58 (a thrown body part's hit 40, a
            // thrown prop's hit 58): plain melee entries fill them.
            "weapon39|0|10|60|0|10|0|0|0", "limb|0|10|60|0|10|1|0|0", "weapon41|0|10|60|0|10|0|0|0", "weapon42|0|10|60|0|10|0|0|0",
            "weapon43|0|10|60|0|10|0|0|0", "weapon44|0|10|60|0|10|0|0|0", "weapon45|0|10|60|0|10|0|0|0", "weapon46|0|10|60|0|10|0|0|0",
            "weapon47|0|10|60|0|10|0|0|0", "weapon48|0|10|60|0|10|0|0|0", "weapon49|0|10|60|0|10|0|0|0", "weapon50|0|10|60|0|10|0|0|0",
            "weapon51|0|10|60|0|10|0|0|0", "weapon52|0|10|60|0|10|0|0|0", "weapon53|0|10|60|0|10|0|0|0", "weapon54|0|10|60|0|10|0|0|0",
            "weapon55|0|10|60|0|10|0|0|0", "weapon56|0|10|60|0|10|0|0|0", "weapon57|0|10|60|0|10|0|0|0", "prop|0|10|60|0|10|1|0|0",
            // BurgerMake's grinder takes the thrown ingredients 63-67; HotelSmash throws the TV,
            // entry 77, through the window.
            "weapon59|0|10|60|0|10|0|0|0", "weapon60|0|10|60|0|10|0|0|0", "weapon61|0|10|60|0|10|0|0|0", "weapon62|0|10|60|0|10|0|0|0",
            "lettuce|0|5|40|0|3|1|0|0", "tomatoes|0|5|40|0|3|1|0|0", "onions|0|5|40|0|3|1|0|0", "meat|0|5|40|0|3|1|0|0",
            "bun|0|5|40|0|3|1|0|0", "weapon68|0|10|60|0|10|0|0|0", "weapon69|0|10|60|0|10|0|0|0", "weapon70|0|10|60|0|10|0|0|0",
            "weapon71|0|10|60|0|10|0|0|0", "weapon72|0|10|60|0|10|0|0|0", "weapon73|0|10|60|0|10|0|0|0", "weapon74|0|10|60|0|10|0|0|0",
            "weapon75|0|10|60|0|10|0|0|0", "weapon76|0|10|60|0|10|0|0|0", "tv|1|20|40|0|1|1|0|0",
        };

        static void WriteWeapons()
        {
            WeaponCatalog cat = new WeaponCatalog();
            for (int k = 0; k < WeaponTable.Length; k++)
            {
                string[] f = WeaponTable[k].Split('|');
                Weapon wp = new Weapon();
                wp.name = f[0];
                wp.type = int.Parse(f[1]);
                wp.damage = float.Parse(f[2]);
                wp.reach = float.Parse(f[3]);
                wp.flags = int.Parse(f[4]);
                wp.hp = int.Parse(f[5]);
                wp.thrown = f[6] == "1";
                wp.attackType = int.Parse(f[7]);
                wp.ammo = int.Parse(f[8]);
                wp.idx = wp.mapAltidx = 4 * k % 256;
                // Melee weapons leave a white swing trail.
                wp.swish[0].exists = wp.type == Weapon.TYPE_BAT || wp.type == Weapon.TYPE_CHAINSAW;
                cat.catalog.Add(wp);
            }
            cat.Write(Fresh("weapons/master.zwx"));
        }

        // name | image ("smashables" cell) | liftable | hp | size x,y,z | spawns (type:idx:count
        // separated by spaces). Spawn types: 0 smashbits, 1 weapon (idx = catalog index),
        // 16 treasure (clothes + cash), 17 medkit, 24 hardware or gun.
        static readonly string[] SmashTable =
        {
            "crate|0|0|30|80,40,80|0:0:6",
            "barrel|1|0|40|60,40,90|0:1:6",
            "box|2|0|15|60,40,60|0:2:4 24:0:1",
            "trashcan|3|1|25|60,40,80|0:3:4 1:1:1",
            "medkit box|4|2|10|50,30,40|0:4:3 17:0:1",
            "loot crate|5|2|40|90,50,80|0:0:6 16:0:1",
        };

        // The modes and maps also place props by number up to 75 (Moat 25, Highway 2-5 and
        // 28-30, the barrels topped up to a minimum 51, the Signatures statue 70, the Sceniverse
        // orb 75); plain crates drawn from image cell n fill them. BurgerMake's grinder (liftable 5)
        // comes after them.
        static string SmashRow(int n) => n < SmashTable.Length ? SmashTable[n] : n == 76 ? "grinder|76|5|100|160,60,200|0:0:6" : "prop " + n + "|" + n + "|0|30|80,40,80|0:0:6";
        const int SmashTotal = 77;

        static void WriteSmashables()
        {
            using (BinaryWriter w = Program.Create("smashable/master.zsx"))
            {
                w.Write(SmashTotal);
                for (int n = 0; n < SmashTotal; n++)
                {
                    string[] f = SmashRow(n).Split('|');
                    string[] size = f[4].Split(',');
                    string[] spawns = f[5].Split(' ');
                    SmashDef s = new SmashDef();
                    s.name = f[0];
                    s.image = int.Parse(f[1]);
                    s.liftable = int.Parse(f[2]);
                    s.hp = float.Parse(f[3]);
                    s.size = new Vector3(float.Parse(size[0]), float.Parse(size[1]), float.Parse(size[2]));
                    s.totalSpawns = spawns.Length;
                    for (int i = 0; i < spawns.Length; i++)
                    {
                        string[] p = spawns[i].Split(':');
                        s.spawn[i].type = int.Parse(p[0]);
                        s.spawn[i].idx = int.Parse(p[1]);
                        s.spawn[i].count = int.Parse(p[2]);
                        s.spawn[i].loc = new Vector3(0, 0, 40);
                        s.spawn[i].locRange = new Vector3(20, 10, 20);
                        s.spawn[i].traj = new Vector3(0, 0, 400);
                        s.spawn[i].trajRange = new Vector3(300, 100, 200);
                    }
                    s.Write(w);
                }
            }
        }
    }
}
