using System;
using System.IO;

namespace DataGen
{
    /// <summary>
    /// Writes the game's data files in their plainest working form under src/, at the paths the
    /// game opens, through the game's own writers where it has them.
    /// Run from the repository root: dotnet run --project tools/DataGen
    /// </summary>
    public static class Program
    {
        public static string Root = "src";

        public static BinaryWriter Create(string path)
        {
            string full = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            return new BinaryWriter(File.Create(full));
        }

        static void Main(string[] args)
        {
            if (args.Length > 0) Root = args[0];
            Sheets.Write();
            Catalogs.Write();
            Characters.Write();
            Maps.Write();
            SetPieceMaps.Write();
            ModeEndMaps.Write();
        }
    }
}
