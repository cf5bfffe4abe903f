/*
 * Holds one monster definition for the editor: base stats, elemental defenses, weapon and pickup
 * settings, move names, sound cues and toast text. A definition is built with defaults, read from
 * a BinaryReader, or copied from another one. Write emits fields in the same order the reader
 * consumes them, so the two must change together. After loading, the reading constructor also
 * collects texture variants from a supplied texture dictionary, and GetNextTexVar cycles through
 * them. UpdateLevdStats derives the level-scaled Levd fields from the base stats and level; the
 * stream code never reads or writes those fields.
 */
using Microsoft.Xna.Framework;

using System.Collections.Generic;
using System.IO;

using TextureSheet = SheetEdit.TextureSheet;

namespace MonsterEdit.monsters {
    public class MonsterDef {
        public string name;
        public string charDef;
        public string texture;

        /// <summary>
        /// Base stats stored in the file; UpdateLevdStats computes the matching Levd fields below
        /// from them.
        /// </summary>
        public int mhp;
        public int strength;
        public int speed;
        public int defense;
        public int awesome;
        /// <summary>
        /// The default of 75 only survives in definitions built without a reader; the reading
        /// constructor overwrites it with a scaled stored value.
        /// </summary>
        public int size = 75;

        public int defenseLightning;
        public int defenseFire;
        public int defenseAcid;
        public int defensePoison;
        public int defenseFrost;
        public int defenseDarkFire;

        /// <summary>
        /// Level-scaled results of UpdateLevdStats; they stay 0 until that method runs, and neither
        /// the copy constructor nor Write touches them.
        /// </summary>
        public int mhpLevd;
        public int strengthLevd;
        public int defenseLevd;
        public int awesomeLevd;

        public int defenseLightningLevd;
        public int defenseFireLevd;
        public int defenseAcidLevd;
        public int defensePoisonLevd;
        public int defenseFrostLevd;
        public int defenseDarkFireLevd;

        public int level;

        public int creature;

        /// <summary>
        /// Holds one of the FLAG_ constants below, stored in the file as a plain int.
        /// </summary>
        public int flags;
        public const int FLAG_NONE = 0;
        public const int FLAG_ELITE = 1;
        public const int FLAG_MINIBOSS = 2;
        public const int FLAG_BOSS = 3;
        public const int FLAG_THUG = 4;
        public const int FLAG_RENEGADE = 5;
        public const int FLAG_RENEMINIBOSS = 6;


        /// <summary>
        /// Four slots: the reader, the copy constructor and Write each loop exactly four times over
        /// this array, so its length must stay 4.
        /// </summary>
        public string[] weapon = new string[] { "", "", "", "" };
        public bool pickupBat;
        public bool pickupCrate;
        public bool pickupChainsaw;
        public bool pickupGun;
        public bool pickupSMG;
        public bool pickupShotty;
        public bool pickupRPG;
        public bool pickupDouble;
        public bool pickupBroadsword;

        /// <summary>
        /// New definitions start with these move names; a loaded definition replaces each one with
        /// its stored value.
        /// </summary>
        public string attack = "attack";
        public string strong = "strong";
        public string special = "special";
        public string barge = "barge";
        public string atkw = "attackw";
        public string nuke = "nuclear";

        public int bigToughLim;
        /// <summary>
        /// Sound cue names, where null means no sound. In the file each is preceded by a presence
        /// flag, and Write turns empty strings into null before saving.
        /// </summary>
        public string sndJab;
        public string sndFierce;
        public string sndHit;
        public string sndGrowl;
        public string sndLaugh;
        public string sndDie;
        public string sndScream;

        public int ai;

        public int weapHeadIdx;
        public int weapArmIdx;

        //Creature Types
        public const int CREATURE_HUMAN = 0;
        public const int CREATURE_ZOMBIE = 1;
        public const int CREATURE_DEMON = 2;
        public const int CREATURE_SKELETON = 3;
        public const int CREATURE_INSECT = 4;

        public const int CREATURE_PHANTOM = 5;
        public const int CREATURE_GHOST = 6;
        public const int CREATURE_SPIRIT = 7;

        public const int CREATURE_ONE = 8;
        public const int CREATURE_TWO = 9;
        public const int CREATURE_THREE = 10;

        public const int CREATURE_MECH = 11;
        public const int CREATURE_VAMPIRE = 12;

        public const int CREATURE_I_HAND = 13;
        public const int CREATURE_O_HAND = 14;

        public const int CREATURE_POTATO = 15;

        /// <summary>
        /// Texture names for this monster: the base texture first, then any accepted numbered
        /// variants. Only the reading constructor fills it, so it is null otherwise.
        /// </summary>
        public List<string> tex;

        /// <summary>
        /// texVars is the highest accepted variant suffix, or 1 when only the base texture exists.
        /// texVar is the current position used by GetNextTexVar.
        /// </summary>
        public int texVars = 0;
        int texVar = 0;

        /// <summary>
        /// Two toast lines. The copy constructor and Write loop over the array length, while the
        /// reader reads exactly two.
        /// </summary>
        public string[] toastLine = new string[] { "", "" };
        /// <summary>
        /// FX cue played as the boss toast starts. master.zmx has no field for it, so it stays null
        /// (no sound) unless set in code.
        /// </summary>
        public string entrance;

        /// <summary>
        /// Defaults for a fresh definition. tex stays null and texVars stays 0, so GetNextTexVar
        /// returns 0 every time.
        /// </summary>
        public MonsterDef() {
            name = "New";
            charDef = "";
            texture = "";

            level = 1;
            mhp = 100;
            strength = 20;
            speed = 300;
            defense = 20;
            awesome = 20;
        }

        /// <summary>
        /// Fields are read in a fixed order that must match Write field for field; any mismatch
        /// shifts every later value.
        /// </summary>
        public MonsterDef(BinaryReader reader, Dictionary<string, TextureSheet.XTexture> textures) {
            name = reader.ReadString();
            charDef = reader.ReadString();
            texture = reader.ReadString();
            level = reader.ReadInt32();
            mhp = reader.ReadInt32();
            strength = reader.ReadInt32();
            speed = reader.ReadInt32();
            defense = reader.ReadInt32();
            awesome = reader.ReadInt32();

            // Elemental defenses come in the order fire, acid, poison, lightning, frost, dark
            // fire. This differs from the declaration order but matches Write.
            defenseFire = reader.ReadInt32();
            defenseAcid = reader.ReadInt32();
            defensePoison = reader.ReadInt32();
            defenseLightning = reader.ReadInt32();
            defenseFrost = reader.ReadInt32();
            defenseDarkFire = reader.ReadInt32();
            for(int i = 0; i < 4; i++) {
                weapon[i] = reader.ReadString();
            }
            flags = reader.ReadInt32();
            pickupBat = reader.ReadBoolean();
            pickupCrate = reader.ReadBoolean();
            pickupChainsaw = reader.ReadBoolean();
            pickupGun = reader.ReadBoolean();
            pickupSMG = reader.ReadBoolean();
            pickupShotty = reader.ReadBoolean();
            pickupRPG = reader.ReadBoolean();
            pickupDouble = reader.ReadBoolean();
            pickupBroadsword = reader.ReadBoolean();
            attack = reader.ReadString();
            strong = reader.ReadString();
            special = reader.ReadString();
            barge = reader.ReadString();
            atkw = reader.ReadString();
            nuke = reader.ReadString();
            bigToughLim = reader.ReadInt32();
            ai = reader.ReadInt32();

            creature = reader.ReadInt32();
            // The stored size is scaled by 0.95 and truncated on load: a stored 100 becomes 95,
            // and 75 becomes 71.
            size = (int)(reader.ReadInt32() * 0.95f);
            weapHeadIdx = reader.ReadInt32();
            weapArmIdx = reader.ReadInt32();

            // Each sound is optional: a boolean says whether a string follows. Laugh is read
            // before growl, matching Write.
            if(reader.ReadBoolean()) {
                sndJab = reader.ReadString();
            }
            if(reader.ReadBoolean()) {
                sndFierce = reader.ReadString();
            }
            if(reader.ReadBoolean()) {
                sndHit = reader.ReadString();
            }
            if(reader.ReadBoolean()) {
                sndLaugh = reader.ReadString();
            }
            if(reader.ReadBoolean()) {
                sndGrowl = reader.ReadString();
            }
            if(reader.ReadBoolean()) {
                sndDie = reader.ReadString();
            }
            if(reader.ReadBoolean()) {
                sndScream = reader.ReadString();
            }

            for(int i = 0; i < 2; i++) {
                toastLine[i] = reader.ReadString();
            }

            // Collects variant textures named texture plus 2, 3 and so on. The scan stops at the
            // first missing name; an entry whose type is not 5 is skipped but does not end the
            // scan. Example: with "orc2" and "orc3" of type 5 and no "orc4", tex becomes orc,
            // orc2, orc3 and texVars becomes 3.
            tex = new List<string>();
            tex.Add(texture);
            int variant = 1;
            texVars = 1;
            while(true) {
                variant++;
                if(textures.ContainsKey(texture + variant.ToString())) {
                    if(textures[texture + variant.ToString()].type == 5) {
                        tex.Add(texture + variant.ToString());
                        texVars = variant;
                    }
                } else break;
            }
        }

        /// <summary>
        /// Copies the definition fields one by one, including each weapon and toast line string.
        /// tex and texVars are not copied.
        /// </summary>
        public MonsterDef(MonsterDef monsterDef) {
            // The Levd fields, the entrance cue and texVar are also left at their defaults.
            name = monsterDef.name;
            charDef = monsterDef.charDef;
            texture = monsterDef.texture;
            level = monsterDef.level;
            mhp = monsterDef.mhp;
            strength = monsterDef.strength;
            speed = monsterDef.speed;
            defense = monsterDef.defense;
            awesome = monsterDef.awesome;
            defenseFire = monsterDef.defenseFire;
            defenseAcid = monsterDef.defenseAcid;
            defenseLightning = monsterDef.defenseLightning;
            defensePoison = monsterDef.defensePoison;
            defenseFrost = monsterDef.defenseFrost;
            defenseDarkFire = monsterDef.defenseDarkFire;

            // Strings are assigned into this instance's own arrays, so the copy does not share its
            // weapon or toastLine arrays with the source.
            for(int i = 0; i < 4; i++) {
                weapon[i] = monsterDef.weapon[i];
            }
            pickupBat = monsterDef.pickupBat;
            pickupCrate = monsterDef.pickupCrate;
            pickupChainsaw = monsterDef.pickupChainsaw;
            pickupGun = monsterDef.pickupGun;
            pickupSMG = monsterDef.pickupSMG;
            pickupShotty = monsterDef.pickupShotty;
            pickupRPG = monsterDef.pickupRPG;
            pickupDouble = monsterDef.pickupDouble;
            pickupBroadsword = monsterDef.pickupBroadsword;
            attack = monsterDef.attack;
            strong = monsterDef.strong;
            special = monsterDef.special;
            barge = monsterDef.barge;
            atkw = monsterDef.atkw;
            nuke = monsterDef.nuke;
            bigToughLim = monsterDef.bigToughLim;
            ai = monsterDef.ai;

            flags = monsterDef.flags;
            creature = monsterDef.creature;
            size = monsterDef.size;
            weapArmIdx = monsterDef.weapArmIdx;
            weapHeadIdx = monsterDef.weapHeadIdx;

            sndJab = monsterDef.sndJab;
            sndFierce = monsterDef.sndFierce;
            sndHit = monsterDef.sndHit;
            sndGrowl = monsterDef.sndGrowl;
            sndLaugh = monsterDef.sndLaugh;
            sndDie = monsterDef.sndDie;
            sndScream = monsterDef.sndScream;

            // The loop runs over this instance's toastLine length, so the source array must be at
            // least that long.
            for(int i = 0; i < toastLine.Length; i++) {
                toastLine[i] = monsterDef.toastLine[i];
            }
        }

        /// <summary>
        /// Writes the same layout the reading constructor reads. size is written as held, without
        /// the 0.95 factor that is applied on load.
        /// </summary>
        public void Write(BinaryWriter writer) {
            writer.Write(name);
            writer.Write(charDef);
            writer.Write(texture);
            writer.Write(level);
            writer.Write(mhp);
            writer.Write(strength);
            writer.Write(speed);
            writer.Write(defense);
            writer.Write(awesome);

            writer.Write(defenseFire);
            writer.Write(defenseAcid);
            writer.Write(defensePoison);
            writer.Write(defenseLightning);
            writer.Write(defenseFrost);
            writer.Write(defenseDarkFire);

            for(int i = 0; i < 4; i++) {
                writer.Write(weapon[i]);
            }

            writer.Write(flags);
            writer.Write(pickupBat);
            writer.Write(pickupCrate);
            writer.Write(pickupChainsaw);
            writer.Write(pickupGun);
            writer.Write(pickupSMG);
            writer.Write(pickupShotty);
            writer.Write(pickupRPG);
            writer.Write(pickupDouble);
            writer.Write(pickupBroadsword);
            writer.Write(attack);
            writer.Write(strong);
            writer.Write(special);
            writer.Write(barge);
            writer.Write(atkw);
            writer.Write(nuke);
            writer.Write(bigToughLim);
            writer.Write(ai);

            writer.Write(creature);
            writer.Write(size);
            writer.Write(weapHeadIdx);
            writer.Write(weapArmIdx);

            // Empty sound names are set to null on the instance itself. After saving, such a field
            // therefore holds null and is stored as absent rather than as an empty string.
            if(sndJab == "")
                sndJab = null;
            if(sndFierce == "")
                sndFierce = null;
            if(sndHit == "")
                sndHit = null;
            if(sndGrowl == "")
                sndGrowl = null;
            if(sndLaugh == "")
                sndLaugh = null;
            if(sndDie == "")
                sndDie = null;
            if(sndScream == "")
                sndScream = null;

            writer.Write(sndJab != null);
            if(sndJab != null)
                writer.Write(sndJab);
            writer.Write(sndFierce != null);
            if(sndFierce != null)
                writer.Write(sndFierce);
            writer.Write(sndHit != null);
            if(sndHit != null)
                writer.Write(sndHit);
            // Laugh comes before growl here to match the reader's order, not the field declaration
            // order.
            writer.Write(sndLaugh != null);
            if(sndLaugh != null)
                writer.Write(sndLaugh);
            writer.Write(sndGrowl != null);
            if(sndGrowl != null)
                writer.Write(sndGrowl);
            writer.Write(sndDie != null);
            if(sndDie != null)
                writer.Write(sndDie);
            writer.Write(sndScream != null);
            if(sndScream != null)
                writer.Write(sndScream);
            for(int i = 0; i < toastLine.Length; i++) {
                writer.Write(toastLine[i]);
            }
        }

        /// <summary>
        /// Scales base stats by the level factor tables in CharlieWin.character.CharStats. level is
        /// used directly as an index, so it must lie within those arrays.
        /// </summary>
        public void UpdateLevdStats() {
            // These starting values are replaced by the table lookups just below.
            float lfac = level;
            float hpfac = level;
            lfac = CharlieWin.character.CharStats.levelFac[level];
            hpfac = CharlieWin.character.CharStats.levelHPFac[level];
            // Health uses the HP factor, strength and awesome use the level factor, and defense
            // uses the HP factor times 0.25. Example: defense 20 with an HP factor of 2 gives
            // (int)(20 * 2 * 0.25) = 10.
            mhpLevd = (int)(mhp * hpfac);
            strengthLevd = (int)(strength * lfac);
            defenseLevd = (int)(defense * hpfac * 0.25f);
            awesomeLevd = (int)(awesome * lfac);

            // Elemental Levd values are not scaled. Each becomes the level when the base defense
            // is positive and 0 otherwise, so a level 5 monster with fire defense 30 gets
            // defenseFireLevd 5.
            defenseLightningLevd = 0;
            defenseAcidLevd = 0;
            defenseFireLevd = 0;
            defensePoisonLevd = 0;
            defenseFrostLevd = 0;
            defenseDarkFireLevd = 0;
            if(defenseLightning > 0) {
                defenseLightningLevd = level;
            }
            if(defenseAcid > 0) {
                defenseAcidLevd = level;
            }
            if(defenseFire > 0) {
                defenseFireLevd = level;
            }
            if(defensePoison > 0) {
                defensePoisonLevd = level;
            }
            if(defenseFrost > 0) {
                defenseFrostLevd = level;
            }
            if(defenseDarkFire > 0) {
                defenseDarkFireLevd = level;
            }
        }

        /// <summary>
        /// Advances to the next texture variant index and wraps to 0 once it reaches texVars. With
        /// texVars 3, successive calls return 1, 2, 0, 1; with texVars 1 or 0, every call returns
        /// 0.
        /// </summary>
        internal int GetNextTexVar() {
            texVar++;
            if(texVar >= texVars)
                texVar = 0;
            return texVar;
        }
    }
}
