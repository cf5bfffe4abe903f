/*
 * Drives the running game end to end, through the shared fixture, to check follower drops, levels
 * and stat spending, skill unlocks and mail, the camera hotspot, world map routes, the round
 * tally, the wipe-out return and home props. Each test calls InPlay to reach a local game with no
 * leftover screens and moves maps with OpenMap. It changes state through game.Do, which runs
 * between frames on the game thread, then polls for the result with WaitFor. Private fields and
 * methods are reached by reflection through Field and Call. All tests share one game and one
 * player, so they close their phone apps and the rules test restores what it changed.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading;
using CharlieWin.character;
using CharlieWin.loot.miscItems;
using CharlieWin.map;
using CharlieWin.map.specialModes.mode;
using CharlieWin.menu;
using CharlieWin.menu.levels;
using CharlieWin.player.squiddlus;
using Microsoft.Xna.Framework;
using WorldMapEdit.map;
using Xunit;
using static CharlieWin.Tests.RunningGame;

namespace CharlieWin.Tests
{
    // The phone, progression and the world map: a local game is started from
    // the main menu; phone apps are opened with their keys (1 phone, 2 level-up, 3 email, 4 camera)
    // in the bar, where no enemy blocks them, and the world map through Pause.
    [Collection(RunningGameCollection.NAME)]
    public class ProgressionJobTests
    {
        /// <summary>
        /// xUnit injects the one RunningGame of the collection, so every test drives the same
        /// process and sees what earlier tests left behind.
        /// </summary>
        readonly RunningGame game;
        public ProgressionJobTests(RunningGame game) { this.game = game; }

        /// <summary>
        /// Slot 0 of the character array is the keyboard player's hero; both properties are read on
        /// each use, so a hero recreated by ToLocalGame is picked up.
        /// </summary>
        static Character Hero => Game1.character[0];
        static Player P => Game1.gamerPlayerMap.GetPlayer(Game1.character[0]);

        [Fact]
        public void KillsDropFollowersAndThePhoneShowsThemWithPosts()
        {
            InPlay();
            game.OpenMap("street", true);
            int enemy = -1;
            // The lambda stores the index it found, so the loop ends holding a live enemy slot, or
            // times out after 20 s.
            game.WaitFor(() => (enemy = Enemy()) > -1, 20);
            int followers = P.squiddlus.followers;
            game.Do(() => Game1.character[enemy].charUpdate.KillMe(false));
            // The follower pickup waits up to 5 s before it counts.
            game.WaitFor(() => P.squiddlus.followers > followers, 10);

            game.OpenMap("bar", false);
            game.Press("1");
            game.WaitFor(() => P.squiddlus.active, 5);
            // The private squips list is read by reflection; a non-empty list shows the phone
            // built posts for the new followers.
            Assert.NotEmpty((IList)Field(P.squiddlus, "squips"));
            Close(() => P.squiddlus.active);
        }

        [Fact]
        public void ALevelGivesPointsThatTheLevelUpMenuSpendsOnStats()
        {
            InPlay();
            game.OpenMap("bar", false);
            int level = 0, points = 0;
            game.Do(() =>
            {
                level = P.squiddlus.level;
                points = P.levUp.points;
                P.levUp.skillPoints = 0;
                // The count passed is the gap between the current followers and
                // GetLevelFollowerCount(level - 1), so followers land exactly on that threshold
                // and the level rises by one.
                P.squiddlus.AddFollower(Hero, false, P.squiddlus.GetLevelFollowerCount(level - 1) - P.squiddlus.followers);
            });
            Assert.Equal(level + 1, P.squiddlus.level);
            // Each level grants 5 stat points, as the rules test below also checks.
            Assert.Equal(points + 5, P.levUp.points);

            game.Press("2");
            game.WaitFor(() => P.levUp.active, 5);
            // A skill point, if the level gave one, is offered first.
            if ((bool)Field(P.levUp, "skillUnlockMode"))
            {
                game.Press("space");
                game.WaitFor(() => !(bool)Field(P.levUp, "skillUnlockMode"), 5);
            }
            // The cursor is read before the press so the test knows which stat the press raises.
            int cursor = (int)Field(P.levUp, "cursor");
            int stat = Hero.stats.stat[cursor];
            game.Press("space");
            // Spending one point takes the total from points + 5 to points + 4.
            game.WaitFor(() => P.levUp.points == points + 4, 5);
            // A point raises the stat by 2 but not past the cap: a stat one below GetLevdStatMax()
            // ends at the cap, not one over it.
            Assert.Equal(Math.Min(stat + 2, Hero.stats.GetLevdStatMax()), Hero.stats.stat[cursor]);
            Close(() => P.levUp.active);
        }

        [Fact]
        public void ASkillPointBuysAnUnlockWhoseMailArrivesAndCanBeRead()
        {
            InPlay();
            game.OpenMap("bar", false);
            int option = -1;
            // Giving a skill point directly makes the level-up menu open in unlock mode.
            game.Do(() => P.levUp.skillPoints = 1);
            game.Press("2");
            game.WaitFor(() => P.levUp.active && (bool)Field(P.levUp, "skillUnlockMode"), 5);
            // unlockOption maps a cursor position to an index in the unlock array, so option is
            // the unlock the press will buy.
            game.Do(() => option = ((int[])Field(P.levUp, "unlockOption"))[(int)Field(P.levUp, "cursor")]);
            game.Press("space");
            game.WaitFor(() => P.levUp.skillPoints == 0, 5);
            Assert.True(P.levUp.unlock[option]);
            game.WaitFor(() => !(bool)Field(P.levUp, "skillUnlockMode"), 5);
            Close(() => P.levUp.active);

            // A tutorial mail, as the game sends them, lands on top unread.
            int mail = 0;
            game.Do(() =>
            {
                // Takes the lowest ID from 0 to 39 that no held mail has, so the new mail can be
                // told apart; First throws if all 40 are taken.
                mail = Enumerable.Range(0, 40).First(i => !Mails().Cast<object>().Any(m => (int)Field(m, "ID") == i));
                P.email.AddEmail(mail);
            });
            Assert.True(P.email.unread);
            game.Press("3");
            game.WaitFor(() => P.email.active, 5);
            // Opening the email app clears the unread mark.
            Assert.False(P.email.unread);
            // The cursor is set to 0, the top mail, through the reflection setter.
            game.Do(() => Field(P.email, "cursor", 0));
            game.Press("space");
            game.WaitFor(() => (bool)Field(P.email, "readMode"), 5);
            // The new mail sits at index 0, ahead of older ones.
            Assert.Equal(mail, (int)Field(Mails()[0], "ID"));
            Assert.True((bool)Field(Mails()[0], "read"));
            game.Press("e");
            game.WaitFor(() => !(bool)Field(P.email, "readMode"), 5);
            Close(() => P.email.active);
        }

        [Fact]
        public void TheCameraPhoneSnapsTheBarsHotspotForCash()
        {
            InPlay();
            game.OpenMap("bar", true);
            CamSpot.CamSpotStruct spot = default;
            game.Do(() =>
            {
                spot = CamSpot.camSpot.Single();
                // The flag key is the playthrough prefix plus the spot's string; removing it lets
                // this spot pay out again.
                P.flags.Remove(GameStateManager.playthroughStr[GameStateManager.playthrough] + spot.str);
                // Puts the hero on the hotspot, at depth 0, so it is near the viewfinder's start.
                Hero.loc = new Vector3(spot.loc, 0);
            });
            game.Wait(2);
            float cash = P.cash;
            game.Press("4");
            game.WaitFor(() => P.camPhone.active && P.camPhone.alpha >= 1, 5);
            game.Wait(1);
            // Aims the viewfinder with short taps of the move keys until it is over the spot.
            Vector2 aim = Vector2.Zero;
            // At most 30 taps; the assert after the loop reports the remaining offset if they were
            // not enough.
            for (int i = 0; i < 30; i++)
            {
                // shootVec is turned into map coordinates at the first canned depth and the spot
                // is subtracted, so aim is how far the viewfinder is from the spot.
                game.Do(() => aim = MapEdit.ScrollManager.GetRealLoc((Vector2)Field(P.camPhone, "shootVec"), MapEdit.ScrollManager.cannedDepth[0]) - spot.loc);
                if (Math.Abs(aim.X) < 60 && Math.Abs(aim.Y) < 60) break;
                // X is corrected before Y: with aim (-100, 30) the tap is "d", and once X is
                // within 60 a positive Y taps "w".
                Tap(Math.Abs(aim.X) >= 60 ? (aim.X > 0 ? "a" : "d") : (aim.Y > 0 ? "w" : "s"));
            }
            Assert.True(Math.Abs(aim.X) < 60 && Math.Abs(aim.Y) < 60, "aim off by " + aim);
            game.Press("space");
            // Either the cash-success mode or the set flag ends the wait; the flag is then checked
            // on its own.
            game.WaitFor(() => (int)Field(P.camPhone, "mode") == PlayerCamPhone.MODE_SUCCESS_CASH || P.GetFlag(spot.str), 5);
            Assert.True(P.GetFlag(spot.str));
            game.WaitFor(() => P.cash > cash, 5);
            Close(() => P.camPhone.active);
        }

        [Fact]
        public void TheWorldMapOpensFromPauseShowsClearedRoutesAndEntersAStage()
        {
            InPlay();
            game.OpenMap("hell", false);
            // SetClear marks the open map, hell, as cleared before the party moves on.
            game.Do(() => Game1.map.SetClear());
            game.OpenMap("street", false);
            game.Do(() =>
            {
                Game1.map.SetClear();
                // Bar is dropped from the completed maps under the playthrough prefix so its node
                // stays hidden.
                P.completedMaps.Remove(GameStateManager.playthroughStr[GameStateManager.playthrough] + "bar");
            });

            game.Press("Return");
            game.WaitFor(() => GameStateManager.pause && Game1.menu.curLev == Menu.LEVEL_PAUSE && Game1.menu.transMode == Menu.TRANS_NONE, 5);
            // The menu selection is set directly rather than by moving through the list.
            game.Do(() => Game1.menu.level[Menu.LEVEL_PAUSE].selected = Pause.EXIT_TO_WORLD_MAP);
            game.Press("space");
            game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_EXIT_TO_WORLD_MAP && Game1.menu.transMode == Menu.TRANS_NONE, 5);
            game.Do(() => Game1.menu.level[Menu.LEVEL_EXIT_TO_WORLD_MAP].selected = ExitToWorldMap.YES);
            game.Press("space");
            game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_WORLD_MAP && Game1.menu.transMode == Menu.TRANS_NONE, 20);

            // hell and street are cleared, bar is not: only the hell-street route shows.
            Assert.True(Node("hell").visible && Node("street").visible);
            Assert.False(Node("bar").visible);
            Assert.Equal("street", Game1.worldMap.latestMap);
            // Street has no shown route in the "d" direction, so the character stays on the street
            // node.
            game.Press("d");
            game.Wait(1);
            Assert.Equal(NodeIdx("street"), WorldChar("node"));
            // Holding "a" walks the shown route to hell; state 0 is taken as having arrived.
            Hold("a", 400);
            game.WaitFor(() => WorldChar("node") == NodeIdx("hell") && WorldChar("state") == 0, 5);

            game.Press("space");
            game.WaitFor(() => GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING && Game1.map.transMgr.trans == 0
                && Game1.map.GetMapName() == "hell", 30);
        }

        [Fact]
        public void TheTallyCountsTheRoundAndAWipeOutIsObliteratedBackToTheWorldMap()
        {
            InPlay();
            game.OpenMap("bar", false);
            game.Do(() =>
            {
                // The tally is reset and then given exactly 3 cash and 7 followers, so the shown
                // totals can be compared with those numbers.
                P.postScreen.Reset();
                Game1.player.GetLocalPlayer(0).AddCash(3);
                P.squiddlus.AddFollower(Hero, false, 7);
                Game1.map.postScreen.Init(PostScreen.MODE_POST);
            });
            game.WaitFor(() => P.postScreen.complete, 20);
            Assert.Equal(7, P.postScreen.displayFollowers);
            // The cash is compared to within one decimal place.
            Assert.Equal(3f, P.postScreen.displayCash, 1);
            // The tally is closed by hand so the next map change is not held up by it.
            game.Do(() => Game1.map.postScreen.active = false);

            game.OpenMap("street", true);
            // A hero who has just walked in may not take hits yet.
            for (int i = 0; i < 20 && Hero.hp > 0; i++)
            {
                // Damage of 100 times max HP is sure to take hp to zero or below once hits land.
                game.Do(() => Hero.Damage(Hero.GetMaxHP() * 100, Hero, 0));
                game.Wait(0.5);
            }
            game.WaitFor(() => Game1.map.postScreen.mode == PostScreen.MODE_OBLITERATED, 60);
            game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_WORLD_MAP && GameStateManager.gameState == GameStateManager.GAMESTATE_MENU
                && Game1.menu.transMode == Menu.TRANS_NONE, 30);
            // After the obliteration the hero comes back to the world map with hp above zero.
            Assert.True(Hero.hp > 0);
            game.Press("space");
            game.WaitFor(() => GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING && Game1.map.transMgr.trans == 0, 30);
        }

        [Fact]
        public void APropPlacedAtHomeIsThereOnReturnAndTipsWaitForNoEnemies()
        {
            InPlay();
            game.OpenMap("home1", true);
            Vector3 at = Vector3.Zero;
            game.Do(() =>
            {
                // home1 is home number 0.
                Assert.Equal(0, Game1.map.specialModeMgr.GetHome());
                at = Hero.loc;
                // A prop item is made and used through its catalog definition, as using it from
                // the inventory would.
                MiscItem prop = new MiscItem(MiscItemCatalog.MISC_ITEM_BREAKDOWN, 0);
                MiscItemCatalog.itemDef[prop.def].Use(Hero, P, prop);
            });
            game.OpenMap("bar", false);
            game.OpenMap("home1", false);
            // After a trip to bar and back, a smashable still exists within 3 units in X of where
            // the hero stood when placing it.
            Assert.Contains(Game1.sMan.smashable, s => s.exists && Math.Abs(s.loc.X - at.X) < 3);

            // The level-up tip waits for 1 s with no enemy around.
            game.OpenMap("bar", false);
            game.Do(() => { P.tut.LevUpClick(); P.tut.ShowLevUp(); });
            // levUpVisFrame above zero shows the tip has begun to appear.
            game.WaitFor(() => (float)Field(P.tut, "levUpVisFrame") > 0, 5);
            game.Do(() => P.tut.LevUpClick());
        }

        // Rules the jobs rest on: levels from followers, one level per pickup with 5 points and a
        // skill point at the listed levels, the stat cap, the playthrough gates and route unlocking.
        [Fact]
        public void LevelPointCapPlaythroughAndRouteRules()
        {
            InPlay();
            game.OpenMap("bar", false);
            game.Do(() =>
            {
                PlayerSquiddlus s = P.squiddlus;
                // The stats, followers and points are saved here and restored at the end, since
                // later tests share this player.
                int[] saved = (int[])Hero.stats.stat.Clone();
                int followers = s.followers, points = P.levUp.points, skill = P.levUp.skillPoints;

                s.followers = 0; s.UpdateLevel();
                Assert.Equal(1, s.level);
                // levelUp[n - 2] followers reach level n: levelUp[0] gives level 2 and levelUp[74]
                // gives 75.
                s.followers = CharStats.levelUp[0]; s.UpdateLevel();
                Assert.Equal(2, s.level);
                s.followers = CharStats.levelUp[74]; s.UpdateLevel();
                Assert.Equal(75, s.level);

                // A large gain still climbs one level at a time; level 2 (stomp) gives a skill
                // point, level 3 does not.
                s.followers = 0; s.UpdateLevel();
                P.levUp.points = P.levUp.skillPoints = 0;
                // levelUp[5] followers would be enough for level 7, yet the single call only
                // reaches level 2.
                s.AddFollower(Hero, false, CharStats.levelUp[5]);
                Assert.Equal(2, s.level);
                Assert.Equal(5, P.levUp.points);
                Assert.Equal(1, P.levUp.skillPoints);
                // Adding zero followers still moves up one more level, because the count is
                // already past the next threshold.
                s.AddFollower(Hero, false, 0);
                Assert.Equal(3, s.level);
                Assert.Equal(1, P.levUp.skillPoints);

                // Stat points only count while a stat is below level * 5.
                for (int i = 0; i < 4; i++) Hero.stats.stat[i] = CharStats.GetLevdStatMax(s.level);
                Assert.False((bool)Call(P.levUp, "GetCanPoints", Hero));
                // One stat just under the cap makes points spendable again.
                Hero.stats.stat[2]--;
                Assert.True((bool)Call(P.levUp, "GetCanPoints", Hero));

                // Nightmare opens after a win on Normal, Blightmare after one on Nightmare.
                Assert.True(Game1.player.GetPlaythroughAvailable(0));
                P.flags.RemoveAll(f => f.EndsWith("***wongame***"));
                Assert.False(Game1.player.GetPlaythroughAvailable(1));
                P.flags.Add(GameStateManager.playthroughStr[0] + "***wongame***");
                Assert.True(Game1.player.GetPlaythroughAvailable(1));
                Assert.False(Game1.player.GetPlaythroughAvailable(2));
                P.flags.RemoveAll(f => f.EndsWith("***wongame***"));

                // A route shows once both of its ends are cleared.
                var maps = P.completedMaps.ToList();
                P.completedMaps.Clear();
                // With only street cleared, no route has both ends cleared, so its node stays
                // hidden.
                P.SetCompletedMap("street");
                Call(Game1.worldMap, "UpdateVisitableNodes");
                Assert.False(Node("street").visible);
                P.SetCompletedMap("bar");
                Call(Game1.worldMap, "UpdateVisitableNodes");
                Assert.True(Node("street").visible && Node("bar").visible);
                Assert.False(Node("hell").visible);
                // The world map is not usable until hell is also cleared.
                Assert.False(Game1.worldMap.GetCanWorldMap());
                P.SetCompletedMap("hell");
                Assert.True(Game1.worldMap.GetCanWorldMap());
                P.completedMaps.Clear(); P.completedMaps.AddRange(maps);

                s.followers = followers; s.UpdateLevel();
                P.levUp.points = points; P.levUp.skillPoints = skill;
                saved.CopyTo(Hero.stats.stat, 0);
            });
        }

        // Tally: street's quest ends, once both waves are beaten, with the tally of the kills and
        // the followers they dropped; the script marks street clear only after it. Foes die as in
        // play: the wave stops counting one as it starts dying, its body goes (and its kill counts)
        // a second later, its followers come up to five seconds after that.
        [Fact]
        public void ClearingStreetShowsTheTallyThenMarksItClear()
        {
            InPlay();
            game.OpenMap("street", true);
            int kills = 0, followers = 0;
            // Street is removed from the clear list so CheckClear can only turn true when the
            // script marks it again.
            game.Do(() => { Game1.map.clearList.Remove("street"); P.postScreen.Reset(); followers = P.squiddlus.followers; });
            // Up to 120 rounds half a second apart, about a minute, for the waves to appear and be
            // killed.
            for (int i = 0; i < 120 && !Game1.map.postScreen.active; i++)
            {
                game.Do(() =>
                {
                    Hero.hp = Hero.GetMaxHP();
                    // While the map waits for the hero at the right, the hero is placed at X 3400.
                    if (Game1.map.waitingForRightX) Hero.loc.X = 3400;
                    // Each enemy found is set to hp -1, which takes it out of Enemy's hp > 0 test,
                    // so the loop ends and each foe is counted once.
                    for (int e; (e = Enemy()) > -1; kills++)
                    {
                        // lastHitBy credits the kill to the hero.
                        Game1.character[e].lastHitBy = Hero.ID;
                        Game1.character[e].hp = -1;
                        Game1.character[e].dyingFrame = 1;
                    }
                });
                game.Wait(0.5);
            }
            Assert.True(Game1.map.postScreen.active && Game1.map.postScreen.mode == PostScreen.MODE_POST, "the tally did not start");
            // While the tally is up, street is not yet clear.
            Assert.False(Game1.map.CheckClear());
            game.WaitFor(() => P.postScreen.complete, 20);
            Assert.Equal(kills, P.postScreen.displayKills);
            // The followers shown are exactly those gained since the start of the test.
            Assert.Equal(P.squiddlus.followers - followers, P.postScreen.displayFollowers);
            game.WaitFor(() => Game1.map.CheckClear(), 20);
            Assert.False(Game1.map.postScreen.active);
        }

        static int Enemy()
        {
            // The search starts at slot 4, so the first four character slots are never returned.
            for (int i = 4; i < Game1.character.Length; i++)
                if (Game1.character[i].exists && Game1.character[i].team == Character.Team.BadGuys && Game1.character[i].hp > 0)
                    return i;
            return -1;
        }

        static IList Mails() => (IList)Field(P.email, "emails");

        static int NodeIdx(string map)
        {
            // World map nodes are the non-null segments of layer 1; FindIndex gives -1 when no
            // node has that map.
            var segs = Game1.worldMap.worldMap.layer[1].seg;
            return Array.FindIndex(segs, s => s != null && ((WorldMapNode)s).map == map);
        }

        static WorldMapNode Node(string map) => (WorldMapNode)Game1.worldMap.worldMap.layer[1].seg[NodeIdx(map)];

        /// <summary>
        /// Reads an int field of the first world map character, gameWorldChar[0], by reflection.
        /// </summary>
        static int WorldChar(string field) => (int)Field(((Array)Field(Game1.worldMap, "gameWorldChar")).GetValue(0), field);

        /// <summary>
        /// Instance members of any visibility; static fields are not found with these flags.
        /// </summary>
        const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// GetField returns null for an unknown name, so a wrong name fails with a
        /// NullReferenceException.
        /// </summary>
        static object Field(object o, string name) => o.GetType().GetField(name, ALL).GetValue(o);

        static void Field(object o, string name, object value) => o.GetType().GetField(name, ALL).SetValue(o, value);

        /// <summary>
        /// A 60 ms hold is shorter than Press's 200 ms, so each tap moves the viewfinder a small
        /// step.
        /// </summary>
        static void Tap(string key)
        {
            Hold(key, 60);
            Thread.Sleep(300);
        }

        // In a local game with no message, pause, post screen or phone app left over.
        void InPlay()
        {
            // A game already in play is kept, so state from earlier tests carries over apart from
            // what is reset below.
            game.ToLocalGame();
            game.Do(() =>
            {
                Game1.map.postScreen.active = false;
                // The inventory and every phone app are closed, and hp is refilled, so the test
                // starts from play.
                P.inv.active = P.squiddlus.active = P.levUp.active = P.email.active = P.camPhone.active = false;
                Hero.hp = Hero.GetMaxHP();
            });
        }

        // B closes a phone app (its own key moves the cursor while one is open).
        void Close(Func<bool> open)
        {
            // Up to three presses of "e", half a second apart, stopping as soon as the app reports
            // closed.
            for (int i = 0; i < 3 && open(); i++)
            {
                game.Press("e");
                game.Wait(0.5);
            }
            Assert.False(open());
        }
    }
}
