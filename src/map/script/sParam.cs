/*
 * Holds a script parameter's string and returns it unchanged from GetSVal.
 */
using System;

namespace CharlieWin.map.script
{
    public class sParam : Param
    {
        public String val;

        public override string GetSVal()
        {
            return val;
        }

        public sParam(string val)
        {
            this.val = val;
        }
    }
}
