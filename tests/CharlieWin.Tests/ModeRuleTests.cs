using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CharlieWin.chars.script;
using SheetEdit.TextureSheet;
using xCharEdit.Character;
using Xunit;

namespace CharlieWin.Tests
{
    // Data the special modes wait on to end (issue J5).
    public class ModeRuleTests
    {
        // ChurchKiller's strike phase waits for the killer's rage2 to strike the scythe (its
        // timer restarts at each strike): rage2 takes the scythe up, strikes once and moves on.
        [Fact]
        public void ChurchKillersRageStrikesTheScytheOnceAndMovesOn()
        {
            CharDef def = new CharDef(Path.Combine(AppContext.BaseDirectory, "character/data/mortimer.zsx"), new Dictionary<string, XTexture>());
            def.Load();
            Animation rage = def.GetAnimationArray().First(a => a != null && a.name == "rage2");
            List<int> commands = rage.keyFrame.SelectMany(k => k.GetScriptCommandArray() ?? new ScriptCommand[0]).Where(c => c != null).Select(c => c.command).ToList();
            Assert.Contains(ScriptCommandParser.COMMAND_GRAB_SCYTHE, commands);
            Assert.Equal(1, commands.Count(c => c == ScriptCommandParser.COMMAND_STRIKE_SCYTHE));
            Assert.Equal(ScriptCommandParser.COMMAND_SETANIM, commands.Last());
        }
    }
}
