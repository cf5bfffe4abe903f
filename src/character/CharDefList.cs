/*
 * Builds a fixed lookup from lowercase character definition names to integer indices. The
 * constructor fills the public dictionary with 96 pairs whose values cover 0 through 95, each
 * exactly once. Insertion order does not follow value order, and lookups do not depend on it.
 * Values 0 to 4 (charlie, lester, tommy, rex, kelly) are the defIdx cases that CharDefib.Activate
 * positions specially.
 */
using System.Collections.Generic;

namespace CharlieWin.character
{
    public class CharDefList
    {
        /// <summary>
        /// Keys use the default ordinal, case-sensitive comparer, so "Charlie" or "CHARLIE" would
        /// not match the "charlie" entry. The indexer throws KeyNotFoundException for an unlisted
        /// name, while TryGetValue returns false.
        /// </summary>
        public Dictionary<string, int> list;

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key. Re-adding an existing name
        /// makes construction fail, so a new entry needs a fresh name. The next unused value is 96.
        /// </summary>
        public CharDefList()
        {
            list = new Dictionary<string, int>();

            // The first fourteen entries are listed alphabetically, so their values (10, 11, 0,
            // 12, 7, ...) jump around. Together they still cover 0 through 13.
            list.Add("baal", 10);
            list.Add("babe", 11);
            list.Add("charlie", 0);
            list.Add("circe", 12);
            list.Add("fatty", 7);
            list.Add("hockey", 9);
            list.Add("kelly", 4);
            list.Add("lester", 1);
            list.Add("mortimer", 13);
            list.Add("ninja", 6);
            list.Add("rex", 3);
            list.Add("tepes", 8);
            list.Add("tommy", 2);
            list.Add("zombie", 5);
            list.Add("racks", 14);
            list.Add("paramedic", 15);
            list.Add("overlord", 16);
            list.Add("trolly", 17);
            list.Add("sasquatch", 18);
            list.Add("truck", 19);
            list.Add("trucker", 20);
            list.Add("truckasite", 21);
            list.Add("larva", 22);
            list.Add("larvegg", 23);
            list.Add("landshark", 24);
            list.Add("brute", 25);
            list.Add("pirate", 26);
            list.Add("swat", 27);
            list.Add("baby", 28);
            list.Add("bulldozer", 29);
            list.Add("bird", 30);
            list.Add("boatman", 31);
            list.Add("inker", 32);
            list.Add("bartender", 33);
            list.Add("drummist", 34);
            list.Add("singerist", 35);
            list.Add("guitarist", 36);
            list.Add("mashup", 37);
            list.Add("props", 38);
            list.Add("merchant", 39);
            list.Add("doll", 40);
            list.Add("shark", 41);
            list.Add("seamonster", 42);
            list.Add("tentacle", 43);
            list.Add("spider", 44);
            list.Add("linus", 45);
            list.Add("aptcharlie", 46);
            list.Add("aptlester", 47);
            // aptrex (49) is added before apttommy (48); this only affects the listing, not
            // lookups by name.
            list.Add("aptrex", 49);
            list.Add("apttommy", 48);
            list.Add("aptpaul", 50);
            list.Add("ogre", 51);
            list.Add("imp", 52);
            list.Add("dave", 53);
            list.Add("coaster", 54);
            list.Add("monstervan", 55);
            list.Add("mother", 56);
            list.Add("sawface", 57);
            list.Add("crab", 58);
            list.Add("animatronic", 59);
            list.Add("duder", 60);
            list.Add("mermaid", 61);
            list.Add("ghost", 62);
            list.Add("cultie", 63);
            list.Add("burger", 64);
            list.Add("brainder", 65);
            list.Add("totem", 66);
            list.Add("aptkelly", 67);
            list.Add("crowd", 68);
            list.Add("phantom", 69);
            list.Add("spirit", 70);
            list.Add("rockcharlie", 71);
            list.Add("rocklester", 72);
            list.Add("rocktommy", 73);
            list.Add("rockrex", 74);
            list.Add("rockkelly", 75);
            list.Add("octopus", 76);
            list.Add("wretch", 77);
            list.Add("balrog", 78);
            list.Add("critters", 79);
            list.Add("shocked", 80);
            list.Add("vlad", 81);
            list.Add("one", 82);
            list.Add("two", 83);
            list.Add("three", 84);
            list.Add("fleshbeast", 85);
            list.Add("rat", 86);
            list.Add("jellymech", 87);
            list.Add("mermaid_stupidkind", 88);
            list.Add("threehand", 89);
            list.Add("smockula", 90);
            list.Add("gloop", 91);
            list.Add("chainsaw", 92);
            list.Add("bus", 93);
            list.Add("sitters", 94);
            list.Add("potato", 95);
        }
    }
}
