/*
 * Keeps recent console lines in a fixed ring of 40 builders. Each line ages out, oldest first,
 * once two units of frame time pass after the last addition.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.debug
{
	public class DebugConsole
	{
		public StringBuilder[] s;
		/// <summary>
		/// start == end means empty; AddLine pushes end forward when start reaches it, so at most
		/// 39 lines are live.
		/// </summary>
		int start;
		int end;
		float frame;
		
		public DebugConsole()
		{
			s = new StringBuilder[40];
			for(int k=0;k<s.Length;k++)
			{
				s[k] = new StringBuilder("");
			}
		}
		
		public void AddLine(string newstring)
		{
			start = (start + 1) % s.Length;
			if(start == end)
				end = (end + 1) % s.Length;
			
			s[start] = new StringBuilder(newstring);
			frame = 0;
		}
		
		public void Update()
		{
			if(start == end)
				return;
			
			frame += Game1.frameTime;
			
			if(frame > 2)
			{
				end = (end + 1) % s.Length;
				frame = 0;
			}
		}
		
		public void Draw()
		{
		        if(GameStateManager.submissionTempMode) return;
		}
	}
}
