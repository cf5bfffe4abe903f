/*
 * Integer script parameter that converts its text to an int once, in the constructor, and returns
 * that number from GetiVal.
 */
using System;

namespace CharlieWin.map.script
{
    public class iParam : Param
    {
        public int val;

        public override int GetiVal()
        {
            return val;
        }

        public iParam(string val)
        {
            this.val = Convert.ToInt32(val);
        }
    }
}
