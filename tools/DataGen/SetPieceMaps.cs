using System;
using System.Linq;
using GuitarEdit.guitar;

namespace DataGen
{
    /// <summary>
    /// Maps for the special modes. Two set-piece maps hold, after an end line, one
    /// tagged block per map-script command that starts a mode ("#m26" then the command, then end),
    /// so a script can jump to the tag of the mode it wants; a player enters each start by a map
    /// of its own behind a hall door; the other maps are the ones the modes read or travel to by
    /// name, plain floors, with internet (the post-game map) among them.
    /// </summary>
    public static class SetPieceMaps
    {
        // mode number | the script line that starts it [| the lines that end it, where the mode's end
        // waits for what a level gives: a later command, a travel, a flag [| things its map adds
        // [| its width in segments, 4 if not given]]].
        static readonly string[] Starts =
        {
            "0|getincars|flagwait active;wait 10;getoutcars", "3|ascend", "6|getinbrooms|flagwait active;wait 8;outit", "7|getincarts||m 27 17000 1000", "8|startskatedef;skate 700 900 1 normal 100;skate 1600 900 1 jump 100;skate 2600 900 1 normal 100;skate 3600 900 1 normal 100;endskatedef", "10|boss imp",
            "11|funleashed", "12|castlecrash", "13|birdemic;flagwait active;setflag scroll", "14|activator 1200", "15|moat|xit 0;endlevel setpiece67", "16|surf|wait 4;setflag bucketdone",
            "17|ship", "18|shipgo", "19|mortimode", "20|cabinmode", "21|mashupmode|wait 34;killriot", "23|trapdoor",
            "24|carnado", "25|sharkshooter|wait 15;endlevel beach", "26|endlevel trackhum", "28|singerslam", "29|bridgefall",
            "30|endlevel trackguest", "31|groceryfrontmode", "32|motherchomp", "33|boatstart",
            "34|boatride", "35|boatin", "36|grocerylights|wait 5;grocerylightson", "37|cartkillers", "38|carcrash1",
            "39|runningmen", "40|churchkiller", "41|witchcircle", "42|ghostkill", "43|burgermake",
            "44|burgerdie",
            "45|ringmode", "46|circemode", "47|club|wait 18;clubout", "48|runningriot|wait 20;killriot", "49|woodstock|wait 20;outit", "50|tripstart|flagwait active;xit 0;endlevel woodshame1",
            "51|shamereveal", "52|livedevilentrance", "54|hockeythug", "55|hellodolls", "56|middolls",
            "57|groceryghost|wait 21;grocerylightson", "58|grocerysacrifice|wait 19;grocerylightson", "59|tepescircehurtsads|boss tepes2;boss circe2", "60|mallentrance",
            "61|phantomboss", "62|evilstreet", "63|hotelsmash", "64|signatures", "65|agua|wait 10;killriot",
            "66|wretchmode", "67|moatcrash", "68|swatdrop zombie 1280 800", "70|onemode|flagwait one;wait 5;killriot|a one 5504 278 0;w rpg 6800 750;w rpg 6800 950;w shotty 6800 1150|7",
            "71|fleshdanger|wait 9;killriot", "72|battleshowdown|flagwait mortimer;wait 5;killriot;end;#smockula;flagwait hellgate;wait 3;killriot", "75|epichellin", "76|badcredits", "77|playthrough 0||a racks 3200 700 37",
            "78|goodcredits", "79|chainsong", "81|planecrash", "82|battlewalk", "83|homehall",
            "84|home 1", "85|aquapoisonspheres|wait 12;killriot", "86|shocker", "87|boatbeat", "88|goresads",
            "89|altarcult", "90|charliecreep|||6",
        };

        // Maps the modes read or travel to by name.
        static readonly string[] Named =
        {
            "apartment", "guest", "castleshops", "fireclub", "cartland", "sawed", "scene", "highway2",
            "woodshame1", "woodruins", "church2", "groceryfront0", "moat", "moat1", "castleboat2",
            "castleboat3", "opera", "street2", "beach", "mallout", "vamp6", "pdemochurch",
        };

        // The casts the modes spawn by name (Character.Init skips a name the catalog lacks), in
        // the monster table's form; their CharDef is their own key where CharDefList has one, else
        // the nearest, and they wear the heroes' sheets, which are always loaded.
        // name | charDef | texture | ai (AICatalog.AIDEF_*) [| pickups, as the monster table's]
        static readonly string[] CastTable =
        {
            "aptcharlie|aptcharlie|charlie|3", "aptkelly|aptkelly|kelly|3", "aptlester|aptlester|lester|3",
            "aptpaul|aptpaul|tommy|3", "aptrex|aptrex|rex|3", "apttommy|apttommy|tommy|3",
            "rockcharlie|rockcharlie|charlie|3|111111111", "rockkelly|rockkelly|kelly|3|111111111", "rocklester|rocklester|lester|3|111111111",
            "rockrex|rockrex|rex|3|111111111", "rocktommy|rocktommy|tommy|3|111111111",
            "three|three|rex|3",
            "baal|baal|charlie|3", "babe|babe|kelly|7", "beastie|brute|rex|1", "boatman|boatman|rex|14",
            "bulldozer|bulldozer|rex|3", "burger|burger|tommy|3", "chainsaw|chainsaw|rex|1",
            "cultie|cultie|lester|1", "darkphantom|phantom|lester|3", "dave|dave|tommy|3", "doll|doll|kelly|1",
            "duder|duder|tommy|3", "elitehockey|hockey|rex|6", "faceguy|zombie|lester|1", "ghost|ghost|lester|21",
            "gore|brute|rex|3", "goretower|totem|rex|3", "hippie|zombie|tommy|1", "idol|babe|kelly|7",
            "monstervan|monstervan|rex|3", "mortimer|mortimer|lester|3", "mummer|zombie|tommy|1", "one|one|rex|3",
            "phantom|phantom|lester|3", "runningclerk|zombie|tommy|20", "runningman|zombie|tommy|20",
            "sawface|sawface|rex|1", "singerist|singerist|kelly|3", "smockula|smockula|lester|3",
            "totem|totem|rex|3", "truckerp|trucker|rex|3", "burningman|zombie|charlie|19", "circe2|circe|kelly|8",
            "mortighost|mortimer|lester|3", "props|props|charlie|3", "nurseshark|shark|rex|1",
            "runningbro|zombie|tommy|20", "spirit|spirit|lester|21", "tentacle|tentacle|rex|3",
            "tepes2|tepes|charlie|5", "truck|truck|rex|11", "wretch|wretch|lester|1",
            "babycharlie|baby|charlie|3", "babykelly|baby|kelly|3", "babylester|baby|lester|3", "babyrex|baby|rex|3", "babytommy|baby|tommy|3", "mother|mother|rex|3",
        };

        public static string[] Cast => CastTable.Select(r => r.Split('|'))
            .Select(f => f[0] + "|" + f[1] + "|" + f[2] + "|100 10 250 5 5|0 " + f[3] + " 0 100 0||" + (f.Length > 4 ? f[4] : "000000000") + "||").ToArray();

        static string Field(string start, int i) => start.Split('|').ElementAtOrDefault(i) ?? "";

        static int Mode(string start) => int.Parse(Field(start, 0));

        // The set-piece maps a player enters, one per start, named by its mode ("setpiece26").
        public static string Names(int from, int to) => string.Join(" ", Starts.Where(s => Mode(s) >= from && Mode(s) < to).Select(s => "setpiece" + Mode(s)));

        public static void Write()
        {
            Maps.WriteLevel(SetPieces("setpieces1", Starts.Where(s => Mode(s) < 45)));
            Maps.WriteLevel(SetPieces("setpieces2", Starts.Where(s => Mode(s) >= 45)));
            // The way a player goes: the home hall's right edge leads to the set-piece hall, whose
            // doors lead to halls of ten doors, each door to a map of one start. The start waits
            // until the door's black-in is over: while the map is read the party is not there yet
            // (BurgerDie spawns its burger at a hero) and a travel (endlevel trackhum) is lost.
            foreach (string s in Starts)
                Maps.WriteLevel(new[] { "setpiece" + Mode(s), Field(s, 4) == "" ? "4" : Field(s, 4), "6", Things(Mode(s) < 45) + ";" + Field(s, 3), "wait 3;" + Field(s, 1) + (Field(s, 2) == "" ? "" : ";" + Field(s, 2)) });
            string[] doors = Names(0, 100).Split(' ');
            string[] halls = Enumerable.Range(1, (doors.Length + 9) / 10).Select(i => "setpiecehall" + i).ToArray();
            Hall("setpiecehall", "homehall", halls);
            for (int i = 0; i < halls.Length; i++)
                Hall(halls[i], "setpiecehall", doors.Skip(i * 10).Take(10).ToArray());
            foreach (string name in Named)
                Maps.WriteLevel(new[] { name, "4", "6", "", "setclear" });
            // After the ending (EndGame starts InternetIn on it), and on a new game once won; its
            // travel door (anim 37) starts the playthrough the Internet mode offers.
            Maps.WriteLevel(new[] { "internet", "4", "6", "a racks 1200 700 37", "setclear" });
            for (int song = GuitarMgr.SONG_HUM; song <= GuitarMgr.SONG_GUEST; song++)
                WriteSong(song);
        }

        // A song chart (map/specialModes/guitar/data/<song>.zgx, through GuitarMgr.Write): 120 bpm
        // (4 chart beats a second) for 48 s; each instrument row has a gem every 4 beats cycling
        // A, X, Y, B, the light row a change every 16 beats and the pose row a pose every 32.
        static void WriteSong(int song)
        {
            GuitarMgr g = new GuitarMgr { songName = song, bpm = 120, beats = 192 };
            Node.Event[] gems = { Node.Event.A, Node.Event.X, Node.Event.Y, Node.Event.B };
            for (int row = GuitarMgr.EVENT_GEM_DRUMS; row <= GuitarMgr.EVENT_GEM_TAMBO; row++)
                for (int b = 16; b < g.beats - 8; b += 4)
                    g.InsertEvent(row, new Node(b, gems[(b / 4 + row) % 4]));
            for (int b = 0; b < g.beats; b += 16)
                g.InsertEvent(GuitarMgr.EVENT_EVENTS, new Node(b, Node.Event.WhiteLights + (b / 16) % 3));
            for (int b = 32; b < g.beats; b += 32)
                g.InsertEvent(GuitarMgr.EVENT_POSES, new Node(b, Node.Event.Pose1 + (b / 32 - 1) % 8));
            g.path = Maps.Target("map/specialModes/guitar/data/" + g.soloCatalog[song] + ".zgx");
            g.Write();
        }

        // A hall with one travel door (anim 37) per 1280-wide segment, to that segment's map
        // (altlevelseg, as in the home hall); walking left leads back.
        static void Hall(string name, string back, string[] doors)
        {
            Maps.WriteLevel(new[] { name, Math.Max(2, doors.Length).ToString(), "6", string.Concat(doors.Select((d, i) => ";a racks " + (i * 1280 + 640) + " 700 37")),
                "setclear;leftexit " + back + string.Concat(doors.Select((d, i) => ";altlevelseg " + i + " " + d)) });
        }

        static string[] SetPieces(string name, System.Collections.Generic.IEnumerable<string> starts)
        {
            // A jump to a tag looks from the line after the current one, and the script rests on the
            // line after its end, so one spare tag stands there.
            string script = "end;#" + name + ";" + string.Join(";", starts.Select(s => "#m" + Mode(s) + ";" + Field(s, 1) + ";end"));
            return new[] { name, "4", "6", Things(name == "setpieces1"), script };
        }

        static string Things(bool first)
        {
            // The map actors some modes find by monster name (TrapDoor, Mortimode, OneMode, WretchMode).
            // Set piece 1 (modes 0-44) also holds a babe for the activator to wake, enough actors for the
            // mashup's cast in slots 7 and 15, the boat the boat modes carry (flag 61), the
            // scroll limit the riding modes scroll up to (flag 47) and BurgerMake's grinder with
            // the six ingredients its recipe takes.
            string pad = first ? ";a babe 2900 700 0" + string.Concat(Enumerable.Repeat(";a mummer 3300 1000 0", 10)) + ";m 61 3000 700;m 47 8000 -1000"
                + ";s grinder 3223 900;w bun 1400 900;w tomatoes 1600 900;w onions 1800 900;w lettuce 2000 900;w meat 2200 900;w bun 2400 900" : "";
            return "a mortighost 900 700 0;a props 1300 700 0;a mortimer 1700 700 0;a one 2100 700 0;a wretch 2500 700 0" + pad;
        }
    }
}
