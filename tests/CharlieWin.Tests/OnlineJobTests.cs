using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using CharlieWin.achievements;
using CharlieWin.leaderboards;
using CharlieWin.loot;
using CharlieWin.loot.miscItems;
using CharlieWin.map;
using CharlieWin.menu;
using CharlieWin.menu.levels;
using CharlieWin.menu.msgs;
using CharlieWin.netplay;
using CharlieWin.xdktools.achievements.achieves;
using CharlieXBLA.xdktools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace CharlieWin.Tests
{
    // Online play, leaderboards, achievements and presence, through the running game.
    // The "other copy" of the game is a session of the loopback stand-in made here, on the test
    // thread, with the same profile; it is pumped while the tests wait.
    [Collection(RunningGameCollection.NAME)]
    public class OnlineJobTests : IDisposable
    {
        readonly RunningGame game;

        public OnlineJobTests(RunningGame game)
        {
            this.game = game;
            // Ports of their own, so copies of the game running beside the tests are not found.
            Environment.SetEnvironmentVariable("CHARLIE_NET_PORT", Environment.GetEnvironmentVariable("CHARLIE_NET_PORT") ?? "32570");
            ToMain();
        }

        // Leaves the game as it starts, at Press Start with nobody signed in, the way Main's Back
        // goes there.
        public void Dispose()
        {
            ToMain();
            game.Do(() =>
            {
                Game1.menu.level[Menu.LEVEL_MAIN].Cancel(0);
                foreach (SignedInGamer gamer in Gamer.SignedInGamers.ToList())
                    Gamer.SignOut(gamer);
            });
            game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_PRESSSTART && Game1.menu.transMode == Menu.TRANS_NONE, 10);
        }

        // Back to the main menu, signed in, with no session, message, invite or pause left over.
        void ToMain()
        {
            game.Do(() =>
            {
                NetSession.Dispose();
                NetSession.remotePause = false;
                Game1.handlingInvite = 0;
                Guide.IsTrialMode = true;
                if (Gamer.SignedInGamers.Count == 0)
                    Guide.ShowSignIn(1, false);
                Game1.mainPlayerIndex = 0;
                GameStateManager.pause = false;
                Game1.menu.messageMgr.Kill();
                if (Game1.menu.curLev != Menu.LEVEL_MAIN || GameStateManager.gameState != GameStateManager.GAMESTATE_MENU)
                {
                    GameStateManager.gameState = GameStateManager.GAMESTATE_MENU;
                    Game1.menu.ForceGoalTrans(Menu.TRANS_GOAL_MAIN);
                }
            });
            game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_MAIN && Game1.menu.transMode == Menu.TRANS_NONE
                && GameStateManager.gameState == GameStateManager.GAMESTATE_MENU, 30);
            game.Do(() => Game1.menu.messageMgr.Kill());
        }

        static SignedInGamer Me => Gamer.SignedInGamers[0];

        // The properties the game gives its sessions: version 17, public (1) or private (0).
        static NetworkSessionProperties Props(bool publicGame)
        {
            NetworkSessionProperties props = new NetworkSessionProperties();
            props[0] = 17;
            props[1] = publicGame ? 1 : 0;
            return props;
        }

        static NetworkSession OtherCopyHosts(bool publicGame)
        {
            return NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch,
                new[] { Me }, 4, publicGame ? 0 : 3, Props(publicGame), null, null));
        }

        static NetworkSession OtherCopyJoins()
        {
            using (AvailableNetworkSessionCollection found = NetworkSession.EndFind(
                NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, new[] { Me }, Props(true), null, null)))
            {
                Assert.Single(found);
                return NetworkSession.EndJoin(NetworkSession.BeginJoin(found[0], null, null));
            }
        }

        // One packet as NetGame writes it: the state flags (pause, friendly fire), blocks, end.
        static void Send(NetworkSession from, params byte[] blocks)
        {
            PacketWriter writer = new PacketWriter();
            writer.Write(blocks);
            writer.Write(NetGame.DATA_END);
            LocalNetworkGamer me = from.LocalGamers[0];
            foreach (NetworkGamer remote in from.RemoteGamers)
                me.SendData(writer, SendDataOptions.Reliable, remote);
        }

        // One packet as NetGame writes it: the state flags (none), the blocks, the end.
        static void Send(NetworkSession from, Action<PacketWriter> blocks)
        {
            PacketWriter writer = new PacketWriter();
            writer.Write((byte)0);
            blocks(writer);
            writer.Write(NetGame.DATA_END);
            from.LocalGamers[0].SendData(writer, SendDataOptions.Reliable, from.RemoteGamers[0]);
        }

        // This game joins the other copy's game as its client and plays: its player picks a hero in
        // the lobby, the host gives the heroes out (its own gamer hero 0, this game's hero 1, as
        // GamerPlayerMap.NetWrite writes it), starts, and says it has loaded each map.
        NetworkSession JoinAndPlay()
        {
            NetworkSession host = OtherCopyHosts(true);
            Select(Menu.LEVEL_MULTIPLAYER, Multiplayer.QUICK_MATCH);
            game.WaitFor(() => { host.Update(); return NetSession.IsClient() && host.AllGamers.Count == 2 && Game1.menu.transMode == Menu.TRANS_NONE; }, 30);
            game.Press("space");
            game.Press("space");
            Send(host, w =>
            {
                w.Write(NetGame.DATA_GAMER_PLAYER_MAP);
                w.Write(true); w.Write(host.LocalGamers[0].Id); w.Write(new byte[] { 3, 0, 0 });
                w.Write(true); w.Write(host.RemoteGamers[0].Id); w.Write(new byte[] { 3, 1, 0 });
                w.Write(false); w.Write(false);
            });
            host.StartGame();
            Send(host, 0, NetGame.DATA_NEW_GAME, 0);
            Play(host, () => GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING);
            return host;
        }

        // Waits while the other copy keeps saying it has loaded, as it does when it has.
        void Play(NetworkSession other, Func<bool> until)
        {
            game.WaitFor(() =>
            {
                other.Update();
                Send(other, 0, NetGame.DATA_DONE_LOADING);
                return until();
            }, 40);
        }

        // Takes in what the other copy has been sent: true if a packet has the bytes asked for at
        // some place.
        static bool Received(NetworkSession other, Func<byte[], int, bool> at)
        {
            PacketReader reader = new PacketReader();
            bool got = false;
            while (other.LocalGamers[0].IsDataAvailable)
            {
                other.LocalGamers[0].ReceiveData(reader, out NetworkGamer sender);
                byte[] data = ((MemoryStream)reader.BaseStream).ToArray();
                for (int i = 0; i < data.Length && !got; i++)
                    got = at(data, i);
            }
            return got;
        }

        static string HudMessage()
        {
            IList list = (IList)typeof(NetSession).GetField("netHUDMessages", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return list == null || list.Count == 0 ? null : list[list.Count - 1].GetType().GetField("msg").GetValue(list[list.Count - 1]).ToString();
        }

        void Select(int level, int item)
        {
            game.Do(() =>
            {
                Game1.menu.level[level].selected = item;
                Game1.menu.level[level].Select(0);
            });
        }

        // Quick match: joins the session it finds, else hosts one.
        [Fact]
        public void QuickMatchJoinsTheSessionItFindsElseHostsOne()
        {
            NetworkSession other = OtherCopyHosts(true);
            try
            {
                Select(Menu.LEVEL_MULTIPLAYER, Multiplayer.QUICK_MATCH);
                game.WaitFor(() => { other.Update(); return NetSession.IsClient(); }, 30);
                game.WaitFor(() => { other.Update(); return other.AllGamers.Count == 2 && NetSession.session.AllGamers.Count == 2; }, 10);
                Assert.Equal(Menu.LEVEL_CHAR_SELECT, Game1.menu.curLev);
                Assert.Contains(NetSession.session.RemoteGamers, g => g.IsHost);
            }
            finally
            {
                other.Dispose();
            }
            // The host ends the session: the game leaves it and says so.
            game.WaitFor(() => NetSession.state == NetSession.STATE_NONE && Game1.menu.messageMgr.GetActive(), 10);

            ToMain();
            Select(Menu.LEVEL_MULTIPLAYER, Multiplayer.QUICK_MATCH);
            game.WaitFor(() => NetSession.IsHost(), 30);
            Assert.Equal(0, NetSession.session.PrivateGamerSlots);
        }

        // Custom match, and the host's side of an invite: a private game is invisible to a quick match but
        // takes an invited gamer; the host shows the gamer leaving.
        [Fact]
        public void CustomMatchHostsAPrivateGameThatOnlyAnInviteReaches()
        {
            Select(Menu.LEVEL_MULTIPLAYER_CUSTOM, MultiplayerCustom.CREATE_PRIVATE_MATCH);
            game.WaitFor(() => NetSession.IsHost(), 30);
            Assert.Equal(Menu.LEVEL_CHAR_SELECT, Game1.menu.curLev);
            Assert.Equal(3, NetSession.session.PrivateGamerSlots);

            using (AvailableNetworkSessionCollection found = NetworkSession.EndFind(
                NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, new[] { Me }, Props(true), null, null)))
                Assert.Empty(found);

            NetworkSession invited = NetworkSession.EndJoinInvited(NetworkSession.BeginJoinInvited(new[] { Me }, null, null));
            game.WaitFor(() => { invited.Update(); return NetSession.session.AllGamers.Count == 2; }, 10);
            game.WaitFor(() => Game1.gamerPlayerMap.charID.Count(c => c.active) == 2, 10);

            invited.Dispose();
            game.WaitFor(() => NetSession.session.AllGamers.Count == 1, 10);
            Assert.Equal(CharlieText.gamer_left.Replace("[gamer]", Me.Gamertag), HudMessage());
            Assert.Equal(1, Game1.gamerPlayerMap.charID.Count(c => c.active));
        }

        // Lobby: both sides see each other; once both are ready the count-in starts the game for
        // both.
        [Fact]
        public void LobbyShowsBothGamersAndTheCountInStartsTheGameForBoth()
        {
            Select(Menu.LEVEL_MULTIPLAYER_CUSTOM, MultiplayerCustom.CREATE_PUBLIC_MATCH);
            game.WaitFor(() => NetSession.IsHost() && Game1.menu.transMode == Menu.TRANS_NONE, 30);
            NetworkSession client = OtherCopyJoins();
            try
            {
                game.WaitFor(() => { client.Update(); return Game1.gamerPlayerMap.charID.Count(c => c.active && !c.local) == 1; }, 10);
                Assert.Equal(Me.Gamertag, Game1.gamerPlayerMap.charID.First(c => c.active && !c.local).gamerTag.ToString());
                Assert.Contains(client.RemoteGamers, g => g.IsHost && g.Gamertag == Me.Gamertag);

                // The host's player joins in and picks; the client says it has picked (state 5).
                game.Press("space");
                game.WaitFor(() => Game1.player.GetLocalPlayer(0).state == Player.PLAYERSTATE_SELECT_CHARACTER, 10);
                game.Press("space");
                game.WaitFor(() => Game1.player.GetLocalPlayer(0).state == Player.PLAYERSTATE_SELECTEDCHARACTER, 10);
                Send(client, 0, NetGame.DATA_PLAYER_UPDATE, Player.PLAYERSTATE_SELECTEDCHARACTER, 1, 0);

                game.WaitFor(() => { client.Update(); return client.SessionState == NetworkSessionState.Playing; }, 10);
                game.WaitFor(() => { client.Update(); return GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING; }, 20);
                Assert.True(NetSession.sessionCountinFrame >= 3);
            }
            finally
            {
                client.Dispose();
            }
        }

        // Online play, as the client: the host's new game starts the game here, its pause shows the
        // remote pause, and its leaving ends the game.
        [Fact]
        public void ClientFollowsTheHostsNewGamePauseAndEnd()
        {
            NetworkSession host = OtherCopyHosts(true);
            try
            {
                Select(Menu.LEVEL_MULTIPLAYER, Multiplayer.QUICK_MATCH);
                game.WaitFor(() => { host.Update(); return NetSession.IsClient() && host.AllGamers.Count == 2; }, 30);

                host.StartGame();
                Send(host, 0, NetGame.DATA_NEW_GAME, 0);
                // The host has loaded the level too.
                game.WaitFor(() =>
                {
                    host.Update();
                    Send(host, 0, NetGame.DATA_DONE_LOADING);
                    return GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING;
                }, 40);

                Send(host, 1);
                game.WaitFor(() => NetSession.remotePause && Game1.menu.curLev == Menu.LEVEL_REMOTE_PAUSE, 10);
                Send(host, 0);
                game.WaitFor(() => !NetSession.remotePause, 10);
            }
            finally
            {
                host.Dispose();
            }
            game.WaitFor(() => GameStateManager.gameState == GameStateManager.GAMESTATE_MENU && Game1.menu.curLev == Menu.LEVEL_MAIN
                && NetSession.state == NetSession.STATE_NONE, 20);
        }

        // Pickups, as the client: loot and weapons on the host show and vanish here, and what the
        // host confirms this game's hero picked up lands in its inventory, a pickup into a full
        // bag included.
        [Fact]
        public void ClientSeesTheHostsPickupsAndGetsWhatTheHostConfirms()
        {
            NetworkSession host = JoinAndPlay();
            try
            {
                Loot item = null;
                game.Do(() =>
                {
                    item = new Loot();
                    item.Init(new Vector3(900, 800, 0), Vector3.Zero, null, null, new MiscItem(6, 0), -1);
                });
                // The host's loot status (LootMgr.SendLootStatus): slot 5 holds the item, then nothing.
                Send(host, w => { w.Write(NetGame.DATA_LOOT_UPDATE); w.Write((byte)1); w.Write((byte)5); item.NetWrite(w); });
                Play(host, () => Game1.lootMgr.loot[5].exists && Game1.lootMgr.loot[5].miscItem?.def == 6);
                Send(host, 0, NetGame.DATA_LOOT_UPDATE, 0);
                Play(host, () => !Game1.lootMgr.loot.Any(l => l.exists));

                Player me = Game1.player.GetLocalPlayer(0);
                Send(host, w => { w.Write(NetGame.DATA_PICKUP_CONFIRMATION); w.Write((byte)1); item.NetWrite(w); });
                Play(host, () => me.inv.invLoot.Any(l => l.miscItem?.def == 6));

                // With the bag full, loot that stacks onto what the hero holds is asked of the host
                // too: the stack grows once, on the host's confirmation, not at the pickup.
                Func<int> stack = () => me.inv.invLoot.Where(l => l.miscItem?.def == 6).Sum(l => l.count);
                int held = 0;
                game.Do(() =>
                {
                    while (me.inv.HasSpace()) me.inv.AddItem(Game1.clothes.GetRandomClothes(ClothesEdit.clothes.Clothes.TYPE_HAT));
                    held = stack();
                    item.loc = Game1.gamerPlayerMap.GetLocalPlayerGamer(me).loc;
                });
                Send(host, w => { w.Write(NetGame.DATA_LOOT_UPDATE); w.Write((byte)1); w.Write((byte)5); item.NetWrite(w); });
                Play(host, () => Game1.lootMgr.loot[5].exists);
                PacketReader reader = new PacketReader();
                while (host.LocalGamers[0].IsDataAvailable) host.LocalGamers[0].ReceiveData(reader, out _);
                // The press counts once the hero, standing, has the loot as its pickup target.
                Play(host, () => me.pickup.pickup == 5);
                game.Press("space");
                bool asked = false;
                Play(host, () =>
                {
                    while (host.LocalGamers[0].IsDataAvailable)
                    {
                        host.LocalGamers[0].ReceiveData(reader, out _);
                        byte[] data = ((MemoryStream)reader.BaseStream).ToArray();
                        for (int i = 0; i + 1 < data.Length; i++)
                            asked |= data[i] == NetGame.DATA_PICKUP_REQUEST && data[i + 1] == 5;
                    }
                    return asked || stack() != held;
                });
                Assert.Equal(held, stack());
                Send(host, w => { w.Write(NetGame.DATA_LOOT_UPDATE); w.Write((byte)0); w.Write(NetGame.DATA_PICKUP_CONFIRMATION); w.Write((byte)1); item.NetWrite(w); });
                Play(host, () => stack() == held + 1 && !Game1.lootMgr.loot[5].exists);

                // The host's weapons on the ground (ParticleManager.WriteWeaponData): a hammer, then none.
                Send(host, w =>
                {
                    w.Write(NetGame.DATA_WEAPONS); w.Write((byte)1);
                    NetPacker.WriteSmallInt(w, 2); NetPacker.WriteVec3(w, new Vector3(1200, 900, 0)); NetPacker.WriteVec3(w, Vector3.Zero);
                    w.Write((sbyte)-1); NetPacker.WriteSmallFloat(w, 1f); w.Write(true); w.Write((sbyte)-1); w.Write((sbyte)10); w.Write((sbyte)0);
                });
                Func<int> hammers = () => Game1.pMan.particle.Count(p => p.exists && p.type == CharlieWin.particles.ParticleCatalog.WEAPON && p.flags == 2);
                Play(host, () => hammers() == 1 && !Game1.pMan.particle.Any(p => p.exists && p.type == CharlieWin.particles.ParticleCatalog.WEAPON && p.flags != 2));
                Send(host, 0, NetGame.DATA_WEAPONS, 0);
                Play(host, () => hammers() == 0);
            }
            finally
            {
                host.Dispose();
            }
        }

        // Pickups, as the host: what the client drops shows here, and what it asks to pick
        // up leaves the map and is confirmed to it.
        [Fact]
        public void HostTakesTheClientsDropAndConfirmsItsPickup()
        {
            NetworkSession client = HostAndPlay();
            try
            {
                Loot item = null;
                byte[] confirmed = null;
                game.Do(() =>
                {
                    item = new Loot();
                    item.Init(new Vector3(900, 800, 0), Vector3.Zero, null, null, new MiscItem(6, 0), -1);
                    PacketWriter w = new PacketWriter();
                    new Loot(item).NetWrite(w);
                    confirmed = ((MemoryStream)w.BaseStream).ToArray();
                });
                Send(client, w => { w.Write(NetGame.DATA_CLIENT_CREATE_LOOT); item.NetWrite(w); });
                int slot = -1;
                Play(client, () => (slot = Array.FindIndex(Game1.lootMgr.loot, l => l.exists && l.miscItem?.def == 6)) > -1);

                int hero = Game1.gamerPlayerMap.GetRemotePlayerGamer(client.LocalGamers[0].Id).ID;
                Send(client, 0, NetGame.DATA_PICKUP_REQUEST, (byte)slot);
                bool got = false;
                Play(client, () =>
                {
                    got = got || Received(client, (data, i) => i + 2 + confirmed.Length <= data.Length
                        && data[i] == NetGame.DATA_PICKUP_CONFIRMATION && data[i + 1] == hero && data.Skip(i + 2).Take(confirmed.Length).SequenceEqual(confirmed));
                    return got && !Game1.lootMgr.loot[slot].exists;
                });
            }
            finally
            {
                client.Dispose();
            }
        }

        // This game hosts a public game, the other copy joins it, its player picks a hero, and both
        // play.
        NetworkSession HostAndPlay()
        {
            Select(Menu.LEVEL_MULTIPLAYER_CUSTOM, MultiplayerCustom.CREATE_PUBLIC_MATCH);
            game.WaitFor(() => NetSession.IsHost() && Game1.menu.transMode == Menu.TRANS_NONE, 30);
            NetworkSession client = OtherCopyJoins();
            game.WaitFor(() => { client.Update(); return Game1.gamerPlayerMap.charID.Count(c => c.active && !c.local) == 1; }, 10);
            game.Press("space");
            game.Press("space");
            Send(client, 0, NetGame.DATA_PLAYER_UPDATE, Player.PLAYERSTATE_SELECTEDCHARACTER, 1, 0);
            Play(client, () => GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING);
            return client;
        }

        // Team-up, as the host: the client's ask to team up with this game's hero starts it for
        // both, though the hero is in the air when it comes.
        [Fact]
        public void HostTeamsUpWithTheClientWhoAsks()
        {
            NetworkSession client = HostAndPlay();
            try
            {
                CharlieWin.character.Character hero = Game1.gamerPlayerMap.GetPlayerGamer(Game1.player.GetMainPlayer());
                CharlieWin.character.Character other = Game1.gamerPlayerMap.GetRemotePlayerGamer(client.LocalGamers[0].Id);
                game.Press("space");
                game.WaitFor(() => hero.state == CharlieWin.character.Character.STATE_AIR, 5);
                Send(client, 0, NetGame.DATA_CLIENT_TEAMUP, (byte)hero.ID);
                Play(client, () => other.charTeamup.state != CharlieWin.character.CharTeamup.STATE_OFF);
                Assert.True(hero.charTeamup.host);
                Assert.NotEqual(CharlieWin.character.CharTeamup.STATE_OFF, hero.charTeamup.state);
            }
            finally
            {
                client.Dispose();
            }
        }

        // World map, as the host: the client's exit takes this game to the world map, and its init,
        // with the owner, reaches the client though the link drops what is not sent reliably.
        [Fact]
        public void HostTakesTheClientToTheWorldMapOverALossyLink()
        {
            NetworkSession client = HostAndPlay();
            try
            {
                int hero = Game1.gamerPlayerMap.GetRemotePlayerGamer(client.LocalGamers[0].Id).ID;
                client.SimulatedPacketLoss = 1;
                Send(client, 0, NetGame.DATA_TRANS_WORLD_MAP, (byte)hero);
                Play(client, () => Received(client, (data, i) => i + 1 < data.Length && data[i] == NetGame.DATA_WORLD_MAP_INIT && data[i + 1] == hero));
                Assert.Equal(Menu.LEVEL_WORLD_MAP, Game1.menu.curLev);
            }
            finally
            {
                client.Dispose();
            }
        }

        // Map change, as the client, and the score post online: the host's map change takes this game to the
        // same map, and the map's score post stops at the trial gate until the game is paid.
        [Fact]
        public void ClientFollowsTheHostsMapChangeAndPostsScoresOnlyWhenPaid()
        {
            lock (LeaderboardWriter.boards)
                LeaderboardWriter.boards.Clear();
            NetworkSession host = JoinAndPlay();
            try
            {
                foreach (string map in new[] { "street", "bar" })
                {
                    // TransitionMgr.HostSend; once this game has loaded the map's group, as the
                    // host waits for, HostSendOpenMap with the smashables it places (none).
                    Send(host, w => { w.Write(NetGame.DATA_TRANSITION); w.Write((byte)TransitionMgr.TRANS_BLACK_OUT); w.Write(map); NetPacker.WriteTinyFloat(w, 2); });
                    Play(host, () => !Game1.loadGroupCatalog.GetGroupChange(map) && !CharlieWin.loading.BackgroundTextureLoad.active);
                    Send(host, w =>
                    {
                        w.Write(NetGame.DATA_TRANSITION_OPEN_MAP); w.Write(map); w.Write(""); w.Write(false); w.Write((byte)TransitionMgr.TRANS_BLACK_OUT);
                        for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                            NetPacker.WriteSmallInt(w, -1);
                        w.Write((byte)255);
                    });
                    Play(host, () => Game1.map.GetMapName() == map && Game1.map.transMgr.trans == TransitionMgr.TRANS_NONE);
                    Assert.Equal(GameStateManager.GAMESTATE_PLAYING, GameStateManager.gameState);
                    Assert.Empty(Game1.sMan.smashable.Where(m => m.exists));
                    if (map == "street")
                    {
                        game.Wait(1);
                        Assert.Empty(LeaderboardWriter.boards);
                        game.Do(() => Guide.IsTrialMode = false);
                    }
                }
                game.WaitFor(() => LeaderboardWriter.boards.TryGetValue("BestScoreLifeTime", out var board) && board.Any(e => e.Gamer.Gamertag == Me.Gamertag), 10);
            }
            finally
            {
                host.Dispose();
                lock (LeaderboardWriter.boards)
                    LeaderboardWriter.boards.Clear();
            }
        }

        // World map, as the client: the host's exit takes this game to the world map, the host's pick
        // there into that map, and this game's player leaves the world map by its ditch dialog.
        [Fact]
        public void ClientFollowsTheWorldMapAndLeavesItByTheDitchDialog()
        {
            NetworkSession host = JoinAndPlay();
            try
            {
                Func<bool> onWorldMap = () => GameStateManager.gameState == GameStateManager.GAMESTATE_MENU
                    && Game1.menu.curLev == Menu.LEVEL_WORLD_MAP && Game1.menu.transMode == Menu.TRANS_NONE;
                // The host's exit: TransitionMgr.SendWorldMapTrans with its hero, and once it is
                // on the world map, its init with the owner; then its pick, GameWorldMap.SendData.
                Send(host, 0, NetGame.DATA_TRANS_WORLD_MAP, 0, NetGame.DATA_WORLD_MAP_INIT, 0);
                Play(host, onWorldMap);
                Assert.Equal(0, Game1.menu.owner);
                Send(host, w => { w.Write(NetGame.DATA_WORLD_MAP_SELECT_MAP); w.Write("street"); });
                Play(host, () => GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING && Game1.map.GetMapName() == "street");
                Assert.Equal("street", Game1.worldMap.latestMap);

                // This time the owner is -1, nobody's: everyone has control.
                Send(host, 0, NetGame.DATA_TRANS_WORLD_MAP, 0, NetGame.DATA_WORLD_MAP_INIT, 0xff);
                Play(host, onWorldMap);
                Assert.Equal(-1, Game1.menu.owner);
                game.Press("i");
                game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_DITCH_WORLD_MAP && Game1.menu.transMode == Menu.TRANS_NONE, 10);
                game.Press("space");
                game.WaitFor(() => { host.Update(); return NetSession.state == NetSession.STATE_NONE && host.AllGamers.Count == 1; }, 10);
            }
            finally
            {
                host.Dispose();
            }
        }

        // Invite: the stand-in's invite file; in play the game asks first, and the accepted invite
        // joins the inviting session.
        [Fact]
        public void AcceptedInviteJoinsTheInvitingSession()
        {
            string file = Path.Combine(Path.GetTempPath(), "charlie-invite-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("CHARLIE_NET_INVITE", file);
            NetworkSession host = null;
            try
            {
                // In play the game first asks whether to leave; Back keeps playing, and the
                // question does not come back.
                game.ToLocalGame();
                File.WriteAllText(file, "");
                game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_END_GAME_JOIN_INVITED && Game1.menu.transMode == Menu.TRANS_NONE, 10);
                game.Press("Escape");
                game.Wait(1);
                Assert.Equal(Menu.LEVEL_PAUSE, Game1.menu.curLev);
                game.Press("Escape");
                game.WaitFor(() => !GameStateManager.pause && GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING, 10);

                ToMain();
                host = OtherCopyHosts(false);
                File.WriteAllText(file, "");
                game.WaitFor(() => { host.Update(); return NetSession.IsClient() && host.AllGamers.Count == 2; }, 30);
                Assert.False(File.Exists(file));
                game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_CHAR_SELECT, 10);
                Assert.Equal(0, Game1.handlingInvite);
            }
            finally
            {
                host?.Dispose();
                Environment.SetEnvironmentVariable("CHARLIE_NET_INVITE", null);
                File.Delete(file);
            }
        }

        // Leaderboards: the boards read, filter and page; a trial posts nothing, a paid game posts.
        [Fact]
        public void LeaderboardsReadFilterPageAndPostOnlyWhenPaid()
        {
            LeaderBoard leader = Game1.leader;
            Func<bool> settled = () => leader.state != LeaderBoard.LeaderState.Reading && leader.state != LeaderBoard.LeaderState.ReadingFriends
                && leader.state != LeaderBoard.LeaderState.PagingDown && leader.state != LeaderBoard.LeaderState.PagingUp;
            // Boards hold what earlier tests' paid games posted on map entry.
            lock (LeaderboardWriter.boards)
                LeaderboardWriter.boards.Clear();
            try
            {
                Select(Menu.LEVEL_MAIN, Main.LEADERBOARDS);
                game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_LEADERBOARD && settled(), 10);
                Assert.Equal(LeaderBoard.LeaderState.NoFriends, leader.state);

                long[] none = new long[4];
                game.Do(() =>
                {
                    Game1.gamerPlayerMap.charID[0].Set(0, true);
                    leader.Write(0, new long[] { 500, 0, 0, 0 }, none, none, none, none);
                });
                Assert.NotEqual(LeaderBoard.LeaderState.Writing, leader.state);

                game.Do(() =>
                {
                    Guide.IsTrialMode = false;
                    leader.Write(0, new long[] { 500, 0, 0, 0 }, new long[] { 7, 0, 0, 0 }, none, none, none);
                });
                game.WaitFor(() => leader.state == LeaderBoard.LeaderState.WriteComplete, 10);

                // Fifteen more gamers on the damage board, so it takes two pages.
                for (int i = 0; i < 15; i++)
                    new LeaderboardWriter(new FriendGamer { Gamertag = "Rival" + i }).GetLeaderboard(LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, 0)).Rating = 1000 - i;

                Select(Menu.LEVEL_MAIN, Main.LEADERBOARDS);
                game.WaitFor(() => settled() && leader.state == LeaderBoard.LeaderState.Idle, 10);
                Assert.Equal(1, leader.entryCount);

                game.Do(() => leader.LeftFilter());
                game.WaitFor(settled, 10);
                Assert.Equal(LeaderBoard.FILTER_ALL, leader.filter);
                Assert.Equal(16, leader.totalEntries);
                Assert.Equal(10, leader.entryCount);
                Assert.Equal(1, leader.topRank);
                game.Do(() => leader.PageDown());
                game.WaitFor(settled, 10);
                Assert.Equal(11, leader.topRank);
                Assert.Equal(6, leader.entryCount);

                game.Do(() => leader.LeftFilter());
                game.WaitFor(settled, 10);
                Assert.Equal(LeaderBoard.FILTER_ME, leader.filter);
                Assert.Equal(Game1.menu.level[Menu.LEVEL_LEADERBOARD].selected, leader.entryCount - 1);

                // The hocking board has only this player's post.
                game.Do(() => leader.Right());
                game.WaitFor(settled, 10);
                Assert.Equal(LeaderBoard.LeaderState.Idle, leader.state);
                Assert.Equal(1, leader.totalEntries);
                game.Do(() => leader.Accept(0, 0));
                Assert.False(Game1.menu.messageMgr.GetActive());
            }
            finally
            {
                lock (LeaderboardWriter.boards)
                    LeaderboardWriter.boards.Clear();
                game.Do(() => Game1.gamerPlayerMap.Reset());
            }
        }

        // Achievements: play unlocks an achievement only when paid (a trial asks to unlock the game and
        // awards it once paid) and the save keeps it.
        [Fact]
        public void AchievementsUnlockOnlyWhenPaidAndStayInTheSave()
        {
            Player p = Game1.player.GetLocalPlayer(0);
            AchievementDef beer = p.achievements.achievement[15];
            game.Do(() =>
            {
                beer.unlocked = false;
                beer.Unlock(false);
                p.achievements.Update();
            });
            Assert.False(beer.unlocked);
            Assert.True(Game1.menu.messageMgr.GetActive());

            game.Do(() =>
            {
                Game1.menu.messageMgr.Kill();
                Guide.IsTrialMode = false;
                p.achievements.PushRetry();
            });
            Assert.True(beer.unlocked);

            MemoryStream save = new MemoryStream();
            game.Do(() => p.Write(new BinaryWriter(save), true));
            save.Position = 0;
            Player loaded = null;
            game.Do(() =>
            {
                loaded = new Player(0);
                loaded.Read(new BinaryReader(save));
            });
            Assert.True(loaded.achievements.achievement[15].unlocked);
            Assert.False(loaded.achievements.achievement[16].unlocked);
            game.Do(() => beer.unlocked = false);
        }

        // Presence follows the menus and the lobby; a sign-out in the lobby ends the
        // session and goes back to Press Start.
        [Fact]
        public void PresenceFollowsTheGameAndASignOutEndsTheSession()
        {
            game.Do(() => Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_MAIN));
            game.WaitFor(() => Game1.menu.transMode == Menu.TRANS_NONE, 10);
            Assert.Equal("Main Menu", Me.Presence.PresenceModeString);
            Select(Menu.LEVEL_MULTIPLAYER_CUSTOM, MultiplayerCustom.CREATE_PUBLIC_MATCH);
            game.WaitFor(() => NetSession.IsHost() && Game1.menu.transMode == Menu.TRANS_NONE, 30);
            Assert.Equal("In Lobby (Online)", Me.Presence.PresenceModeString);

            game.Wait(0.5);
            game.Do(() => Gamer.SignOut(Me));
            game.WaitFor(() => NetSession.state == NetSession.STATE_NONE && Game1.menu.curLev == Menu.LEVEL_PRESSSTART, 10);
            Assert.True(Game1.menu.messageMgr.GetActive());
        }

        // Achievements view: Main > Achievements shows the player's achievements in a message: how many are
        // unlocked of how many, and which, by number.
        [Fact]
        public void AchievementsViewShowsWhichAreUnlockedOfHowMany()
        {
            AchievementDef[] achievement = Game1.player.GetLocalPlayer(0).achievements.achievement;
            game.Do(() =>
            {
                foreach (AchievementDef a in achievement) a.unlocked = false;
                achievement[28].unlocked = true;
                Game1.menu.level[Menu.LEVEL_MAIN].selected = Main.ACHIEVEMENTS;
            });
            game.Press("space");
            game.WaitFor(() => Game1.menu.messageMgr.GetActive(), 5);
            IList shown = (IList)typeof(MessageMgr).GetField("messageList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game1.menu.messageMgr);
            Assert.Equal(new[] { "1 of 30 unlocked", "28" }, ((Msg)shown[0]).message.Select(l => l.ToString()));
            game.Do(() => achievement[28].unlocked = false);
        }
    }

    // The rules the achievements rest on.
    [Collection(RunningGameCollection.NAME)]
    public class AchievementRuleTests
    {
        public AchievementRuleTests(RunningGame game) { }

        [Fact]
        public void ProgressAchievementsWaitForTheirGoalAndTheSaveKeepsTheProgress()
        {
            Guide.IsTrialMode = false;
            try
            {
                PlayerAchievements a = new PlayerAchievements(null);
                AkimboMachetes akimbo = (AkimboMachetes)a.achievement[4];
                akimbo.killCount = 5;
                akimbo.Unlock(false);
                Assert.False(akimbo.unlocked);
                Teamup teamup = (Teamup)a.achievement[10];
                teamup.Host();
                Assert.False(teamup.unlocked);
                teamup.Join();
                Assert.True(teamup.unlocked);
                BurnElectrocuteMeltPoison kinds = (BurnElectrocuteMeltPoison)a.achievement[11];
                kinds.Burn(); kinds.Zap(); kinds.Melt(); kinds.Poison(); kinds.Explode();
                Assert.False(kinds.unlocked);
                ((CaptureSouls)a.achievement[7]).soulCount = 7;

                MemoryStream save = new MemoryStream();
                a.Write(new BinaryWriter(save));
                save.Position = 0;
                PlayerAchievements b = new PlayerAchievements(null);
                b.Read(new BinaryReader(save));
                Assert.Equal(save.Length, save.Position);
                Assert.Equal(5, ((AkimboMachetes)b.achievement[4]).killCount);
                Assert.True(b.achievement[10].unlocked);
                ((BurnElectrocuteMeltPoison)b.achievement[11]).Shatter();
                Assert.True(b.achievement[11].unlocked);
                b.achievement[7].Unlock(false);
                Assert.True(b.achievement[7].unlocked);

                // A remote player's copy never unlocks here.
                b.SetAsRemote();
                b.achievement[0].Unlock(true);
                Assert.False(b.achievement[0].unlocked);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }
    }
}
