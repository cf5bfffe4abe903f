using System.IO;
using CharlieWin.chars.script;

namespace xCharEdit.Character
{
    /// <summary>
    /// One step of an animation: the frame it shows, how long in 1/30 s units, whether it blends
    /// into the next key, and the script commands run when it ends. Null commands are allowed and
    /// skipped.
    /// </summary>
    public class KeyFrame
    {
        public int frameRef;
        public int duration;
        public bool lerp;
        public ScriptCommand[] scriptCommand = new ScriptCommand[0];

        public ScriptCommand GetScriptCommand(int idx)
        {
            return scriptCommand[idx];
        }

        public ScriptCommand[] GetScriptCommandArray()
        {
            return scriptCommand;
        }

        internal void Read(BinaryReader reader)
        {
            frameRef = reader.ReadInt32();
            duration = reader.ReadInt32();
            lerp = reader.ReadBoolean();
            scriptCommand = new ScriptCommand[reader.ReadInt32()];
            for (int i = 0; i < scriptCommand.Length; i++)
            {
                if (reader.ReadBoolean())
                    scriptCommand[i] = new ScriptCommand(reader.ReadInt32(), reader.ReadInt32(), reader.ReadString());
            }
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(frameRef);
            writer.Write(duration);
            writer.Write(lerp);
            writer.Write(scriptCommand.Length);
            for (int i = 0; i < scriptCommand.Length; i++)
            {
                writer.Write(scriptCommand[i] != null);
                if (scriptCommand[i] != null)
                {
                    writer.Write(scriptCommand[i].command);
                    writer.Write(scriptCommand[i].iParam);
                    writer.Write(scriptCommand[i].sParam);
                }
            }
        }
    }
}
