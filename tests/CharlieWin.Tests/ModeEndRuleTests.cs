using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CharlieWin.chars.script;
using MonsterEdit.monsters;
using SmashEdit.smashables;
using SheetEdit.TextureSheet;
using WeaponEdit.weapons;
using xCharEdit.Character;
using Xunit;

namespace CharlieWin.Tests
{
    // Data the special modes need to reach their ends, as the game reads it from its folder.
    public class ModeEndRuleTests
    {
        static string Data(string path) => Path.Combine(AppContext.BaseDirectory, path);

        // HotelSmash ends when the TV, weapon 77, goes through the window: the catalog must hold it,
        // and every weapon's four cells must lie on the 256-cell weapons sheet the draw indexes.
        [Fact]
        public void TheThrownTvIsInTheWeaponCatalogAndOnItsSheet()
        {
            WeaponCatalog weapons = new WeaponCatalog();
            weapons.Read(Data("weapons/master.zwx"));
            Assert.True(weapons.catalog.Count > 77);
            Assert.All(weapons.catalog, w => Assert.InRange(w.idx + 3, 3, 255));
        }

        // The TV is a box, so the rock heroes HotelSmash hands the players must take boxes to lift
        // it; BurgerMake's ingredients go into a grinder prop.
        [Fact]
        public void TheRockHeroesLiftTheTvAndAGrinderTakesTheBurger()
        {
            WeaponCatalog weapons = new WeaponCatalog();
            weapons.Read(Data("weapons/master.zwx"));
            Assert.Equal(Weapon.TYPE_BOX, weapons.catalog[77].type);
            using (BinaryReader r = new BinaryReader(File.OpenRead(Data("monster/data/master.zmx"))))
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    MonsterDef m = new MonsterDef(r, new Dictionary<string, XTexture>());
                    Assert.True(!m.name.StartsWith("rock") || m.pickupCrate, m.name);
                }
            SmashCatalog smash = new SmashCatalog();
            smash.Read(Data("smashable/master.zsx"));
            Assert.Contains(smash.smash, d => d.liftable == SmashDef.LIFT_GRINDER);
        }

        // ChurchKiller's strike phase waits for the killer's rage2 to strike the scythe (its
        // timer restarts at each strike): rage2 takes the scythe up, strikes once and moves on.
        [Fact]
        public void ChurchKillersRageStrikesTheScytheOnceAndMovesOn()
        {
            CharDef def = new CharDef(Data("character/data/mortimer.zsx"), new Dictionary<string, XTexture>());
            def.Load();
            Animation rage = def.GetAnimationArray().First(a => a != null && a.name == "rage2");
            List<int> commands = rage.keyFrame.SelectMany(k => k.GetScriptCommandArray() ?? new ScriptCommand[0]).Where(c => c != null).Select(c => c.command).ToList();
            Assert.Contains(ScriptCommandParser.COMMAND_GRAB_SCYTHE, commands);
            Assert.Equal(1, commands.Count(c => c == ScriptCommandParser.COMMAND_STRIKE_SCYTHE));
            Assert.Equal(ScriptCommandParser.COMMAND_SETANIM, commands.Last());
        }

        // TepesCirceHurtSads ends only once Tepes is high above the camera's start, so his "sads"
        // must launch him.
        [Fact]
        public void TepesSadsLaunchesHimHigh()
        {
            CharDef tepes = new CharDef(Data("character/data/tepes.zsx"), new Dictionary<string, XTexture>());
            tepes.Load();
            Animation sads = tepes.GetAnimationArray().First(a => a != null && a.name == "sads");
            Assert.Contains(sads.keyFrame.Where(k => k != null && k.scriptCommand != null).SelectMany(k => k.scriptCommand),
                s => s != null && s.command == ScriptCommandParser.COMMAND_SETJUMP && s.iParam >= 4000);
        }
    }
}
