/*
 * Holds one localized text as a StringBuilder built from CharlieText.test.
 */
using System.Text;

namespace CharlieWin.localization
{
    public class LocString
    {
        public StringBuilder test = new StringBuilder(CharlieText.test);
    }
}
