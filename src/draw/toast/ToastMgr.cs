/*
 * Loads every toast map from one binary file into a dictionary keyed by name. The file holds an
 * Int32 count and then, for each entry, a length-prefixed name followed by data read by
 * ToastMap.ReadData with the game textures.
 */
using System.Collections.Generic;
using System.IO;

namespace CharlieWin.draw.toast
{
    public class ToastMgr
    {
        public Dictionary<string, ToastEdit.map.ToastMap> toasts;

        public void ReadToasts()
        {
            toasts = new Dictionary<string, ToastEdit.map.ToastMap>();
            BinaryReader file = new BinaryReader( File.Open( "draw/toast/data/master.ztm", FileMode.Open, FileAccess.Read ) );

            int count = file.ReadInt32();
            for( int i=0; i<count; i++ )
            {
                string toastName = file.ReadString();
                ToastEdit.map.ToastMap tMap = new ToastEdit.map.ToastMap();
                tMap.ReadData( file, Game1.textures );
                // Dictionary.Add throws if the file holds the same name twice.
                toasts.Add( toastName, tMap );
            }

            file.Close();
        }
    }
}
