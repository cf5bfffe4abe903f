/*
 * Drops a group of monsters through breaking glass. SetStuff stores the monster type, a center
 * point and a quiet flag. Update then advances frame, plays glass sounds and shards at 1 and 3
 * unless quiet, spawns monsters between 1 and 3, and calls Kill once frame passes 4.
 */
using Microsoft.Xna.Framework;
using CharlieWin.sfx;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode {
	public class SWATDrop : SpecialMode {
		public string monsterType;
		public Vector3 center;
		bool quiet;
		public override void Init() {
			frame = 0;
			mode = 0;
			base.Init();
		}
		public void SetStuff(string monsterType, float x, float y, bool quiet) {
			this.monsterType = monsterType;
			center.X = x;
			center.Y = y;
			this.quiet = quiet;
			if (!quiet) Sound.PlaySpre(14); //breakGlass
		}
		public override void Update() {
			float prevFrame = frame;
			frame += Game1.frameTime;
			if (!quiet && prevFrame < 1 && frame >= 1) {
				Sound.PlaySnd(Sound.Category.FX, "glass");
				for (int i = 0; i < 100; i++) {
					Game1.pMan.AddParticle(ParticleCatalog.WINDOW_GLASS, center + Rand.GetRandomVec3(-1, 1, -1, 1, 1, 1) * new Vector3(700, 400, 1000),
						Rand.GetRandomVec3(-100, 100, -100, 100, 0, 100), Rand.GetRandomFloat(1, 2), 0, 0, -1);
				}
			}
			if (!quiet && prevFrame < 3 && frame >= 3) {
				Sound.PlaySnd(Sound.Category.FX, "glassfall");
			}
			// One spawn each time frame crosses a multiple of 0.5 (e.g. 1.49 to 1.51 gives 2
			// against 3), so at most four spawns.
			if (frame >= 1 && frame < 3 && (int)(prevFrame * 2) != (int)(frame * 2)) {
				int id = bucket.Bucket.MakeMonster(monsterType, center + Rand.GetRandomVec3(-1, 1, -1, 1, 1, 1) * new Vector3(500, 300, 1000), null);
				if (id > -1) {
					Game1.character[id].cAnim.SetAnimation("drop", true);
					Game1.character[id].state = 1;
					Game1.character[id].loc.Z = 1000;
				}
			}
			if (frame > 4) Kill();
			base.Update();
		}
	}
}
