/*
 * Builds the table of spell sets that characters draw from, and provides a nearest-target search
 * for spells. Init fills the static catalog with twenty sets of eight newly created Spell objects,
 * so it must run before anything reads charSpellCatalog. GetKillClosest scans Game1.character and
 * filters out unsuitable characters. It scores each remaining one by a weighted distance that
 * heavily penalises targets behind the caster, and returns the index of the lowest score or -1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.magic.spells;
using CharlieWin.magic.spells.charlie;
using CharlieWin.magic.spells.common;
using CharlieWin.magic.spells.tommy;
using CharlieWin.magic.spells.rex;
using CharlieWin.magic.spells.kelly;
using CharlieWin.magic.spells.lester;

namespace CharlieWin.magic
{
    public class Magic
    {
        /// <summary>
        /// Indexed 0 to 19 after Init, and each entry wraps eight spells. The same spell class
        /// appears in several entries, but each entry holds its own instances, so no Spell object
        /// is shared between entries.
        /// </summary>
        public static CharacterSpells[] charSpellCatalog;

        /// <summary>
        /// Replaces the whole array on every call, dropping any CharacterSpells objects built by an
        /// earlier call.
        /// </summary>
        public static void Init()
        {
            charSpellCatalog = new CharacterSpells[20] ;
            charSpellCatalog[0] = new CharacterSpells(new Spell[8]{
                new VoxSmoke(), new VoxPoison(), new Shield(), new HealAura(),
                new Charm(),  new Cyclone(),      new GunBag(),  new PoisonCyclone()
            });
            charSpellCatalog[1] = new CharacterSpells(new Spell[8]{
                new GitFlame(),new GitZap(),  new Trolly(),     new Kill(),
                new Imps(),    new ShockRune(),  new Goliath(), new Meteor() });
            charSpellCatalog[2] = new CharacterSpells(new Spell[8]{
                new BassSaw(), new BassAcidSaw(),new Shield(),   new Quake(),
                new Quicken(), new AcidRain(),   new TripleSaw(),new AcidStorm()});
            charSpellCatalog[3] = new CharacterSpells(new Spell[8]{
                new DrumGarbage(), new DrumBladeGarbage(),new BrutalBuff(), new Heal(),
                new DrumHardware(),new DrumGuns(),        new SploderMark(),new Giant()});
            charSpellCatalog[4] = new CharacterSpells(new Spell[8]{
                new KellyVoxSmash(), new KellyVoxPins(),new EvilEye(), new IronMaiden(),
                new MindBork(),      new Echo(),        new GroupEcho(),new FlashFreeze()});
            charSpellCatalog[5] = new CharacterSpells(new Spell[8]{
                new VoxIce(), new VoxPoison(), new Trolly(),     new Kill(),
                new ShockRune(),  new Imps(),  new Goliath(),new Meteor()});
            charSpellCatalog[6] = new CharacterSpells(new Spell[8]{
                new GitIce(),new GitZap(),     new Shield(),   new Quake(),
                new Quicken(), new AcidRain(), new TripleSaw(),new AcidStorm()});
            charSpellCatalog[7] = new CharacterSpells(new Spell[8]{
                new BassSaw(),  new GitIce(), new BrutalBuff(), new Heal(),
                new MindBork(), new Echo(),   new GroupEcho(), new Comet()});
            charSpellCatalog[8] = new CharacterSpells(new Spell[8]{
                new DrumGarbage(), new DrumBladeGarbage(),new EvilEye(), new IronMaiden(),
                new Kill(),        new HealAura(),        new Blizzard(),new FlashFreeze()});
            charSpellCatalog[9] = new CharacterSpells(new Spell[8]{
                new KellyVoxSmash(), new KellyVoxPins(),new Shield(), new HealAura(),
                new Charm(),         new Cyclone(),     new GunBag(), new PoisonCyclone()});
            charSpellCatalog[10] = new CharacterSpells(new Spell[8]{
                new VoxLeech(), new VoxIce(), new KellyVoxPins(),new Kill(),
                new MindBork(), new Echo(),   new GroupEcho(), new Meteor()});
            charSpellCatalog[11] = new CharacterSpells(new Spell[8]{
                new GitIce(),   new GitZap(), new BrutalBuff(),new Echo(),
                new Quicken(),  new SploderMark(),new GroupEcho(), new Comet()});
            charSpellCatalog[12] = new CharacterSpells(new Spell[8]{
                new GitFlame(),new TripleSaw(), new BrutalBuff(), new Heal(),
                new FlameRune(),new GunBag(),   new Charm(),   new FlashFreeze()});
            charSpellCatalog[13] = new CharacterSpells(new Spell[8]{
                new BassSaw(),  new BassAcidSaw(),new SpawnZom(), new IronMaiden(),
                new BrutalBuff(),new Imps(),     new Goliath(), new AcidStorm()});
            charSpellCatalog[14] = new CharacterSpells(new Spell[8]{
                new KellyVoxSmash(), new VoxLeech(), new Heal(),  new VoxPoison(),
                new Quicken(),       new HealAura(),       new Quake(), new Blizzard()});
            charSpellCatalog[15] = new CharacterSpells(new Spell[8]{
                new VoxLeech(), new VoxFire(), new Heal(),   new Kill(),
                new Quicken(),  new HealAura(),new GroupEcho(), new Comet()});
            charSpellCatalog[16] = new CharacterSpells(new Spell[8]{
                new GitIce(),new GitFlame(),     new HardwareBag(),new Quake(),
                new Charm(), new AcidRain(), new GunBag(),     new AcidStorm()});
            charSpellCatalog[17] = new CharacterSpells(new Spell[8]{
                new GitIce(), new GitZap(),      new BrutalBuff(),new Heal(),
                new MindBork(),new SploderMark(),new GroupEcho(), new FlashFreeze()});
            charSpellCatalog[18] = new CharacterSpells(new Spell[8]{
                new BassSaw(), new TripleSaw(),     new EvilEye(),   new IronMaiden(),
                new Kill(),    new Echo(),          new FlashFreeze(),new PoisonCyclone()});
            charSpellCatalog[19] = new CharacterSpells(new Spell[8]{
                new KellyVoxSmash(),new VoxFire(), new VoxIce(), new HealAura(),
                new Quicken(),      new Cyclone(), new Blizzard(),new Meteor()});
        }
        /// <summary>
        /// Convenience overload that always excludes bosses, minibosses and elites.
        /// </summary>
        internal static int GetKillClosest(int ID, Vector3 location, int face)
        {
            return GetKillClosest(ID, location, face, false);
        }
        /// <summary>
        /// Returns the index in Game1.character of the best candidate, or -1 when none qualifies. A
        /// candidate must exist, be on the ground, not be dying, have non-negative hp, have null
        /// flags and not be the caster. Bosses, minibosses and elites are allowed only when
        /// bossesOk is true.
        /// </summary>
        internal static int GetKillClosest(int ID, Vector3 location, int face, bool bossesOk)
        {
            float curr_dist = 0,   dist;
            int target_id = -1;
            float diff = Game1.character[ID].stats.GetStatFac(3);
            diff *= Rand.GetRandomFloat(100, 300);
            bool ringMode = Game1.map.specialModeMgr.IsRingMode();
            // Outside ring mode the scan starts at index 4, so the first four slots are never
            // picked. In ring mode every slot is a candidate, and the team filter below is also
            // switched off.
            int iStart = (ringMode ? 0 : 4);
            for (int i = iStart; i < Game1.character.Length; i++)
            {
                if (!Game1.character[i].exists || (!bossesOk && (Game1.character[i].boss || Game1.character[i].miniboss || Game1.character[i].elite))) continue;
                if (!ringMode && Game1.character[i].team == Character.Team.GoodGuys) continue;
                if (ID == i || Game1.character[i].flags != null || Game1.character[i].dyingFrame > 0 ||
                    Game1.character[i].state != Character.STATE_GROUND || Game1.character[i].hp < 0) continue;
                Vector2 dist2 = new Vector2(Game1.character[i].loc.X - location.X, Game1.character[i].loc.Y - location.Y);
                // Manhattan-style score in which only the vertical offset is scaled by 10, so a
                // target slightly off the caster's row loses to one further along it. Example: a
                // target 200 ahead and 10 off in Y scores 200 + 10 * 10 = 300.
                dist = (dist2.X < 0 ? -dist2.X : dist2.X) + (dist2.Y < 0 ? -dist2.Y : dist2.Y) * 10;
                // face 1 means facing +X and face 0 means facing -X, and a target on the other
                // side has its score multiplied by 100. Example: a target 50 behind scores 50 *
                // 100 = 5000, so the 300 target above still wins.
                if ((dist2.X > 0 && face == 0) || (dist2.X < 0 && face == 1))
                {
                    dist *= 100;
                }
                // The first candidate seeds the best score, and later ones replace it only when
                // strictly lower, so on a tie the lower index is kept.
                if (target_id == -1) { target_id = i;  curr_dist = dist; }
                else if (dist < curr_dist){ target_id = i; curr_dist = dist; }
            }
            return target_id;
        }
    }
}
