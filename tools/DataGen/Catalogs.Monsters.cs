using System.IO;
using System.Linq;
using MonsterEdit.monsters;

namespace DataGen
{
    public static partial class Catalogs
    {
        // name | charDef | texture | mhp str speed def awesome | flags ai creature size bigToughLim
        // | weapons (',' sep) | pickups Bat Crate Chainsaw Gun SMG Shotty RPG Double Broadsword
        // | vox cue family ("" = none) | boss toast label. Stats are level-1 bases
        // (MonsterDef.UpdateLevdStats scales them by the map level); heroes take only speed, size
        // and pickups from here. ai: AICatalog.AIDEF_*; flags: MonsterDef.FLAG_*.
        static readonly string[] MonsterTable = new[]
        {
            "charlie|charlie|charlie|100 0 300 0 0|0 0 0 100 0||111111111||",
            "lester|lester|lester|100 0 300 0 0|0 0 0 100 0||111111111||",
            "tommy|tommy|tommy|100 0 300 0 0|0 0 0 100 0||111111111||",
            "rex|rex|rex|100 0 300 0 0|0 0 0 100 0||111111111||",
            "kelly|kelly|kelly|100 0 300 0 0|0 0 0 100 0||111111111||",
            "zombie|zombie|zombie|40 5 200 5 5|0 1 1 100 0|,pipe|110000000|lzom|",
            "imp|imp|imp|30 10 350 5 10|0 2 2 80 0||000000000||",
            "ogre|ogre|goliath|120 20 220 10 5|0 4 2 120 2||010000000||",
            "ninja|ninja|ninja|50 10 350 5 10|0 2 0 100 0|katana|100000000||",
            "fatty|fatty|fatty|90 15 200 10 5|0 4 0 120 1|,bat|110000000||",
            "potato|potato|potato|30 5 250 5 5|0 29 15 100 0||000000000||",
            "tepes|tepes|tepes|400 20 300 20 20|3 5 12 115 3||000000000||Tepes",
            "circe|circe|circe|400 20 300 20 20|3 8 0 115 3||000000000||Circe",
            "trolly|trolly|punktroll|100 15 300 10 10|0 1 2 100 0||000000000||",
            "punktroll|trolly|punktroll|100 15 300 10 10|0 1 2 100 0||000000000||",
            "punkimp|imp|imp|40 10 350 5 10|0 2 2 80 0||000000000||",
            "goliath|ogre|goliath|200 25 220 10 10|0 4 2 120 2||000000000||",
            "spawnzombie|zombie|zombie|60 10 200 5 5|0 1 1 100 0||000000000|lzom|",
            "spawnogre|ogre|goliath|150 20 220 10 10|0 4 2 120 2||000000000||",
            "racks|racks|racks|100 0 0 0 0|0 0 0 100 0||000000000||",
            "inker|inker|inker|100 0 0 0 0|0 0 0 100 0||000000000||",
            "bartender|bartender|bartender|100 0 0 0 0|0 0 0 100 0||000000000||",
            "paramedic|paramedic|paramedic|100 0 300 0 0|0 9 0 100 0||000000000||",
        }.Concat(SetPieceMaps.Cast).ToArray();

        static void WriteMonsters()
        {
            using (BinaryWriter w = Program.Create("monster/data/master.zmx"))
            {
                w.Write(MonsterTable.Length);
                foreach (string row in MonsterTable)
                {
                    string[] f = row.Split('|');
                    int[] st = Ints(f[3]);
                    int[] mo = Ints(f[4]);
                    MonsterDef m = new MonsterDef();
                    m.name = f[0];
                    m.charDef = f[1];
                    m.texture = f[2];
                    m.mhp = st[0]; m.strength = st[1]; m.speed = st[2]; m.defense = st[3]; m.awesome = st[4];
                    m.flags = mo[0]; m.ai = mo[1]; m.creature = mo[2]; m.size = mo[3]; m.bigToughLim = mo[4];
                    string[] weaps = f[5].Split(',');
                    for (int i = 0; i < weaps.Length; i++) m.weapon[i] = weaps[i];
                    string p = f[6];
                    m.pickupBat = p[0] == '1'; m.pickupCrate = p[1] == '1'; m.pickupChainsaw = p[2] == '1';
                    m.pickupGun = p[3] == '1'; m.pickupSMG = p[4] == '1'; m.pickupShotty = p[5] == '1';
                    m.pickupRPG = p[6] == '1'; m.pickupDouble = p[7] == '1'; m.pickupBroadsword = p[8] == '1';
                    // Voice cues are those of the vox bank (tools/ContentGen): family + slot name.
                    if (f[7] != "")
                    {
                        m.sndJab = f[7] + "jab"; m.sndFierce = f[7] + "fierce"; m.sndHit = f[7] + "hit";
                        m.sndLaugh = f[7] + "laugh"; m.sndGrowl = f[7] + "growl"; m.sndDie = f[7] + "die";
                        m.sndScream = f[7] + "scream";
                    }
                    m.toastLine[0] = f[8];
                    // Attack overrides empty: the code falls back to attack/strong/special/barge/
                    // attackw, names every CharDef has; the nuke is played as named.
                    m.attack = m.strong = m.special = m.barge = m.atkw = "";
                    m.nuke = "special";
                    m.Write(w);
                }
            }
        }

        static int[] Ints(string s)
        {
            string[] p = s.Split(' ');
            int[] r = new int[p.Length];
            for (int i = 0; i < p.Length; i++) r[i] = int.Parse(p[i]);
            return r;
        }
    }
}
