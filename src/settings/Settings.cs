/*
 * Holds gameplay options and saves or loads a completion flag followed by the high scores through
 * a binary stream, so Write and Read must keep the same field order. friendlyFire and bloodType
 * are not part of the stream.
 */
using IniParser;
using IniParser.Model;
using System.IO;

namespace CharlieWin.settings
{
    public class Settings
    {
        public bool friendlyFire = true;
        public const int BLOODTYPE_RED = 0;
        public const int BLOODTYPE_GREEN = 1;
        public int bloodType;
        public bool beatGame;
        
        internal void Write(BinaryWriter writer)
        {
            writer.Write(beatGame);
            menu.HighScores.Write(writer);
        }

        internal void Read(BinaryReader reader)
        {
            try
            {
                beatGame = reader.ReadBoolean();
                FileIniDataParser parser = new FileIniDataParser();
                IniData data = parser.ReadFile("Revamp_Configuration.ini");
                // When the INI file's Gameplay/PaxDemoMode value parses as true, the loaded
                // completion flag is cleared before the high scores are read.
                bool isEnabled = bool.Parse(data["Gameplay"]["PaxDemoMode"]);
                if (isEnabled)
                    beatGame = false;
                menu.HighScores.Read(reader);
            }
            catch (EndOfStreamException)
            {
                throw;
            }
        }

        /// <summary>
        /// Restores only friendlyFire and bloodType; beatGame keeps its loaded value.
        /// </summary>
        internal void Reset()
        {
            friendlyFire = true;
            bloodType = BLOODTYPE_RED;
        }
    }
}
