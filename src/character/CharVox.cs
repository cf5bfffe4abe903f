/*
 * Plays a character's voice sounds and throttles them with two countdowns that Update lowers by
 * Game1.frameTime. voxFrame gates jab, fierce, hit, growl and laugh, and screamDie gates scream
 * and death. Each voice method returns at once while its timer is above zero; otherwise it
 * restarts the timer, looks up the MonsterDef named by c.monsterDef and plays that def's sound.
 * For certain defIdx and band pairs a fixed sound name is played instead, and the method returns
 * early. Only the def's own sound goes on to CheckNeighbors, which pushes the cooldown onto other
 * live characters of the same defIdx so they stay quiet for a while too.
 */
namespace CharlieWin.character
{
    public class CharVox
    {
        /// <summary>
        /// Time left before another vocal may play. It can dip slightly below zero, which is
        /// harmless because every check tests for a value above zero.
        /// </summary>
        float voxFrame;
        /// <summary>
        /// Separate countdown for Scream and Die, so a death sound is not blocked by a recent jab
        /// or hit.
        /// </summary>
        float screamDie;
        public Character c;

        public CharVox(Character c) {
            this.c = c;
        }

        public void Update() {
            // Both timers count down in frame-time units; e.g. with frameTime at 0.05, the 0.25
            // that Hit sets lasts five updates.
            if (voxFrame > 0f) voxFrame -= Game1.frameTime;
            if (screamDie > 0f) screamDie -= Game1.frameTime;
        }

        public void Jab() {
            // The cooldown is set before the def lookup, so a character with no def or no jab
            // sound still starts the 0.05 timer and plays nothing.
            if (voxFrame > 0f) return;
            voxFrame = .05f;
            MonsterEdit.monsters.MonsterDef mDef = Game1.monsterMgr.GetMonsterDef(c.monsterDef);
            if (mDef == null) return;
            if (mDef.sndJab == null) return;
            // Band 1 of defIdx 0 to 4 and band 3 of defIdx 1 to 3 use fixed sound names. These
            // branches return before CheckNeighbors, so they do not quiet neighbors, and they
            // still need a non-null sndJab because that check runs first. Every other pair falls
            // out of the switch to the def's sndJab.
            switch (c.defIdx) {
                case 0:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "icejab");
                            return;
                    }
                    break;
                case 4:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "hicejab");
                            return;
                    }
                    break;
                case 2:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "ticejab");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "skeletonjab");
                            return;
                    }
                    break;
                case 1:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "frostjab");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lskeletonjab");
                            return;
                    }
                    break;
                case 3:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lfrostjab");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lzomjab");
                            return;
                    }
                    break;
            }
            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, mDef.sndJab);
            CheckNeighbors();
        }
        public void Fierce() {
            if (voxFrame > 0f) return;
            // Fierce waits 0.5 by default. The band-3 branches for defIdx 2 and 1 raise the wait
            // to 1 after playing.
            voxFrame = .5f;
            MonsterEdit.monsters.MonsterDef mDef = Game1.monsterMgr.GetMonsterDef(c.monsterDef);
            if (mDef == null) return;
            if (mDef.sndFierce == null) return;
            switch (c.defIdx) {
                case 0:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "icefierce");
                            return;
                    }
                    break;
                case 4:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "hicefierce");
                            return;
                    }
                    break;
                case 2:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "ticefierce");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "skeletonfierce");
                            voxFrame = 1f;
                            return;
                    }
                    break;
                case 1:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "frostfierce");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lskeletonfierce");
                            voxFrame = 1f;
                            return;
                    }
                    break;
                case 3:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lfrostfierce");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lzomfierce");
                            return;
                    }
                    break;
            }
            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, mDef.sndFierce);
            CheckNeighbors();
        }
        public void Hit() {
            if (voxFrame > 0f) return;
            // Hit waits 0.25 and uses the same override table and rules as Jab.
            voxFrame = .25f;
            MonsterEdit.monsters.MonsterDef mDef = Game1.monsterMgr.GetMonsterDef(c.monsterDef);
            if (mDef == null) return;
            if (mDef.sndHit == null) return;
            switch (c.defIdx) {
                case 0:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "icehit");
                            return;
                    }
                    break;
                case 4:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "hicehit");
                            return;
                    }
                    break;
                case 2:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "ticehit");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "skeletonhit");
                            return;
                    }
                    break;
                case 1:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "frosthit");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lskeletonhit");
                            return;
                    }
                    break;
                case 3:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lfrosthit");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lzomhit");
                            return;
                    }
                    break;
            }
            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, mDef.sndHit);
            CheckNeighbors();
        }

        /// <summary>
        /// Characters with ID below 4 neither spread nor receive this cooldown: the method returns
        /// for them, and the loop starts at 4. It skips its own slot by comparing the index with
        /// c.ID. Each other existing character with the same defIdx has its voxFrame raised, never
        /// lowered, to three quarters of this one's; e.g. a Fierce at 0.5 gives them at least
        /// 0.375. It reads voxFrame, so when called from Die it spreads whatever vocal cooldown is
        /// left rather than screamDie.
        /// </summary>
        void CheckNeighbors() {
            if (c.ID < 4) return;
            for (int i = 4; i < Game1.character.Length; i++) {
                if (i == c.ID) continue;
                if (!Game1.character[i].exists) continue;
                if (Game1.character[i].defIdx != c.defIdx) continue;
                if (Game1.character[i].charVox.voxFrame < voxFrame* .75f) {
                    Game1.character[i].charVox.voxFrame = voxFrame* .75f;
                }
            }
        }

        public void Scream() {
            // Scream has no overrides and never calls CheckNeighbors. It shares screamDie with
            // Die, so each blocks the other until the 1 it sets has run down.
            if (screamDie > 0f) return;
            screamDie = 1f;
            MonsterEdit.monsters.MonsterDef mDef = Game1.monsterMgr.GetMonsterDef(c.monsterDef);
            if (mDef == null) return;
            if (mDef.sndScream == null) return;
            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, mDef.sndScream);
        }

        public void Die() {
            // Die waits on screamDie rather than voxFrame, so a death sound can play during a jab
            // or hit cooldown. Its overrides mirror those of the other vocals.
            if (screamDie > 0f) return;
            screamDie = 1f;
            MonsterEdit.monsters.MonsterDef mDef = Game1.monsterMgr.GetMonsterDef(c.monsterDef);
            if (mDef == null) return;
            if (mDef.sndDie == null) return;
            switch (c.defIdx) {
                case 0:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "icedie");
                            return;
                    }
                    break;
                case 4:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "hicedie");
                            return;
                    }
                    break;
                case 2:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "ticedie");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "skeletondie");
                            return;
                    }
                    break;
                case 1:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "frostdie");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lskeletondie");
                            return;
                    }
                    break;
                case 3:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lfrostdie");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lzomdie");
                            return;
                    }
                    break;
            }
            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, mDef.sndDie);
            CheckNeighbors();
        }

        public void Growl() {
            // Only aggrod characters growl. This test comes before the cooldown, so a call on a
            // calm character leaves voxFrame untouched.
            if (!c.aggrod) return;
            if (voxFrame > 0f) return;
            voxFrame = .45f;
            MonsterEdit.monsters.MonsterDef mDef = Game1.monsterMgr.GetMonsterDef(c.monsterDef);
            if (mDef == null) return;
            if (mDef.sndGrowl == null) return;
            switch (c.defIdx) {
                case 0:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "icegrowl");
                            return;
                    }
                    break;
                case 4:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "hicegrowl");
                            return;
                    }
                    break;
                case 2:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "ticegrowl");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "skeletongrowl");
                            return;
                    }
                    break;
                case 1:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "frostgrowl");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lskeletongrowl");
                            return;
                    }
                    break;
                case 3:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lfrostgrowl");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lzomgrowl");
                            return;
                    }
                    break;
            }
            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, mDef.sndGrowl);
            CheckNeighbors();
        }

        public void Laugh() {
            if (voxFrame > 0f) return;
            // Laugh waits 0.75 by default.
            voxFrame = .75f;
            MonsterEdit.monsters.MonsterDef mDef = Game1.monsterMgr.GetMonsterDef(c.monsterDef);
            if (mDef == null) return;
            if (mDef.sndLaugh == null) return;
            // defIdx 64 has no case in the switch below, so it plays the def's sndLaugh with a
            // cooldown of 2, which CheckNeighbors then spreads as 1.5.
            if (c.defIdx == 64) {
                voxFrame = 2f;
            }
            switch (c.defIdx) {
                case 0:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "icelaugh");
                            return;
                    }
                    break;
                case 4:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "hicelaugh");
                            return;
                    }
                    break;
                case 2:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "ticelaugh");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "skeletonlaugh");
                            return;
                    }
                    break;
                case 1:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "frostlaugh");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lskeletonlaugh");
                            return;
                    }
                    break;
                // For defIdx 3, the laugh overrides play scream-named sounds, and band 3 also
                // holds the cooldown at 2.
                case 3:
                    switch (c.band) {
                        case 1:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lfrostscream");
                            return;
                        case 3:
                            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "lzomscream");
                            voxFrame = 2f;
                            return;
                    }
                    break;
            }
            sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, mDef.sndLaugh);
            CheckNeighbors();
        }
    }
}
