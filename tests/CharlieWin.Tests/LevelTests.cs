using System.Linq;
using System.Runtime.InteropServices;
using CharlieWin.character;
using CharlieWin.map.specialModes;
using CharlieWin.menu;
using CharlieWin.particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CharlieWin.Tests
{
    // A level plays: Main > Local game > character select opens hell, its wave
    // comes, and the hero's attack key takes hit points from an enemy until it dies.
    [Collection(RunningGameCollection.NAME)]
    public class LevelTests
    {
        readonly RunningGame game;
        public LevelTests(RunningGame game) { this.game = game; }

        [Fact]
        public void LocalGameOpensHellAndTheHerosAttacksKillAnEnemy()
        {
            game.ToMainMenu();
            game.ToLocalGame();
            Assert.Equal("hell", Game1.map.GetMapName());
            Character hero = Game1.character[0];

            // The imp/ogre wave comes after the fall into hell.
            Character foe = null;
            game.WaitFor(() => (foe = Foes().OrderBy(c => c.mhp).FirstOrDefault()) != null, 60);
            float startHP = foe.hp;
            for (int i = 0; i < 60 && foe.exists && foe.hp > 0; i++)
            {
                game.Do(() =>
                {
                    foe.loc = hero.loc + new Vector3(hero.face == Character.FACE_RIGHT ? 90 : -90, 0, 0);
                    foe.traj = Vector3.Zero;
                });
                game.Press("u");
            }
            Assert.True(foe.hp <= 0, "the enemy kept " + foe.hp + " of " + startHP + " hp");
            Assert.Equal(hero.ID, foe.lastHitBy);

            game.ToMainMenu();
        }

        // Party wipe: the whole party beaten on the street ends in the world map, where the
        // accept key opens the marked node's level.
        [Fact]
        public void APartyWipeEndsInTheWorldMapWhoseNodeOpensItsLevel()
        {
            game.ToMainMenu();
            game.ToLocalGame();
            // Hell holds the heroes' hit points; the street's wave does not.
            game.WaitFor(() => Game1.map.specialModeMgr.mode != SpecialModeCatalog.MODE_HELLIN, 30);
            game.Do(() => Game1.map.transMgr.DoBlackTrans("street", true, 2));
            game.WaitFor(() => Game1.map.GetMapName() == "street" && Game1.map.transMgr.trans == 0 && Foes().Length > 0, 30);
            game.Do(() => Game1.character[0].hp = 1);
            game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_WORLD_MAP && GameStateManager.gameState == GameStateManager.GAMESTATE_MENU
                && Game1.menu.transMode == Menu.TRANS_NONE, 90);

            game.Wait(1);
            game.Press("space");
            game.WaitFor(() => GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING, 30);
            Assert.Equal(Game1.worldMap.latestMap, Game1.map.GetMapName());

            game.ToMainMenu();
        }

        // Spells: RT with X casts the hero's starting spell. Charlie's (VoxSmoke) has only a
        // ContinuousMagic, which its smoke (the catalog's last particle, TOTAL_PARTICLES) comes from.
        [Fact]
        public void RTWithXCastsTheStartingSpellWhoseSmokeShows()
        {
            game.ToMainMenu();
            game.ToLocalGame();
            Character hero = Game1.character[0];
            // The fall into hell and the reveal after it hold the keys.
            game.WaitFor(() => Game1.map.specialModeMgr.mode != SpecialModeCatalog.MODE_HELLIN
                && Game1.map.specialModeMgr.GetSpecialCharMove(hero.ID) == 0 && hero.cAnim.animName == "idle", 60);
            game.Do(() => Game1.gamerPlayerMap.GetPlayer(hero).magic.coolDown[hero.stats.specialSlot[0]] = 0);
            game.Press("r+u");
            game.WaitFor(() => Game1.pMan.particle.Any(p => p.exists && p.type == ParticleCatalog.TOTAL_PARTICLES), 5);

            game.ToMainMenu();
        }

        // Revive: a second local hero knocked down beside the first; the grab key starts the
        // paddles, the stick waggles the cue asks for lead to the click step, and each click of
        // both sticks (Z then X) gives a shock; the third stands the hero up again.
        [Fact]
        public void EachClickOfBothSticksShocksADownedAllyAndTheThirdRevivesIt()
        {
            game.ToMainMenu();
            game.ToLocalGame();
            game.WaitFor(() => Game1.map.specialModeMgr.mode != SpecialModeCatalog.MODE_HELLIN && Foes().Length > 0, 60);
            // The second hero's pad: two virtual pads made through SDL, the first taken away again,
            // so the keyboard stays the first player's and the pad is the second's.
            game.Do(() => { SDL_JoystickAttachVirtual(1, 6, 15, 0); SDL_JoystickAttachVirtual(1, 6, 15, 0); });
            game.WaitFor(() => GamePad.GetState(PlayerIndex.Two).IsConnected, 5);
            game.Do(() => SDL_JoystickDetachVirtual(0));
            game.WaitFor(() => !GamePad.GetState(PlayerIndex.One).IsConnected, 5);
            Player p1 = Game1.player.GetLocalPlayer(1);
            game.Do(() => { Game1.map.specialModeMgr.Kill(); p1.keyA = true; Game1.player.InGameCharSelectUpdate(); });
            game.Do(() => { p1.keyA = true; Game1.player.InGameCharSelectUpdate(); });
            Character hero = Game1.character[0];
            Character ally = Game1.character.Take(Character.PLAYER_MAX).Single(c => c.exists && c != hero);
            CharDefib defib = hero.charDefib;
            game.WaitFor(() => ally.state == Character.STATE_GROUND && ally.cAnim.animName == "idle", 10);
            game.Do(() =>
            {
                foreach (Character c in Foes()) c.exists = false;
                ally.hp = -1;
                ally.cAnim.SetAnimation("hitland", true);
                hero.loc = ally.loc;
            });
            game.WaitFor(() => ally.dyingFrame > 0, 5);
            for (int i = 0; i < 10 && !defib.active; i++)
                game.Press("e");

            for (int shock = 1; shock <= 3; shock++)
            {
                while (defib.active && defib.drawGoalCue != CharDefib.DRAW_CUE_CLICK)
                    RunningGame.Hold(defib.drawGoalCue == CharDefib.DRAW_CUE_LEFT ? "s+i" : "w+k", 600);
                game.Press("z+x");
                Assert.Equal(shock, defib.defibCount);
            }
            Assert.True(ally.hp > 0, "the revived hero has " + ally.hp + " hp");
            // The revive's achievement asks a trial player to buy the game, which pauses play.
            game.ToLocalGame();
            game.WaitFor(() => ally.dyingFrame <= 0 && ally.cAnim.animName == "idle", 10);

            game.Do(() => { p1.DropOut(); SDL_JoystickDetachVirtual(0); });
            game.ToMainMenu();
        }

        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickDetachVirtual(int deviceIndex);

        static Character[] Foes() => Game1.character.Skip(Character.PLAYER_MAX)
            .Where(c => c.exists && c.hp > 0 && c.team == Character.Team.BadGuys).ToArray();

        // Grab: the grab key beside an enemy holds it, the attack key strikes it in the hold and
        // the heavy key throws it, from the start of play in hell.
        [Fact]
        public void TheGrabKeyHoldsAnEnemyThatTheAttackKeyHitsAndTheHeavyKeyThrows()
        {
            game.ToMainMenu();
            game.ToLocalGame();
            game.WaitFor(() => Game1.map.specialModeMgr.mode != SpecialModeCatalog.MODE_HELLIN && Foes().Length > 0, 60);
            Character hero = Game1.character[0];
            Character foe = Foes()[0];
            // The other enemies go, so no hit of theirs breaks the hold.
            game.Do(() => { foreach (Character c in Foes()) c.exists = c == foe; });
            for (int i = 0; i < 10 && hero.grabbing != foe.ID; i++)
            {
                game.Do(() => { foe.loc = hero.loc + new Vector3(hero.face == Character.FACE_RIGHT ? 90 : -90, 0, 0); foe.traj = Vector3.Zero; });
                game.Press("e");
            }
            Assert.Equal(foe.ID, hero.grabbing);
            float held = foe.hp;
            game.Press("u");
            Assert.True(foe.hp < held && hero.grabbing == foe.ID, "the hold's attack left " + foe.hp + " of " + held + " hp, holding " + hero.grabbing);
            game.Press("o");
            game.WaitFor(() => foe.grabbedBy == -1 && foe.state == Character.STATE_GROUND, 5);
            Assert.True(System.Math.Abs(foe.loc.X - hero.loc.X) > 300, "the thrown enemy landed " + (foe.loc.X - hero.loc.X) + " from the hero");

            game.ToMainMenu();
        }
    }
}
