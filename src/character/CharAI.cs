/*
 * Holds one character's AI fields under the ID given at construction, and each Update hands the
 * whole object to the AICatalog.catalog entry selected by aiDef.
 */
using CharlieWin.ai;
using CharlieWin.netplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace CharlieWin.character
{
    public class CharAI
    {
        public int job;

        public float jobFrame;

        public float nuclearOption;

        public float outOfWayFrame;

        public int outOfWayDir;

        public int ID;

        public int targ;

        public Vector2 vtarg;

        public Vector2 auxTarg;

        /// <summary>
        /// Index into AICatalog.catalog and must be in range before Update runs.
        /// </summary>
        public int aiDef;

        public void Update()
        {
            AICatalog.catalog[aiDef].Update(this);
        }

        public CharAI(int ID)
        {
            this.ID = ID;
        }
    }
}
