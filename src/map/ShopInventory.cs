/*
 * Keeps the clothes of shop actors on one map, keyed by each actor's location, so returning to the
 * same map path restores them. SetFromMap acts only if some existing actor inside the map's
 * horizontal span (x between 0 and xSize * 1280) has clothes. On a new path, or on the first call,
 * it records a new Clothes for each such actor. On the same path it gives matching actors new
 * Clothes built from the stored ones.
 */
using ClothesEdit.clothes;
using MapEdit.map;
using System.Collections.Generic;

namespace CharlieWin.map
{
    public class ShopInventory
    {
        public string mapName;
        /// <summary>
        /// Keyed by exact location; Add throws if two qualifying actors share the same location.
        /// </summary>
        Dictionary<Microsoft.Xna.Framework.Vector3, Clothes> clothes;
        public void SetFromMap(Map map, string path)
        {
            bool foundShop = false;
            for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
                if (Game1.actorMgr.actor[i].exists && Game1.actorMgr.actor[i].loc.X > 0 &&
                    Game1.actorMgr.actor[i].loc.X < map.xSize * 1280f && Game1.actorMgr.actor[i].clothes != null)
                { foundShop = true; break; }
            if (!foundShop)
                return;
            // A new path, or no stored data yet, takes a fresh snapshot instead of restoring.
            if (path != mapName || clothes == null)
            {
                mapName = path;
                clothes = new Dictionary<Microsoft.Xna.Framework.Vector3, Clothes>();
                for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
                    if (Game1.actorMgr.actor[i].exists && Game1.actorMgr.actor[i].loc.X > 0 &&
                        Game1.actorMgr.actor[i].loc.X < map.xSize * 1280f && Game1.actorMgr.actor[i].clothes != null)
                        clothes.Add(Game1.actorMgr.actor[i].loc, new Clothes(Game1.actorMgr.actor[i].clothes));
            }
            else
                for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
                    if (Game1.actorMgr.actor[i].exists && Game1.actorMgr.actor[i].loc.X > 0 && 
                        Game1.actorMgr.actor[i].loc.X < map.xSize * 1280f && Game1.actorMgr.actor[i].clothes != null &&
                        clothes.ContainsKey(Game1.actorMgr.actor[i].loc))
                        Game1.actorMgr.actor[i].clothes = new Clothes(clothes[Game1.actorMgr.actor[i].loc]);
        }
    }
}
