using System.IO;

namespace DataGen
{
    public static partial class Catalogs
    {
        // name | maps | textures (sheets) | defs (CharDefList keys), lists space-separated. The
        // first group holding a map wins (LoadGroupCatalog.SetGroupFromMap); every sheet named
        // must exist in gfx/master.zcm and every def in CharDefList, or the loader thread throws.
        static readonly string[] LoadGroupTable =
        {
            "Hell|hell pdemohell|mapfloor mapprops imp goliath punktroll potato|imp ogre trolly potato",
            "Street|street internet|mapfloor mapprops zombie zombie2 ninja fatty potato racks|zombie ninja fatty potato racks",
            "Bar|bar|mapfloor mapprops racks inker bartender|racks inker bartender",
            // The set-piece maps: those of modes 0-44 with hell's sheets and defs (boss imp), those
            // of 45-90 with the defs of the foreground figures they add (GroceryGhostMode, TrackFire).
            "SetPieces1|setpieces1 " + SetPieceMaps.Names(0, 45) + "|mapfloor mapprops imp goliath punktroll potato|imp ogre trolly potato",
            "SetPieces2|setpieces2 " + SetPieceMaps.Names(45, 100) + "|mapfloor mapprops|brute mortimer circe imp",
            // The songs: entering one of these maps changes group, so the transition is a black out
            // (TransitionMgr starts TrackHum/TrackGuest on it).
            "Apartment|trackhum apartment|mapfloor mapprops|",
            "Guest|trackguest guest castleshops|mapfloor mapprops|",
        };

        /// <summary>
        /// LoadGroupCatalog has a reader only (LoadGroup.Read): Int32 group count, then per group
        /// its name and three counted string lists, maps, textures, defs.
        /// </summary>
        static void WriteLoadGroups()
        {
            using (BinaryWriter w = Program.Create("loading/loadgroup/master.zgx"))
            {
                w.Write(LoadGroupTable.Length);
                foreach (string row in LoadGroupTable)
                {
                    string[] f = row.Split('|');
                    w.Write(f[0]);
                    for (int i = 1; i < 4; i++)
                    {
                        string[] list = f[i].Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
                        w.Write(list.Length);
                        foreach (string s in list) w.Write(s);
                    }
                }
            }
        }
    }
}
