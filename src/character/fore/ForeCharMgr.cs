/*
 * Runs a fixed pool of 16 ForeChar slots: AddChar fills the first free one, Update and Draw visit
 * only slots marked exists, and Clear frees them all. Draw passes a brightness of 0, so figures
 * are tinted black, and it skips TYPE_MAP figures.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.character.fore
{
    public class ForeCharMgr
    {
        public ForeChar[] foreChar;

        public ForeCharMgr() {
            foreChar = new ForeChar[16];
            for (int i = 0; i < foreChar.Length; i++) {
                foreChar[i] = new ForeChar(i);
            }
        }

        public void Update(GameTime gameTime) {
            for (int i = 0; i < foreChar.Length; i++) {
                if (foreChar[i].exists)
                    foreChar[i].Update(gameTime);
            }
        }
           
        public void Draw() {
            for (int i = 0; i < foreChar.Length; i++) {
                if (foreChar[i].exists && foreChar[i].type != ForeChar.TYPE_MAP)
                    foreChar[i].Draw(Game1.textures, 0f);
            }
        }

        public void Clear() {
            for (int i = 0; i < foreChar.Length; i++) {
                foreChar[i].exists = false;
            }
        }

        public void AddChar(Vector3 loc, string anim, int type, int face, float layer, string monster, float speed) {
            MonsterEdit.monsters.MonsterDef mDef = Game1.monsterMgr.GetMonsterDef(monster);
            if (mDef == null) return;
            // A texture variant is taken before the char def and a free slot are checked, so it is
            // consumed even when nothing is added. With all 16 slots busy, the request is dropped.
            int texVar = mDef.GetNextTexVar();
            if (!Game1.charDefList.list.ContainsKey(mDef.charDef)) return;
            xCharEdit.Character.CharDef cDef = Game1.charDef[Game1.charDefList.list[mDef.charDef]];
            for (int i = 0; i < foreChar.Length; i++) {
                if (!foreChar[i].exists) {
                    foreChar[i].Init(loc, anim, type, face, layer, cDef, mDef, texVar, speed);
                    break;
                }
            }
        }

        internal void MakeRunningMan() {
            float run = MapEdit.ScrollManager.GetRealLoc(MapEdit.ScrollManager.screenSize, 0).X;
            // Spawns at the world X that ScrollManager maps screenSize to on layer 0, at Y 1180,
            // running left at 500. The layer comes from Rand.GetRandomFloat(-1,-6), and a coin
            // toss picks one of two monsters.
            AddChar(new Vector3(run, 1180f, 0f), "run", ForeChar.TYPE_RUN_LEFT, 0, Rand.GetRandomFloat(-1,-6), Rand.CoinToss(.5f) ? "runningman" : "runningbro", 500f);
        }
    }
}
