/*
 * Sends and receives a player's open-menu status over the network session. A remote join sets the
 * dirty flags so that this player's clothes, status, stats, relics and cash are re-sent.
 * NetWriteStatus packs five panel flags into the session's shared bool array, followed by optional
 * inventory and squiddlus payloads. NetReadStatus must consume the same sequence in the same
 * order.
 */
using CharlieWin.character;
using CharlieWin.netplay;


namespace CharlieWin.player
{
	public class PlayerNetFunctions
	{
		/// <summary>
		/// Owning player whose panels (inv, squiddlus, camPhone, email, levUp) are mirrored over
		/// the network.
		/// </summary>
		private Player p;

		/// <summary>
		/// Dirty flags that mark which parts of this player still need to be written to the
		/// network.
		/// </summary>
		public bool needsNetWriteClothes;

		public bool needsNetWriteInventory;
		public bool needsNetWriteStatus;
		public bool needsNetWriteStats;
		public bool needsNetWriteRelics;
		public bool needsWriteEntireInventory;
		public bool needsNetWriteCash;

		public PlayerNetFunctions(Player p)
		{
			this.p=p;
		}

		internal void NotifyNewGamerJoined()
		{
			// Inventory flags are left unset here, so a joining gamer is not sent the inventory
			// through this path.
			needsNetWriteClothes = true;

			needsNetWriteStatus = true;
			needsNetWriteStats = true;

			needsNetWriteRelics = true;

			needsNetWriteCash = true;
		}

		internal void NetWriteStatus(Microsoft.Xna.Framework.Net.PacketWriter writer)
		{
			// The packet header comes first, and the five-entry bool block follows it, in index
			// order 0 to 4.
			writer.Write(NetGame.DATA_PLAYER_STATUS);

			NetSession.netGame.charBool.val[0] = p.inv.active;
			NetSession.netGame.charBool.val[1] = p.squiddlus.active;
			NetSession.netGame.charBool.val[2] = p.camPhone.active;
			NetSession.netGame.charBool.val[3] = p.email.active;
			NetSession.netGame.charBool.val[4] = p.levUp.active;

			NetSession.netGame.charBool.Write(writer);

			// Only the inventory and squiddlus panels carry extra payloads, and each is written
			// only when its flag is true.
			if (p.inv.active == true)
			{
				p.inv.NetWriteUpdate(writer);
			}

			if(p.squiddlus.active == true)
			{
				p.squiddlus.NetWriteUpdate(writer);
			}
		}

		internal void NetReadStatus(Microsoft.Xna.Framework.Net.PacketReader reader, Character me)
		{
			NetSession.netGame.charBool.Read(reader);

			// A panel is activated only when its flag is set and it is not already active, so a
			// repeated status packet does not re-run Activate. A cleared flag just drops active
			// without calling anything else.
			if (NetSession.netGame.charBool.val[0] == true)
			{
				if(p.inv.active == false)
				{
					p.inv.Activate(me);
				}
			}
			else
			{
				p.inv.active = false;
			}


			if (NetSession.netGame.charBool.val[1] == true)
			{
				if(p.squiddlus.active == false)
				{
					p.squiddlus.Activate(me);
				}
			}
			else
			{
				p.squiddlus.active = false;
			}


			if (NetSession.netGame.charBool.val[2] == true)
			{
				if (p.camPhone.active == false)
				{
					p.camPhone.Activate(me);
				}
			}
			else
			{
				p.camPhone.active = false;
			}


			if (NetSession.netGame.charBool.val[3] == true)
			{
				if(p.email.active == false)
				{
					p.email.Activate(me);
				}
			}
			else
			{
				p.email.active = false;
			}

			if (NetSession.netGame.charBool.val[4] == true)
			{
				if (p.levUp.active == false)
				{
					p.levUp.Activate(me);
				}
			}
			else
			{
				p.levUp.active = false;
			}

			// This reads payloads according to the local state once the flags have been applied.
			// It stays in step with the writer only if Activate leaves the panel active.
			if (p.inv.active == true)
			{
				p.inv.NetReadUpdate(reader);
			}

			if (p.squiddlus.active == true)
			{
				p.squiddlus.NetReadUpdate(reader);
			}
		}
	}
}
