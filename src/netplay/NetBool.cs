/*
 * Packs up to eight flags into one network byte. Write adds the bit weight from place for each
 * true entry, with val[0] as the lowest bit. Read sets each flag from whether its bit is set, so a
 * byte of 0x05 turns on val[0] and val[2].
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace CharlieWin.netplay {
	public class NetBool {
		private const byte ONE = 1;
		private const byte ZERO = 0;
		public bool[] val;
		private byte[] place= { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80 };
		public NetBool() {
			val=new bool[8];
			place=new byte[8] { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80 };
		}

		public void Write(PacketWriter writer) {
			byte n=0;
			for(int i=0;i<val.Length;i++)
				n+=boolToByte(val[i],i);
			writer.Write(n);
		}

		public void Read(PacketReader reader) {
			byte n=reader.ReadByte();
			for(int i=0;i<val.Length;i++)
				val[i]=byteToBool(n,i);
		}

		private bool byteToBool(byte val,int p) {
			int r=val&place[p];
			return r>0;
		}
		
		private byte boolToByte(bool val, int p) {
			byte b=val?ONE:ZERO;
			return (byte)(b*place[p]);
		}
}}
