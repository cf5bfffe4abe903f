using Microsoft.Xna.Framework.Net;
using CharlieWin.character;

namespace CharlieWin.netplay
{
    /// <summary>
    /// Mirrors the host's monsters (every character slot after the players) on the clients.
    /// </summary>
    public class NetMonsters
    {
        /// <summary>
        /// One existence flag per monster slot, followed by that monster's data when it exists.
        /// </summary>
        public void HostNetSend(PacketWriter writer)
        {
            NetPacker.WriteByte(writer, NetGame.DATA_MONSTERS);
            for (int i = Character.PLAYER_MAX; i < Game1.character.Length; i++)
            {
                NetPacker.WriteBoolean(writer, Game1.character[i].exists);
                if (Game1.character[i].exists)
                {
                    Game1.character[i].NetMonsterWrite(writer);
                }
            }
        }

        public void ClientNetReceive(PacketReader reader)
        {
            for (int i = Character.PLAYER_MAX; i < Game1.character.Length; i++)
            {
                if (NetPacker.ReadBoolean(reader))
                {
                    Game1.character[i].NetMonsterRead(reader);
                }
                else
                {
                    Game1.character[i].exists = false;
                }
            }
        }
    }
}
