/*
 * Script parameter base class; both getters return 0 or an empty string unless a subclass
 * overrides them.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.map.script
{
    public class Param
    {
        public virtual int GetiVal()
        {
            return 0;
        }

        public virtual string GetSVal()
        {
            return "";
        }
    }
}
