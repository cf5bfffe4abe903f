/*
 * Drives a leaderboard screen and submits end-of-round stats to five leaderboards. Input handlers
 * (filter, board, paging) start asynchronous reads and set state to a busy value. Update is polled
 * each frame: it finishes the pending call held in result, copies the page into the preallocated
 * entries, and sets state to Idle or a message state. Draw renders whatever state holds. Writes
 * run on a separate thread that shares the state field with the UI thread and takes leaderboard
 * writers from local gamers in a network session.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.xdktools;
using MapEdit;

namespace CharlieWin.leaderboards
{
	public class LeaderBoard
	{
		/// <summary>
		/// Key into Game1.textures for the sheet that supplies the spinner drawn while a read or
		/// page is pending.
		/// </summary>
		private const string SPRITES = "sprites";

		/// <summary>
		/// Board indexes: they index leaderboardID and are the values leaderType takes; Left and
		/// Right cycle them through 0..4.
		/// </summary>
		public const int LEADER_DAMAGE = 0;
		public const int LEADER_HOCKING = 1;
		public const int LEADER_LOOTER = 2;
		public const int LEADER_BRAINING = 3;
		public const int LEADER_FOOD = 4;

		/// <summary>
		/// Filter values index filterStr directly, so the numbering must stay 0..2 in step with
		/// that array; the filter handlers cycle them modulo 3.
		/// </summary>
		public const int FILTER_ALL = 2;
		public const int FILTER_ME = 1;
		public const int FILTER_FRIENDS = 0;

		/// <summary>
		/// Reading, ReadingFriends, PagingUp and PagingDown mean an asynchronous call is held in
		/// result and polled by Update. Idle, CantRead, NoFriends and NotRanked are the settled
		/// states in which input may start new work.
		/// </summary>
		public enum LeaderState
		{
			Idle,
			Writing,
			WriteFailed,
			WriteComplete,
			Reading,
			ReadComplete,
			ReadFailed,
			PagingUp,
			PagingDown,
			CantRead,
			ReadingFriends,
			NotRanked,
			NoFriends
		}

		/// <summary>
		/// Local session created only for a write when no online session is active; it is disposed
		/// at the end of that write.
		/// </summary>
		NetworkSession tempSession;
		StringBuilder leaderHeader;
		StringBuilder totalEntriesStr;
		StringBuilder cantReadStr;
		StringBuilder disconnectedFromXboxLive;
		StringBuilder[] youMustBeSignedIn;
		StringBuilder noFriendsStr;
		StringBuilder notRankedStr;
		StringBuilder noRankingsStr;
		StringBuilder[] columnsStr = new StringBuilder[3];
		//  0  = rank #
		//  1  = gamertag
		//  2  = type
		
		StringBuilder[] filterStr = new StringBuilder[3];
		//  0  = friends
		//  1  = mine
		//  2  = overall

		static Dictionary<int, string[]> leaderList = new Dictionary<int, string[]>();

		/// <summary>
		/// Animation phase advanced by Update and passed to the spinner draw; kept within 0..6.28,
		/// about one turn in radians.
		/// </summary>
		float frame;

		/// <summary>
		/// One identity per board, indexed by the board constants; the constructor sets the custom
		/// key strings.
		/// </summary>
		LeaderboardIdentity[] leaderboardID;
		int leaderType;
		// 0  = damage
		// 1  = hocking
		// 2  = looting
		// 3  = braining
		// 4  = fooding

		public int filter;
		// 0  = friends
		// 1  = just me
		// 2  = all

		long[] score = new long[4];
		/// <summary>
		/// These arrays, like score above, hold one stat per PlayerIndex (four slots) and are
		/// replaced by reference in Write; WritePlayer reads them from the writer thread.
		/// </summary>
		long[] braining = new long[4];
		long[] hocking = new long[4];
		long[] looting = new long[4];
		long[] fooding = new long[4];
		/// <summary>
		/// Thread running ThreadedWrite; Write waits on it before starting another.
		/// </summary>
		public Thread writerThread;
		/// <summary>
		/// Set once a writer thread had to be aborted; from then on Write stores the arrays but
		/// starts no thread.
		/// </summary>
		bool writingIsFucked;

		/// <summary>
		/// Ten reusable row slots, matching the ten-entry page size the reads request.
		/// </summary>
		LeaderEntry[] entries;
		LeaderboardReader leaderboardReader;
		LeaderboardWriter leaderboardWriter;

		List<Gamer> friendsList = new List<Gamer>();

		/// <summary>
		/// Handle of whichever read or page call is pending; only one is outstanding because new
		/// calls start only from settled states.
		/// </summary>
		IAsyncResult result;

		/// <summary>
		/// Number of valid rows in entries; Accept uses it to bound the selected row.
		/// </summary>
		public int entryCount = 0;
		/// <summary>
		/// Rank of the first row on the current page, or -1 before any row is copied; UpdateEntries
		/// uses the change in it to move the menu selection.
		/// </summary>
		public int topRank = 0;
		public int totalEntries = 0;
		/// <summary>
		/// Player index of the gamer viewing the board; used for friends, "me" reads and the gamer
		/// card.
		/// </summary>
		public int owner;
		long dishScore;
		long weeklyScore;

		/// <summary>
		/// Shows the filter hint only in the settled states, so nothing is offered while a read is
		/// pending.
		/// </summary>
		public void DrawBottomRightButtons(SpriteBatch sprite)
		{
			switch (state)
			{
				case LeaderState.Idle:
				case LeaderState.CantRead:
				case LeaderState.NoFriends:
				case LeaderState.NotRanked:
					switch (filter)
					{
						case FILTER_ALL:
							BottomRightMessage.DrawButton(BottomRightMessage.Button.None, BottomRightMessage.Msg.FilterAll, 10, 1.0f);
							break;
						case FILTER_FRIENDS:
							BottomRightMessage.DrawButton(BottomRightMessage.Button.None, BottomRightMessage.Msg.FilterFriends, 10, 1.0f);
							break;
						case FILTER_ME:
							BottomRightMessage.DrawButton(BottomRightMessage.Button.None, BottomRightMessage.Msg.FilterMe, 10, 1.0f);
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Builds every display string once so drawing allocates nothing, sets up the five board
		/// identities and preallocates the ten row objects.
		/// </summary>
		public LeaderBoard()
		{
			cantReadStr = new StringBuilder(CharlieText.cant_read_leaderboards);
			disconnectedFromXboxLive = new StringBuilder(CharlieText.disconnected_from_xbox_live);
			youMustBeSignedIn = new StringBuilder[3]{new StringBuilder(CharlieText.must_be_signed_in_leader_1),
													 new StringBuilder(CharlieText.must_be_signed_in_leader_2),
													 new StringBuilder(CharlieText.must_be_signed_in_leader_3)};
			noFriendsStr = new StringBuilder(CharlieText.leader_no_friends);
			notRankedStr = new StringBuilder(CharlieText.leader_not_ranked);
			noRankingsStr = new StringBuilder(CharlieText.leader_no_rankings);
			columnsStr[0] = new StringBuilder(CharlieText.leader_rank);
			columnsStr[1] = new StringBuilder(CharlieText.leader_gamertag);
			// Placeholder score-column title until the first successful read sets the per-board
			// one.
			columnsStr[2] = new StringBuilder("--");

			totalEntriesStr = new StringBuilder(CharlieText.leader_total_entries + " ");

			leaderboardID = new LeaderboardIdentity[5];
			for (int i = 0; i < leaderboardID.Length; i++)
			{
				// Each identity starts from the same standard key with game mode 0; the key string
				// is then overwritten below so each board has its own name.
				leaderboardID[i] = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, 0);
			}
			leaderboardID[LEADER_DAMAGE].Key = "BestScoreLifeTime";
			leaderboardID[LEADER_HOCKING].Key = "HockingLeaderboard";
			leaderboardID[LEADER_LOOTER].Key = "LooterBoard";
			leaderboardID[LEADER_BRAINING].Key = "BrainingBoard";
			leaderboardID[LEADER_FOOD].Key = "FoodBoard";

			filterStr[0] = new StringBuilder("[lb] " + CharlieText.leader_filter_friends + " [rb]");
			filterStr[1] = new StringBuilder("[lb] " + CharlieText.leader_filter_my_score + " [rb]");
			filterStr[2] = new StringBuilder("[lb] " + CharlieText.leader_filter_overall + " [rb]");

			entries = new LeaderEntry[10];
			for (int i = 0; i < entries.Length; i++)
			{
				entries[i] = new LeaderEntry();
			}
		}

		/// <summary>
		/// Cycles the filter forward and rereads the current board; ignored while a read or page is
		/// pending so result is not overwritten.
		/// </summary>
		public void RightFilter()
		{
			switch (state)
			{
				case LeaderState.Idle:
				case LeaderState.CantRead:
				case LeaderState.NoFriends:
				case LeaderState.NotRanked:
					// Forward wrap: ALL (2) + 1 = 3, and 3 % 3 = 0, which is FRIENDS.
					filter = (filter + 1) % 3;
					Read(leaderType, owner);
                    sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "swing");
					break;
			}
		}

		public void LeftFilter()
		{
			switch (state)
			{
				case LeaderState.Idle:
				case LeaderState.CantRead:
				case LeaderState.NoFriends:
				case LeaderState.NotRanked:
					// Adding 2 modulo 3 steps back one: FRIENDS (0) + 2 = 2, ALL.
					filter = (filter + 2) % 3;
					Read(leaderType, owner);
                    sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "throw");
					break;
			}
		}

		/// <summary>
		/// Both paging queries return false until a read has produced a reader.
		/// </summary>
		public bool CanPageUp()
		{
			if (leaderboardReader != null)
			{
				return leaderboardReader.CanPageUp;
			}

			return false;
		}
		public bool CanPageDown()
		{
			if (leaderboardReader != null)
			{
				return leaderboardReader.CanPageDown;
			}

			return false;
		}

		public LeaderState state = LeaderState.Idle;
		/// <summary>
		/// Polls the pending asynchronous call once per frame and, once complete, moves to a
		/// settled state; any exception from an End call becomes CantRead.
		/// </summary>
		public void Update()
		{
			frame += Game1.frameTime;
			if (frame > 6.28f)
			{
				frame -= 6.28f;
			}

			switch (state)
			{
				case LeaderState.ReadingFriends:
				case LeaderState.Reading:
					// EndRead runs only after completion, so the UI thread never blocks here.
					if (result.IsCompleted)
					{
						try
						{
							leaderboardReader = LeaderboardReader.EndRead(result);
							totalEntries = leaderboardReader.TotalLeaderboardSize;

							// The header and score-column title are rebuilt from the board type of
							// the read that just finished.
							switch (leaderType)
							{
								case LEADER_DAMAGE:
									leaderHeader = new StringBuilder("[lt] " + CharlieText.leader_damage_board + " [rt]");
									columnsStr[2] = new StringBuilder(CharlieText.leader_damage_board_d);
									break;
								case LEADER_BRAINING:
									leaderHeader = new StringBuilder("[lt] " + CharlieText.leader_braining_board + " [rt]");
									columnsStr[2] = new StringBuilder(CharlieText.leader_braining_board_d);
									break;
								case LEADER_FOOD:
									leaderHeader = new StringBuilder("[lt] " + CharlieText.leader_food_board + " [rt]");
									columnsStr[2] = new StringBuilder(CharlieText.leader_food_board_d);
									break;
								case LEADER_HOCKING:
									leaderHeader = new StringBuilder("[lt] " + CharlieText.leader_hocking_board + " [rt]");
									columnsStr[2] = new StringBuilder(CharlieText.leader_hocking_board_d);
									break;
								case LEADER_LOOTER:
									leaderHeader = new StringBuilder("[lt] " + CharlieText.leader_looterboard + " [rt]");
									columnsStr[2] = new StringBuilder(CharlieText.leader_looterboard_d);
									break;
							}

							// First pass of the friends filter: the gamers returned are collected
							// into friendsList and Read is called again while state is still
							// ReadingFriends, which makes Read take its second-pass branch.
							if (state == LeaderState.ReadingFriends)
							{
								friendsList.Clear();
								SignedInGamer me = GuideStuff.GetSignedInGamerAtIndex(owner);
								if (me != null)
								{
									foreach (LeaderboardEntry leaderboardEntry in this.leaderboardReader.Entries)
									{
										var longV = leaderboardEntry.Rating;

										friendsList.Add(leaderboardEntry.Gamer);
									}
								}

								Read(leaderType, owner);
							}
							else
							{
								// An empty page means no ranked rows; under the friends filter
								// that is shown as NoFriends instead of NotRanked.
								if (this.leaderboardReader.Entries.Count == 0)
								{
									state = LeaderState.NotRanked;
									if (filter == FILTER_FRIENDS)
									{
										state = LeaderState.NoFriends;
									}
								}
								else
								{
									state = LeaderState.Idle;
									UpdateEntries();
								}
							}
						}
						catch
						{
							state = LeaderState.CantRead;
						}
					}
					break;
				// Paging keeps the same reader; EndPageUp refreshes its Entries, which
				// UpdateEntries then copies. State stays PagingUp during the copy, which
				// UpdateEntries relies on.
				case LeaderState.PagingUp:
					if (result.IsCompleted)
					{
						try
						{
							leaderboardReader.EndPageUp(result);
							UpdateEntries();
							state = LeaderState.Idle;
						}
						catch
						{
							state = LeaderState.CantRead;
						}
					}
					break;
				case LeaderState.PagingDown:
					if (result.IsCompleted)
					{
						try
						{
							leaderboardReader.EndPageDown(result);
							UpdateEntries();
							state = LeaderState.Idle;
						}
						catch
						{
							state = LeaderState.CantRead;
						}
					}
					break;
				case LeaderState.ReadComplete:
					break;
				case LeaderState.ReadFailed:
					break;
				case LeaderState.CantRead:
					break;
			}
		}
		/// <summary>
		/// Starts an asynchronous page move from a settled state; Update completes it and copies
		/// the new rows.
		/// </summary>
		public void PageUp()
		{
			if (leaderboardReader.CanPageUp)
			{
				switch (state)
				{
					case LeaderState.Idle:
					case LeaderState.NotRanked:
					case LeaderState.NoFriends:
					case LeaderState.CantRead:
						{
							result = leaderboardReader.BeginPageUp(null, null);
							state = LeaderState.PagingUp;
						}
						break;
				}
			}
		}
		public void PageDown()
		{
			if (leaderboardReader.CanPageDown)
			{
				switch (state)
				{
					case LeaderState.Idle:
					case LeaderState.NotRanked:
					case LeaderState.NoFriends:
					case LeaderState.CantRead:
						{
							result = leaderboardReader.BeginPageDown(null, null);
							state = LeaderState.PagingDown;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Copies the reader's current page into entries, clears unused slots and keeps the menu
		/// selection aligned with the moved page. Any exception leaves entryCount at 0, so no row
		/// is selectable.
		/// </summary>
		void UpdateEntries()
		{
			try
			{
				for (int i = 0; i < entries.Length; i++)
				{
					entries[i].exists = false;
				}

				// All slots are cleared above, so a short page never leaves old rows visible.
				int oldTopRank = this.topRank;
				this.topRank = -1;
				if (leaderboardReader == null)
				{
					entryCount = 0;
					return;
				}

				// A lone row that is the viewer with rating 0 means the viewer has no real score:
				// under FILTER_ME that is shown as NotRanked with no rows, and under
				// FILTER_FRIENDS the state becomes NoFriends while the rows are still copied.
				if (this.leaderboardReader.Entries.Count == 1)
				{
					SignedInGamer me = GuideStuff.GetSignedInGamerAtIndex(owner);
					if (me != null)
					{
						if (me.Gamertag == this.leaderboardReader.Entries[0].Gamer.Gamertag
							&& this.leaderboardReader.Entries[0].Rating == 0)
						{
							switch (filter)
							{
								case FILTER_ME:
									state = LeaderState.NotRanked;
									entryCount = 0;
									return;
								case FILTER_FRIENDS:
									state = LeaderState.NoFriends;
									break;
							}
						}
					}
				}

				// The first row's rank becomes topRank. Subtracting the rank shift keeps the
				// cursor on the edge row: paging down from top rank 11 to 21 gives 10, and
				// selection drops to 0. Paging up from 21 to 11 gives -10, and selection rises,
				// clamped to 9.
				for (int i = 0; i < this.leaderboardReader.Entries.Count; i++)
				{
					if (this.topRank == -1)
					{
						this.topRank = this.leaderboardReader.Entries[i].RankingEXT;
						int index = (this.topRank - oldTopRank);
						Game1.menu.level[7].selected -= index;
						if (Game1.menu.level[7].selected < 0)
						{
							Game1.menu.level[7].selected = 0;
						}
						if (Game1.menu.level[7].selected > 9)
						{
							Game1.menu.level[7].selected = 9;
						}
					}

					// During paging the cursor keeps its shifted position; otherwise FILTER_ME
					// moves it onto the viewer's own row.
					switch (state)
					{
						case LeaderState.PagingUp:
						case LeaderState.PagingDown:
							break;
						default:
							if (filter == FILTER_ME)
							{
								SignedInGamer me = GuideStuff.GetSignedInGamerAtIndex(owner);
								if (me != null)
								{
									if (me.Gamertag == this.leaderboardReader.Entries[i].Gamer.Gamertag)
									{
										Game1.menu.level[7].selected = i;
									}
								}
							}
							break;
					}
					// Rank, gamer, gamertag and rating are copied so Draw and Accept need not
					// touch the reader.
					entries[i].Init(
						this.leaderboardReader.Entries[i].RankingEXT,
						this.leaderboardReader.Entries[i].Gamer,
						this.leaderboardReader.Entries[i].Gamer.Gamertag,
						this.leaderboardReader.Entries[i].Rating,
						-1);
				}

				entryCount = this.leaderboardReader.Entries.Count;
			}
			catch (Exception)
			{
				entryCount = 0;
			}
		}

		/// <summary>
		/// Records the round's stats and starts a background thread that writes them to all five
		/// boards. Trial mode writes nothing.
		/// </summary>
		public void Write(int leaderType, long[] damage, long[] hocking, long[] looting, long[] braining, long[] fooding)
		{
			if (GuideStuff.GetTrial())
			{
				return;
			}
			this.leaderType = leaderType;
			// The arrays are stored even when no write follows, so the latest stats are the ones
			// any later write uses.
			this.score = damage;
			this.hocking = hocking;
			this.looting = looting;
			this.braining = braining;
			this.fooding = fooding;

			if (writingIsFucked)
			{
				return;
			}
			// A write still running gets up to 2.5 seconds to finish; if it is still alive it is
			// aborted and the flag stops all later writes.
			if (state == LeaderState.Writing)
			{
				writerThread.Join(2500);

				if (writerThread.IsAlive)
				{
					writerThread.Abort();
					writingIsFucked = true;
				}
			}


			// Set before the thread starts, so ThreadedWrite's completion checks see Writing
			// unless a read has replaced it meanwhile.
			state = LeaderState.Writing;

			writerThread = new Thread(new ThreadStart(ThreadedWrite));

			writerThread.Start();
		}

		/// <summary>
		/// Runs on the writer thread and picks one of two paths. With an active online session, it
		/// writes through that session's local gamers. Otherwise it builds a temporary local
		/// session, moves it into play, writes, then ends and disposes it. Only players mapped to
		/// an active character and signed in to Xbox Live are written.
		/// </summary>
		private void ThreadedWrite()
		{
			Console.WriteLine("Writing...");
			try
			{
				// The session, each local gamer and its signed-in gamer are locked in turn while
				// their writer is used.
				if (netplay.NetSession.IsActive())
				{
					lock (netplay.NetSession.session)
					{
						foreach (LocalNetworkGamer local in netplay.NetSession.session.LocalGamers)
						{
							lock (local)
							{
								SignedInGamer gamer = local.SignedInGamer;

								lock (gamer)
								{
									// Finds the active character slot mapped to this gamer's
									// PlayerIndex; the first match ends the search.
									for (int i = 0; i < 4; i++)
									{
										if (Game1.gamerPlayerMap.charID[i].active
										&& Game1.gamerPlayerMap.charID[i].playerID == (int)gamer.PlayerIndex)
										{
											if (gamer.IsSignedInToLive)
											{
												WritePlayer((int)gamer.PlayerIndex, netplay.NetSession.session, local);
											}

											break;
										}
									}
								}
							}
						}
					}
				}
				else
				{
					List<SignedInGamer> playerList = new List<SignedInGamer>();
					playerList.Add(GuideStuff.GetSignedInGamerAtIndex(owner));

					if (tempSession != null)
					{
						if (!tempSession.IsDisposed)
						{
							tempSession.Dispose();
						}
					}

					// A local session that allows four local gamers; the loop below waits until it
					// has left the Lobby state before any writer is fetched.
					tempSession = NetworkSession.Create(NetworkSessionType.Local, 4, 4);

					tempSession.StartGame();
					while(tempSession.SessionState==NetworkSessionState.Lobby)
                    {
						tempSession.Update();
                    }

					foreach (LocalNetworkGamer local in tempSession.LocalGamers)
					{
						lock (local)
						{
							SignedInGamer gamer = local.SignedInGamer;

							lock (gamer)
							{
								for (int i = 0; i < 4; i++)
								{
									if (Game1.gamerPlayerMap.charID[i].active
									&& Game1.gamerPlayerMap.charID[i].playerID == (int)gamer.PlayerIndex)
									{
										if (gamer.IsSignedInToLive)
										{
											WritePlayer((int)gamer.PlayerIndex, tempSession, local);
										}

										break;
									}
								}
							}
						}
					}

					// The game is ended and the session updated once before disposal, after all
					// ratings are set.
					tempSession.EndGame();
					tempSession.Update();

					tempSession.Dispose();
				}
				// Completion only replaces Writing, so a read started on the UI thread during the
				// write keeps its own state.
				if (state == LeaderState.Writing)
				{
					state = LeaderState.WriteComplete;
				}

			}
			catch (Exception e)
			{
				Console.WriteLine("Write failed: " + e.ToString());
				if (state == LeaderState.Writing)
				{
					state = LeaderState.WriteFailed;
				}
				// On failure the temporary session is disposed and the field is cleared so the
				// next write starts fresh.
				if (tempSession != null)
				{
					if (!tempSession.IsDisposed)
					{
						tempSession.Dispose();

						// Wait for dispose to complete
						while (!tempSession.IsDisposed)
						{ }
					}
					tempSession = null;
				}
			}
			Console.WriteLine("Write complete");
		}

		/// <summary>
		/// Sets the ratings on all five boards for one player from the stored arrays; i is the
		/// gamer's PlayerIndex and must be below each array's length.
		/// </summary>
		private void WritePlayer(int i, NetworkSession session, LocalNetworkGamer localNetworkGamer)
		{
			leaderboardWriter = localNetworkGamer.LeaderboardWriter;
			if (leaderboardWriter != null)
			{
				LeaderboardEntry board = leaderboardWriter.GetLeaderboard(leaderboardID[LEADER_DAMAGE]);
				board.Rating = score[i];
				LeaderboardEntry board2 = leaderboardWriter.GetLeaderboard(leaderboardID[LEADER_HOCKING]);
				board2.Rating = hocking[i];
				LeaderboardEntry board3 = leaderboardWriter.GetLeaderboard(leaderboardID[LEADER_LOOTER]);
				board3.Rating = looting[i];
				LeaderboardEntry board4 = leaderboardWriter.GetLeaderboard(leaderboardID[LEADER_BRAINING]);
				board4.Rating = braining[i];
				LeaderboardEntry board5 = leaderboardWriter.GetLeaderboard(leaderboardID[LEADER_FOOD]);
				board5.Rating = fooding[i];

			}
		}

		/// <summary>
		/// Starts an asynchronous read of one board for the given viewer under the current filter;
		/// Update completes it. Any exception, such as a missing signed-in gamer, becomes CantRead.
		/// </summary>
		public void Read(int leaderType, int owner)
		{
			try
			{
				this.leaderType = leaderType;
				this.owner = owner;

				SignedInGamer me = GuideStuff.GetSignedInGamerAtIndex(owner);
				switch (filter)
				{
					case FILTER_ALL:
						// Overall board from the top rank, ten rows.
						this.result = LeaderboardReader.BeginRead(leaderboardID[leaderType], 0, 10, null, null);
						state = LeaderState.Reading;
						break;
					case FILTER_ME:
						// Ten rows around the viewer's own position.
						this.result = LeaderboardReader.BeginRead(leaderboardID[leaderType], me, 10, null, null);
						state = LeaderState.Reading;
						break;
					case FILTER_FRIENDS:
						// Second pass of the friends filter: friendsList now holds the gamers
						// found by the first pass. The viewer is removed from it and used as the
						// pivot; otherwise the first friend is the pivot. With nobody found,
						// NoFriends is shown without a read.
						if (state == LeaderState.ReadingFriends)
						{
							if (friendsList.Contains(me))
							{
								friendsList.Remove(me);
								this.result = LeaderboardReader.BeginRead(leaderboardID[leaderType], friendsList, me, 10, null, null);
								state = LeaderState.Reading;
							}
							else if (friendsList.Count > 0)
							{
								result = LeaderboardReader.BeginRead(leaderboardID[leaderType], friendsList, friendsList[0], 10, null, null);
								state = LeaderState.Reading;
							}
							else
							{
								state = LeaderState.NotRanked;
								if (filter == FILTER_FRIENDS)
								{
									state = LeaderState.NoFriends;
								}
							}
						}
						else
						{
							// First pass: gathers the viewer's confirmed friends, skipping pending
							// requests in either direction and the viewer's own tag. It then reads
							// up to 100 of them around the viewer so Update can learn which ones
							// appear on the board.
							FriendCollection friends = me.GetFriends();
							ICollection<Gamer> gamerListToRead = new List<Gamer>();
							List<Gamer> friendsList = new List<Gamer>();
							foreach(FriendGamer fg in friends)
                            {
								if (fg.FriendRequestReceivedFrom
								||  fg.FriendRequestSentTo)
                                {
									continue;
                                }
								if (me.Gamertag == fg.Gamertag)
								{
									continue;
								}
								gamerListToRead.Add(fg);
								friendsList.Add(fg);
                            }

							this.result = LeaderboardReader.BeginRead(leaderboardID[leaderType], friendsList, me, 100, null, null);
							state = LeaderState.ReadingFriends;
						}
						break;
				}
			}
			catch (Exception)
			{
				state = LeaderState.CantRead;
			}
		}

		/// <summary>
		/// Draws the dimmed backdrop and the view for the current state. Each text is drawn twice,
		/// a faded black shadow and then white, at the same spot.
		/// </summary>
		public void Draw(int selected, float alpha)
		{
			Vector2 basePt = new Vector2(340, 170);
			Vector2 shift = Vector2.Zero;

			// Full-screen black overlay at 85% of the fade alpha.
			SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(0, 0, 0, alpha * 0.85f));

			float scale = 0.70f;

			switch (state)
			{
				// While a call is pending, a spinner at screen centre replaces the rows.
				case LeaderState.ReadingFriends:
				case LeaderState.Reading:
				case LeaderState.PagingUp:
				case LeaderState.PagingDown:
					Game1.textures[SPRITES].Draw(ScrollManager.screenSize / 2, 1, new Vector2(1, 1), frame);
					DrawHeader(alpha, basePt);
					break;
				case LeaderState.Idle:
					{
						DrawHeader(alpha, basePt);
						for (int i = 0; i < entries.Length; i++)
						{
							if (entries[i].exists)
							{
								entries[i].Draw(basePt, i, alpha, (selected == i));
							}
						}
					}
					break;
				case LeaderState.NoFriends:
					{
						DrawHeader(alpha, basePt);
						// The message states draw their text at fixed centre positions.
						CharlieWin.text.Text.DrawText(noFriendsStr,
							new Vector2(640, 300) + shift,
							new Color(0, 0, 0, alpha * 0.4f),
							scale,
							1);
						CharlieWin.text.Text.DrawText(noFriendsStr,
							new Vector2(640, 300) + shift,
							new Color(1, 1, 1, alpha),
							scale,
							1);
					}
					break;
				case LeaderState.NotRanked:
					{
						DrawHeader(alpha, basePt);
						if (totalEntries == 0)
						{
							CharlieWin.text.Text.DrawText(noRankingsStr,
								new Vector2(640, 300) + shift,
								new Color(0, 0, 0, alpha * 0.4f),
								scale,
								1);
							CharlieWin.text.Text.DrawText(noRankingsStr,
								new Vector2(640, 300) + shift,
								new Color(1, 1, 1, alpha),
								scale,
								1);
						}
						else
						{
							CharlieWin.text.Text.DrawText(notRankedStr,
								new Vector2(640, 300) + shift,
								new Color(0, 0, 0, alpha * 0.4f),
								scale,
								1);
							CharlieWin.text.Text.DrawText(notRankedStr,
								new Vector2(640, 300) + shift,
								new Color(1, 1, 1, alpha),
								scale,
								1);
						}
					}
					break;
				case LeaderState.CantRead:
					{
						DrawHeader(alpha, basePt);
						CharlieWin.text.Text.DrawText(cantReadStr,
							new Vector2(640, 300) + shift,
							new Color(0, 0, 0, alpha * 0.4f),
							scale,
							1);
						CharlieWin.text.Text.DrawText(cantReadStr,
							new Vector2(640, 300) + shift,
							new Color(1, 1, 1, alpha),
							scale,
							1);

						// Sign-in hint lines appear only when the viewer is signed in locally but
						// not to Live; they sit 39 pixels apart starting at y 350.
						SignedInGamer me = GuideStuff.GetSignedInGamerAtIndex(owner);
						if (me != null)
						{
							if (!me.IsSignedInToLive)
							{
								for (int i = 0; i < 3; i++)
								{
									CharlieWin.text.Text.DrawText(youMustBeSignedIn[i],
										new Vector2(640, 350 + i * 39) + shift,
										new Color(0, 0, 0, alpha * 0.4f),
										scale,
										1);
									CharlieWin.text.Text.DrawText(youMustBeSignedIn[i],
										new Vector2(640, 350 + i * 39) + shift,
										new Color(1, 1, 1, alpha),
										scale,
										1);
								}
							}
						}
					}
					// CantRead returns here, so it shows neither the total count nor the filter
					// label.
					return;
			}
			// The total-entry count appears only in the settled states that have read results.
			switch (state)
			{
				case LeaderState.Idle:
				case LeaderState.NotRanked:
				case LeaderState.NoFriends:
					{
						CharlieWin.text.Text.DrawText(totalEntriesStr,
							basePt + new Vector2(-16, 300) + shift,
							new Color(0, 0, 0, alpha * 0.4f),
							0.6f,
							0);
						CharlieWin.text.Text.DrawText(totalEntriesStr,
							basePt + new Vector2(-16, 300) + shift,
							new Color(1, 1, 1, alpha),
							0.6f,
							0);

						CharlieWin.text.Text.DrawScore(totalEntries,
							basePt + new Vector2(260 + shift.X, 300),
							new Color(0, 0, 0, alpha * 0.4f),
							0.6f,
							0);
						CharlieWin.text.Text.DrawScore(totalEntries,
							basePt + new Vector2(260 + shift.X, 300),
							new Color(1, 1, 1, alpha),
							0.6f,
							0);
					}
					break;
			}

			// Filter label with its bumper hints, drawn for every state that reaches this point.
			CharlieWin.text.Text.DrawText(filterStr[filter],
				basePt+new Vector2(300,360)+shift,
				new Color(0, 0, 0, alpha*0.4f),
				0.6f,
				1);
			CharlieWin.text.Text.DrawText(filterStr[filter],
				basePt+new Vector2(300,360)+shift,
				new Color(1, 1, 1, alpha),
				0.6f,
				1);
		}

		internal void ToggleYOption()
		{
		}

		/// <summary>
		/// Draws the board title centred at y 75 once a read has set it, then the three column
		/// titles 40 pixels above orig.
		/// </summary>
		internal void DrawHeader(float ptA, Vector2 orig)
		{
			if (leaderHeader != null)
			{
				Vector2 top = ScrollManager.screenSize / 2;
				top.Y = 80;

				// Title shadow is offset 2 pixels right and down from the white text.
				CharlieWin.text.Text.DrawText(leaderHeader,
					top + new Vector2(2, 2) + new Vector2(0, -5),
					new Color(0, 0, 0, ptA * 0.4f),
					0.85f,
					1);
				CharlieWin.text.Text.DrawText(leaderHeader,
					top + new Vector2(0, -5),
					new Color(1, 1, 1, ptA * 1f),
					0.85f,
					1);
			}

			float scale = 0.8f;
			// Pass 0 draws the shadow 3 pixels off in faded black, pass 1 the pale-yellow titles;
			// the rank, name and score columns sit at x offsets 0, 40 and 560.
			for (int j = 0; j < 2; j++)
			{
				Vector2 shift = j == 0 ? new Vector2(3, 3) : Vector2.Zero;
				shift.Y -= 40;

				Color c = j == 0 ? new Color(0, 0, 0, ptA * 0.4f) : new Color(1, 1, 0.8f, ptA);

				CharlieWin.text.Text.DrawText(columnsStr[0],
					orig + shift,
					c,
					scale,
					2);

				CharlieWin.text.Text.DrawText(columnsStr[1],
					orig + shift + new Vector2(40, 0),
					c,
					scale,
					0);

				CharlieWin.text.Text.DrawText(columnsStr[2],
					orig + shift + new Vector2(560, 0),
					c,
					scale,
					2);
			}
		}

		/// <summary>
		/// Steps to the previous board and rereads it; ignored while a call is pending.
		/// </summary>
		internal void Left()
		{
			switch (state)
			{
				case LeaderState.Idle:
				case LeaderState.CantRead:
				case LeaderState.NoFriends:
				case LeaderState.NotRanked:
					// Adding 4 modulo 5 steps back one: board 0 wraps to 4.
					leaderType = (leaderType + 4) % 5;
					Read(leaderType, owner);
                    sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "throw");
					break;
			}
		}

		internal void Right()
		{
			switch (state)
			{
				case LeaderState.Idle:
				case LeaderState.CantRead:
				case LeaderState.NoFriends:
				case LeaderState.NotRanked:
			
					leaderType = (leaderType + 1) % 5;
					Read(leaderType, owner);
                    sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "swing");
					break;
			}
		}

		/// <summary>
		/// Sets the board without reading; the next Read or input handler uses it.
		/// </summary>
		internal void SetType(int p)
		{
			leaderType = p;
		}

		/// <summary>
		/// Opens the gamer card for the selected row when rows are shown, the row index is within
		/// entryCount and the guide is not already up.
		/// </summary>
		internal void Accept(int owner, int selected)
		{
			try
			{
				if (state != LeaderState.NoFriends
				&&  state != LeaderState.NotRanked
				&&  state != LeaderState.CantRead)
				{
					if (selected < entryCount)
					{
						if (!Guide.IsVisible)
						{
							Guide.ShowGamerCard((PlayerIndex)owner, entries[selected].gamer);
						}
					}
				}
			}
			catch (Exception)
			{
				// Any failure, including one from the guide call, shows a message saying the
				// feature needs a signed-in profile.
				Game1.menu.messageMgr.AddMsg(CharlieText.cant_view_gamercard,
											 new string[] { CharlieText.must_be_signed_in_feature_1,
															CharlieText.must_be_signed_in_feature_2,
															CharlieText.must_be_signed_in_feature_3 },
											 false, false, 3);
			}
		}
	}
}
