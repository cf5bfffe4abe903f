/*
 * Holds plain script data: ScriptCommand pairs a command number with an integer and a string
 * argument, and ScriptCommandDef pairs command text with the kind of argument it takes.
 */
using CharlieWin.chars;

namespace CharlieWin.chars.script
{
	public class ScriptCommand
	{
		public int command;
		public int iParam;
		public string sParam;

		public ScriptCommand(int command, int iParam, string sParam)
		{
			this.command = command;
			this.iParam = iParam;
			this.sParam = sParam;
		}
	}

	public class ScriptCommandDef
	{
		public string text;
		public ParamType paramType;

		public enum ParamType : int
		{
			None,
			String,
			Int
		}
		;

		public ScriptCommandDef(string text, ParamType paramType)
		{
			this.text = text;
			this.paramType = paramType;
		}
	}
}
