using System;
using System.Runtime.CompilerServices;
using CharlieWin.character;
using CharlieWin.particles;
using CharlieWin.smashable;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using xCharEdit.Character;
using Xunit;

namespace CharlieWin.Tests
{
    // The particle pool (ParticleManager) and the hits it deals (Hit particles -> HitManager).
    [Collection(GameStatics.NAME)]
    public class ParticleTests
    {
        public ParticleTests()
        {
            // What Game1.Initialize and LoadContent set up that particles and hits read.
            Rand.rand = new Random(1);
            Game1.frameTime = 1f / 32f;
            ParticleCatalog.Init();
            Game1.pMan = new ParticleManager();
            Game1.settings = new CharlieWin.settings.Settings();
            Game1.map = new CharlieWin.map.GameMap(new ContentManager(new GameServiceContainer()));
            Game1.map.gameCharHazard = new Character(16);
            Game1.character = new Character[16];
            for (int i = 0; i < Game1.character.Length; i++)
                Game1.character[i] = new Character(i);
            Game1.charDef = new[] { new CharDef("zombie", new[] { new Animation { name = "hit", keyFrame = new[] { new KeyFrame() } } }, new[] { new Frame() }) };
            // No smashables on this map (the real manager reads smashable/master.zsx).
            SmashManager smash = (SmashManager)RuntimeHelpers.GetUninitializedObject(typeof(SmashManager));
            smash.smashable = new Smashable[0];
            Game1.sMan = smash;
        }

        [Fact]
        public void SpawnedParticleMovesByItsTrajectoryUntilItsLifeRunsOut()
        {
            ParticleManager pMan = Game1.pMan;
            Assert.Equal(0, pMan.AddParticle(ParticleCatalog.RED_GLOW, new Vector3(10, 20, 30), new Vector3(96, -64, 0)));
            Assert.Equal(1, pMan.AddParticle(ParticleCatalog.RED_GLOW, Vector3.Zero, Vector3.Zero));

            pMan.UpdateParticles();
            Particle p = pMan.particle[0];
            Assert.Equal(new Vector3(13, 18, 30), p.loc);
            Assert.Equal(2, pMan.totalParticles);

            // A red glow lives 0.15 s: four 1/32 s steps leave it alive, the fifth ends it and
            // frees its slot.
            for (int i = 0; i < 3; i++)
                pMan.UpdateParticles();
            Assert.True(p.exists);
            pMan.UpdateParticles();
            Assert.False(p.exists);
            Assert.Equal(0, pMan.AddParticle(ParticleCatalog.RED_GLOW, Vector3.Zero, Vector3.Zero));

            // A full pool refuses a spawn rather than overwriting a live particle.
            for (int i = 0; i < pMan.particle.Length; i++)
                pMan.AddParticle(ParticleCatalog.RED_GLOW, Vector3.Zero, Vector3.Zero);
            Assert.Equal(-1, pMan.AddParticle(ParticleCatalog.RED_GLOW, Vector3.Zero, Vector3.Zero));
        }

        [Fact]
        public void HitParticleStrikesTheCharacterInReachAndNoneOutOfReach()
        {
            Character inReach = Monster(4, new Vector3(100, 500, 0));
            Character tooDeep = Monster(5, new Vector3(100, 550, 0));
            Character tooLow = Monster(6, new Vector3(100, 500, -300));
            Character ghostly = Monster(7, new Vector3(100, 500, 0));
            ghostly.ethereal = true;

            // Hazards' blows short of the reach, above the head, or nearer in depth strike nobody.
            foreach (Vector3 loc in new[] { new Vector3(30, 500, 50), new Vector3(100, 500, 260), new Vector3(100, 460, 50) })
                Game1.pMan.AddParticle(ParticleCatalog.HIT, loc, Vector3.Zero);
            Game1.pMan.UpdateParticles();
            Assert.All(new[] { inReach, tooDeep, tooLow, ghostly }, c => Assert.Equal(100f, c.hp));
            Assert.False(inReach.aggrod);

            // One moving right steps on its one update, strikes whoever it reaches, and is gone.
            int idx = Game1.pMan.AddParticle(ParticleCatalog.HIT, new Vector3(90, 505, 50), new Vector3(300, 0, 0));
            Game1.pMan.UpdateParticles();
            Assert.False(Game1.pMan.particle[idx].exists);
            Assert.True(inReach.hp < 100f);
            Assert.True(inReach.aggrod);
            Assert.Equal("hit", inReach.cAnim.animName);
            Assert.True(inReach.traj.X > 0f);
            Assert.All(new[] { tooDeep, tooLow, ghostly }, c => Assert.Equal(100f, c.hp));
        }

        static Character Monster(int id, Vector3 loc)
        {
            Character c = Game1.character[id];
            c.exists = true;
            c.team = Character.Team.BadGuys;
            c.controlIdx = -1;
            c.loc = loc;
            c.width = 40;
            c.height = 200;
            c.hp = c.mhp = 100f;
            return c;
        }
    }
}
