/*
 * A single menu entry. It holds an index, one or more labels chosen by selX, flags for locked and
 * inactive states, and a locked label made by putting character code 129 before the first string.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft;
using Microsoft.Xna.Framework.Graphics;
 
namespace CharlieWin.menu.levels {
	public class MenuItem {
		public Int32 idx;
		public Int32 selX;
		public Single sel;
		public Boolean locked;
		public Boolean inactive;
		public Boolean lockedClickable;
		public StringBuilder[] str;
		public StringBuilder lockStr;
 
		public MenuItem(Int32 idx,String str) {
			this.idx = idx;
			this.str = new StringBuilder[]{new StringBuilder(str)};
			lockStr = new StringBuilder(((char)129)+str);
		}
 
		/// <summary>
		/// This constructor needs at least one string, because building lockStr reads str[0].
		/// </summary>
		public MenuItem(Int32 idx,params String[] str) {
			this.idx = idx;
			this.str = new StringBuilder[str.Length];
			for(Int32 n=0;n<str.Length;n++) {
				this.str[n] = new StringBuilder(str[n]);
			}
			lockStr = new StringBuilder(((char)129)+str[0]);
		}
	}
}
