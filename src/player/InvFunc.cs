/*
 * Static helpers for the inventory screen. They turn food and clothes into character changes (stat
 * gains, buffs, equipped slots, animations) and draw their tooltips: a name line, then one row per
 * non-zero attribute. Callers first size a tooltip with GetFoodLines or GetClothesLines and the
 * GetMax*Width methods, then call DrawBubble to get its rectangle and centre, then pass that
 * centre to DrawFood or DrawClothes. Those route each attribute through DrawItem, which picks the
 * compact or expanded layout. The only shared state is funcStrings, which Init must fill before
 * any drawing or width method runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.sfx;
using CharlieWin.text;
using CharlieWin.character;

namespace CharlieWin.player
{
    /// <summary>
    /// Every member is static and the class holds no per-character state, so one character's
    /// inventory never affects another's tooltips except through funcStrings.
    /// </summary>
    public class InvFunc
    {
        /// <summary>
        /// These constants serve as indices into funcStrings and as keys for AttribToChar. Some are
        /// also reused as plain numbers: ATTRIB_DEF_THUNDER and ATTRIB_CRIT as buff ids in EatFood,
        /// and ATTRIB_DEF_THUNDER and ATTRIB_DEF_POISON as statUp markers that pick an orange tint
        /// in DrawExpandedItem.
        /// </summary>
        public const int ATTRIB_STRENGTH = 0;
        public const int ATTRIB_DEFENSE = 1;
        public const int ATTRIB_SPEED = 2;
        public const int ATTRIB_ANARCHI = 3;
        public const int ATTRIB_HP = 4;
        public const int ATTRIB_MP = 5;
        public const int ATTRIB_FIRE = 6;
        public const int ATTRIB_THUNDER = 7;
        public const int ATTRIB_POISON = 8;
        public const int ATTRIB_ACID = 9;
        public const int ATTRIB_DEF_FIRE = 10;
        /// <summary>
        /// The four requirement indices 23 to 26 are reached from clothes special slots whose raw
        /// types are 18 to 21, after ATTRIB_MAGIC_BASE is added.
        /// </summary>
        public const int ATTRIB_DEF_THUNDER = 11;
        public const int ATTRIB_DEF_POISON = 12;
        public const int ATTRIB_DEF_ACID = 13;
        public const int ATTRIB_HEALTH_SAP = 14;
        /// <summary>
        /// Indices 27 to 36 are labels with no number; DrawExpandedItem draws them as yellow text
        /// only.
        /// </summary>
        public const int ATTRIB_KNOCKBACK = 15;
        public const int ATTRIB_PENETRATING = 16;
        public const int ATTRIB_WOUNDING = 17;
        public const int ATTRIB_CRIPPLING = 18;
        public const int ATTRIB_CRIT = 19;
        public const int ATTRIB_SOUL_FIRE = 20;
        public const int ATTRIB_ICE = 21;
        public const int ATTRIB_FOOD_POWER = 22;
        public const int ATTRIB_REQ_STRENGTH = 23;
        public const int ATTRIB_REQ_SPEED = 24;
        public const int ATTRIB_REQ_DEFENSE = 25;
        public const int ATTRIB_REQ_ANARCHI = 26;
        public const int ATTRIB_MULTIPLIER = 27;
        public const int HIT_COOLDOWN = 28;
        public const int SHOCKWAVE_SLAMS = 29;
        public const int SHOCKWAVE_FALL = 30;
        public const int SHOCKWAVE_COUNTER = 31;
        public const int STASIS = 32;
        public const int DUPPER = 33;
        public const int DKICK = 34;
        public const int BLINK = 35;
        public const int BRUISER = 36;
        /// <summary>
        /// This offset is added to a clothes special-attribute type to get its funcStrings index,
        /// so special type 1 reads funcStrings[6] and special type 17 reads funcStrings[22].
        /// </summary>
        const int ATTRIB_MAGIC_BASE = 5;
        /// <summary>
        /// LINE is half of the 90-pixel compact column width, used to centre a lone last item. It
        /// is also the per-row height DrawBubble uses to size and place the bubble.
        /// </summary>
        public const float LINE = 45;

        /// <summary>
        /// Labels indexed by the ATTRIB_ constants. It stays null until Init runs, so every draw or
        /// width method that reads it depends on Init having been called.
        /// </summary>
        public static System.Text.StringBuilder[] funcStrings;

        /// <summary>
        /// Builds one StringBuilder per constant from 0 to 36, in constant order, so
        /// funcStrings[ATTRIB_X] is the label for ATTRIB_X. Adding a constant means adding an entry
        /// at the same position.
        /// </summary>
        internal static void Init()
        {
            funcStrings = new System.Text.StringBuilder[]{
                new System.Text.StringBuilder(CharlieText.i_strength),
                new System.Text.StringBuilder(CharlieText.i_defense),
                new System.Text.StringBuilder(CharlieText.i_speed),
                new System.Text.StringBuilder(CharlieText.i_anarchi),
                new System.Text.StringBuilder(CharlieText.i_hp),
                new System.Text.StringBuilder(CharlieText.i_cooldown),//mp
                new System.Text.StringBuilder(CharlieText.i_fire),
                new System.Text.StringBuilder(CharlieText.i_thunder),
                new System.Text.StringBuilder(CharlieText.i_poison),
                new System.Text.StringBuilder(CharlieText.i_acid),
                new System.Text.StringBuilder(CharlieText.i_fireres),
                new System.Text.StringBuilder(CharlieText.i_thunderres),
                new System.Text.StringBuilder(CharlieText.i_poisonres),
                new System.Text.StringBuilder(CharlieText.i_acidres),
                new System.Text.StringBuilder(CharlieText.i_leech),
                new System.Text.StringBuilder(CharlieText.i_knockback),
                new System.Text.StringBuilder(CharlieText.i_cooldown),
                new System.Text.StringBuilder(CharlieText.i_wounding),
                new System.Text.StringBuilder(CharlieText.i_stun),
                new System.Text.StringBuilder(CharlieText.i_crit),
                new System.Text.StringBuilder(CharlieText.i_frost),
                new System.Text.StringBuilder(CharlieText.i_darkfire),
                new System.Text.StringBuilder(CharlieText.i_foodpower),

                new System.Text.StringBuilder(CharlieText.i_reqstrength),
                new System.Text.StringBuilder(CharlieText.i_reqspeed),
                new System.Text.StringBuilder(CharlieText.i_reqdefense),
                new System.Text.StringBuilder(CharlieText.i_reqanarchi),
                new System.Text.StringBuilder(CharlieText.i_rapidjabs), //multiplier
                new System.Text.StringBuilder(CharlieText.i_blocktocooldown), //hit cooldown
                new System.Text.StringBuilder(CharlieText.i_shockwaveslams),
                new System.Text.StringBuilder(CharlieText.i_shockwavefalldown),
                new System.Text.StringBuilder(CharlieText.i_shockwavecounter),
                new System.Text.StringBuilder(CharlieText.i_stasis),
                new System.Text.StringBuilder(CharlieText.i_waveuppercut),
                new System.Text.StringBuilder("Wave Kick"),
                new System.Text.StringBuilder("Blink"),
                new System.Text.StringBuilder("Bruiser"),
                };
        }

        /// <summary>
        /// Applies a food item to the character. It sets the full and eaten images, adds the four
        /// base stats and clamps them, and queues HP and MP gains scaled by two food-power factors.
        /// It then applies flag buffs and, in animated-inventory mode, starts an eat or drink
        /// animation.
        /// </summary>
        internal static void EatFood(Character character, FoodEdit.food.Food food)
        {
            character.foodFullImg = food.image;
            character.foodEmptyImg = food.eatenImage;

            // Slots 1 and 2 of stats.stat receive speed and defense. This matches how DrawFood
            // reads stat[1] as speed and stat[2] as defense, not the ATTRIB_ order of the
            // constants.
            character.stats.stat[InvFunc.ATTRIB_STRENGTH] += food.strength;
            character.stats.stat[1] += food.speed;
            character.stats.stat[2] += food.defense;
            character.stats.stat[InvFunc.ATTRIB_ANARCHI] += food.anarchi;
            // Clamps the first four stat slots to the levelled maximum after the additions, so
            // food can never push a base stat past GetLevdStatMax. Slots already above the maximum
            // are also pulled down.
            for (int i = 0; i < 4; i++)
            {
                if (character.stats.stat[i] > character.stats.GetLevdStatMax())
                {
                    character.stats.stat[i] = character.stats.GetLevdStatMax();
                }
            }
            // HP and MP are not added immediately but handed to DoDeferredUp (channel 0 for HP, 1
            // for MP). The amount is the raw value times the relic food power times the stat food
            // power, so food.hp 20 with factors 1.5 and 1 queues 30.
            if (food.hp > 0)
            {
                character.charUpdate.DoDeferredUp(0, food.hp * character.stats.relics.GetFoodPower() * 
                                                 character.stats.GetFoodPower());
            }
            if (food.mp > 0)
            {
                character.charUpdate.DoDeferredUp(1, food.mp * character.stats.relics.GetFoodPower() * 
                                                 character.stats.GetFoodPower());
            }
            // The flags value selects at most one buff, each lasting 10. Flag 1 uses the
            // ATTRIB_DEF_THUNDER number as its buff id and is skipped when the relic check
            // GetNoDrunkenness is true. Flag 2 uses the ATTRIB_CRIT number. Any other flags value
            // adds no buff.
            switch (food.flags)
            {
                case 1:
                    if (!character.stats.relics.GetNoDrunkenness())
                    {
                        character.buffs.SetBuff(InvFunc.ATTRIB_DEF_THUNDER, 10);
                    }
                    break;
                case 2:
                    character.buffs.SetBuff(InvFunc.ATTRIB_CRIT, 10);
                    break;
            }
            // Food type 0 plays "drink" and type 1 plays "food", and both set ethereal; other
            // types change neither the animation nor ethereal.
            if (Game1.map.specialModeMgr.IsAnimatedInvUse())
            {
                switch (food.type)
                {
                    case 0: character.cAnim.SetAnimation("drink", true);
                        character.ethereal = true;
                        break;
                    case 1: character.cAnim.SetAnimation("food", true);
                        character.ethereal = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Maps an attribute index to a single glyph character for inline stat text. Only indices 0
        /// to 21 have glyphs. Food power, requirements, move labels and any out-of-range value
        /// return a space.
        /// </summary>
        public static char AttribToChar(int a)
        {
            switch (a)
            {
                case ATTRIB_STRENGTH: return 'Ʉ';
                case ATTRIB_SPEED: return 'Ɇ';
                case ATTRIB_DEFENSE: return 'Ʌ';
                case ATTRIB_ANARCHI: return 'ɇ';

                case ATTRIB_HP: return 'Ɉ';
                case ATTRIB_MP: return 'ɉ';

                case ATTRIB_FIRE: return 'Ɋ';
                case ATTRIB_THUNDER: return 'ɋ';
                case ATTRIB_POISON: return 'Ɍ';
                case ATTRIB_ACID: return 'ɍ';
                case ATTRIB_DEF_FIRE: return 'Ɏ';
                case ATTRIB_DEF_THUNDER: return 'ɐ';
                case ATTRIB_DEF_POISON: return 'ɑ';
                case ATTRIB_DEF_ACID: return 'ɒ';
                case ATTRIB_HEALTH_SAP: return 'ɓ';
                case ATTRIB_KNOCKBACK: return 'ɔ';
                case ATTRIB_PENETRATING: return 'ɕ';
                case ATTRIB_WOUNDING: return 'ɏ';

                case ATTRIB_ICE: return 'ɗ';
                case ATTRIB_SOUL_FIRE: return 'ɖ';
                case ATTRIB_CRIPPLING: return 'ɘ';
                case ATTRIB_CRIT: return 'ə';

                default: return ' ';
            }
        }

        /// <summary>
        /// Equips the clothes into the slot given by clothes.type, recording itemID as its
        /// inventory index, and always plays the "wear" sound. The animation only runs in
        /// animated-inventory mode: slots 0, 2 and 3 use "clothes", slot 1 uses "hat", and other
        /// slot types get none.
        /// </summary>
        internal static void WearClothes(Character character, ClothesEdit.clothes.Clothes clothes, int itemID)
        {
            character.SetClothes(clothes.type, clothes, itemID);
            Sound.PlaySnd(Sound.Category.FX, "wear");
            if (Game1.map.specialModeMgr.IsAnimatedInvUse())
            {
                switch (clothes.type)
                {
                    case 0: 
                    case 2:
                    case 3: 
                        character.cAnim.SetAnimation("clothes", true);
                        break;

                    case 1:
                        character.cAnim.SetAnimation("hat", true);
                        break;
                }
            }
        }


        /// <summary>
        /// Counts the rows the expanded food tooltip will draw. It must use the same positive-value
        /// tests as DrawFood, because draw calls with val &lt;= 0 return 0 and add no row.
        /// </summary>
        internal static int GetFoodLines(FoodEdit.food.Food food)
        {
            int lines = 0;
            if (food.strength > 0) { lines++; }
            if (food.speed > 0) { lines++; }
            if (food.defense > 0) { lines++; }
            if (food.anarchi > 0) { lines++; }
            if (food.hp > 0) { lines++; }
            if (food.mp > 0) { lines++; }

            return lines;
        }

        /// <summary>
        /// Counts rows for the expanded clothes tooltip: one per positive base stat plus one per
        /// special slot that has a non-zero type or positive power. This is the same skip test
        /// DrawClothes uses, so the count matches the rows drawn. The loop reads slots 0 to 3, so
        /// attribSpecial needs at least four entries.
        /// </summary>
        internal static int GetClothesLines(ClothesEdit.clothes.ClothesAttribs clothes)
        {
            int lines = 0;
            if (clothes.strength > 0) { lines++; }
            if (clothes.speed > 0) { lines++; }
            if (clothes.defense > 0) { lines++; }
            if (clothes.awesome > 0) { lines++; }
            for (int i = 0; i < 4; i++)
            {
                if (clothes.attribSpecial[i].type != 0 || clothes.attribSpecial[i].power > 0)
                {
                    lines++;
                }
            }
            return lines;
        }

        /// <summary>
        /// Compact draw with statUp 0, meaning no up/down marker.
        /// </summary>
        internal static int DrawItem(Vector2 orig, int line, int lines, int type, int val, float xw)
        {
            return DrawItem(orig, line, lines, type, val, 0, xw);
        }

        /// <summary>
        /// Draws one attribute as a full-width row: label on the left, value on the right, one
        /// 30-pixel row per line index. It returns 1 when it drew something and 0 when val &lt;= 0,
        /// and callers add the result to their line counter. statUp both chooses the label tint and
        /// is passed on to the number drawing.
        /// </summary>
        internal static int DrawExpandedItem(Vector2 orig, int line, int lines, int type, int val, int statUp, int lVal, float xw)
        {
            if (val <= 0) { return 0; }
            Vector2 loc = orig;
            // Rows stack vertically by line only; the lines argument is not used in this layout.
            loc.Y += line * 30;
            float red = 1;
            float green = 1;
            float blue = 1;
            switch (type)
            {
                case ATTRIB_STRENGTH:
                case ATTRIB_DEFENSE:
                case ATTRIB_SPEED:
                case ATTRIB_ANARCHI:
                    // The marker values ATTRIB_DEF_THUNDER and ATTRIB_DEF_POISON give orange (1,
                    // 0.6, 0.1) ahead of the sign test. DrawFood passes ATTRIB_DEF_POISON for
                    // every base stat. Otherwise a negative statUp tints red and a positive one
                    // tints green.
                    if (statUp == InvFunc.ATTRIB_DEF_THUNDER || statUp == InvFunc.ATTRIB_DEF_POISON)
                    {
                        green = 0.6f; blue = 0.1f;
                    }
                    else if (statUp < 0) { green = 0.1f; blue = 0.1f; }
                    else if (statUp > 0) { red = 0.1f; blue = 0.1f; }
                    break;

                case ATTRIB_HP:
                case ATTRIB_MP:
                    if (statUp == InvFunc.ATTRIB_DEF_THUNDER)
                    {
                        green = 0.6f; blue = 0.1f;
                    }
                    break;

                case ATTRIB_REQ_STRENGTH:
                case ATTRIB_REQ_SPEED:
                case ATTRIB_REQ_DEFENSE:
                case ATTRIB_REQ_ANARCHI:
                    // For requirements, a shortfall (negative) is red. A met requirement is reset
                    // to white and statUp is zeroed, so the number is drawn without an improvement
                    // marker.
                    if (statUp < 0) { green = 0.1f; blue = 0.1f; }
                    else if (statUp > 0) { red = 1; green = 1; blue = 1; statUp = 0; }
                    break;

                case ATTRIB_MULTIPLIER:
                case HIT_COOLDOWN:
                case SHOCKWAVE_SLAMS:
                case SHOCKWAVE_FALL:
                case SHOCKWAVE_COUNTER:
                case STASIS:
                case DUPPER:
                case DKICK:
                case BLINK:
                case BRUISER:
                    // Move-style entries draw only their label in yellow at the row position and
                    // skip the value. The return here means the value columns below never run for
                    // these indices.
                    Text.DrawText(funcStrings[type], loc, new Color(1, 1, 0, 1), 0.5f, 1, xw - 20);
                    return 1;

                // All other attributes, such as elements, resistances and specials, get a warm
                // off-white tint regardless of statUp.
                default: green = 0.9f; blue = 0.7f;
                    break;
            }

            // The label ends about 70 pixels left of the right edge and the value starts 10 pixels
            // after it. With xw 300, loc.X first moves back 150, the label sits at +230 from there
            // (so +80 from orig), and the value sits at +90 from orig.
            float xoffset = xw - 70;
            float yoffset = xoffset + 10;
            loc.X -= xw / 2;
            Text.DrawText(funcStrings[type], loc + new Vector2(xoffset, 0), new Color(red, green, blue, 1),
                0.5f, 2, xoffset - 10);

            // lVal selects the number format. DrawFood passes -1, or the remaining headroom under
            // the stat cap, and these go to DrawPercent with lVal. DrawClothes passes -2 for base
            // stats, which go to DrawMegs. Anything with lVal -2 at ATTRIB_HP or above uses
            // DrawPercent without lVal.
            if (lVal > -2)
            {
                Text.DrawPercent(val, loc + new Vector2(yoffset, 0), new Color(1, 1, 1, 1), 
                    new Vector2(1, 1) * 0.5f, statUp, lVal);
            }
            else if (type < ATTRIB_HP)
            {
                Text.DrawMegs(val, loc + new Vector2(yoffset, 0), new Color(1, 1, 1, 1),
                    new Vector2(1, 1) * 0.5f, statUp);
            }
            else
            {
                Text.DrawPercent(val, loc + new Vector2(yoffset, 0), new Color(1, 1, 1, 1), 
                    new Vector2(1, 1) * 0.5f, statUp);
            }

            return 1;
        }

        /// <summary>
        /// Convenience overload that fixes lVal at -1, so the expanded path always takes the
        /// DrawPercent-with-lVal branch.
        /// </summary>
        internal static int DrawItem(Vector2 orig, int line, int lines, int type, int val,
            int statUp, bool expanded, float xw)
        {
            return DrawItem(orig, line, lines, type, val, statUp, expanded, -1, xw);
        }
        /// <summary>
        /// Routes to the expanded row layout or the compact grid; in compact mode lVal is ignored.
        /// </summary>
        internal static int DrawItem(Vector2 orig, int line, int lines, int type, int val, 
                                     int statUp, bool expanded, int lVal, float xw)
        {
            if (expanded)
            {
                return DrawExpandedItem(orig, line, lines, type, val, statUp, lVal, xw);
            }
            return DrawItem(orig, line, lines, type, val, statUp, xw);
        }

        /// <summary>
        /// Compact layout: items fill a two-column grid, 90 pixels per column and 30 per row, in
        /// line order. It returns 1 per drawn item, or 0 when val &lt;= 0 so the slot is reused.
        /// </summary>
        internal static int DrawItem(Vector2 orig, int line, int lines, int type, int val, 
                                     int statUp, float xw)
        {
            if (val <= 0) { return 0; }
            Vector2 loc = orig;
            loc.X += (line % 2) * 90;
            loc.Y += (line / 2) * 30;
            if ((lines % 2) == 1 && line == lines-1)
            {
                loc.X += LINE;
            }
            Text.DrawStat(type, val, loc, 0.35f, 1, statUp);
            return 1;
        }

        /// <summary>
        /// Default food drawing is expanded.
        /// </summary>
        internal static void DrawFood(Character me, Vector2 orig, FoodEdit.food.Food food, int lines, float xw)
        {
            DrawFood(me, orig, food, lines, true, xw);
        }

        /// <summary>
        /// Checks in a fixed order: relic index first (any value above -1 wins), then food, then
        /// clothes. Misc items and empty loot both yield width 0.
        /// </summary>
        internal static float GetMaxWidth(CharlieWin.loot.Loot loot)
        {
            if (loot.relic > -1) { return GetMaxRelicWidth(loot.relic); }
            if (loot.food != null) { return GetMaxFoodWidth(loot.food); }
            if (loot.clothes != null) { return GetMaxClothesWidth(loot.clothes); }
            if (loot.miscItem != null) { return 0; }
            return 0;
        }

        /// <summary>
        /// Width is the widest of the relic's name and each description line at scale 0.5. This
        /// assumes relic is a valid index into RelicMgr.relicDesc.
        /// </summary>
        internal static float GetMaxRelicWidth(int relic)
        {
            float max = 0;
            max = Text.GetStringSpace(CharlieWin.loot.RelicMgr.relicDesc[relic].name, 0.5f);
            for (int i = 0; i < CharlieWin.loot.RelicMgr.relicDesc[relic].desc.Length; i++)
            {
                float w = Text.GetStringSpace(CharlieWin.loot.RelicMgr.relicDesc[relic].desc[i], 0.5f);
                if (w > max)
                {
                    max = w;
                }
            }
            return max;
        }

        /// <summary>
        /// Builds the cached drawName on first use, the same lazy step DrawFood takes, then
        /// measures only the name because the food rows are fixed-width.
        /// </summary>
        internal static float GetMaxFoodWidth(FoodEdit.food.Food food)
        {
            float max = 0;
            if (food.drawName == null) { Game1.food.SetFoodName(food); }
            return Text.GetStringSpace(food.drawName, 0.5f);
        }
        internal static float GetMaxMiscItemWidth(CharlieWin.loot.miscItems.MiscItem miscItem)
        {
            float max = 0;
            for (int i = 0; i < CharlieWin.loot.miscItems.MiscItemCatalog.itemDef[miscItem.def].strs.Length; i++)
            {
                float w = Text.GetStringSpace(CharlieWin.loot.miscItems.MiscItemCatalog.itemDef[miscItem.def].strs[0], 0.5f);
                if (w > max)
                {
                    max = w;
                }
            }
            return max;
        }

        /// <summary>
        /// Measures only the first string of the definition at scale 0.5.
        /// </summary>
        internal static float GetMaxMiscItemWidth(int itemDef)
        {
            float max = 0;
            return Text.GetStringSpace(CharlieWin.loot.miscItems.MiscItemCatalog.itemDef[itemDef].strs[0], 0.5f);
        }

        /// <summary>
        /// Returns 0 when the clothes have no drawName yet; unlike the food version, it does not
        /// build one. Otherwise it takes the wider of the name and each non-empty special slot's
        /// label.
        /// </summary>
        internal static float GetMaxClothesWidth(ClothesEdit.clothes.Clothes clothes)
        {
            float max = 0;
            if (clothes.attribs.drawName != null)
            {
                max = Text.GetStringSpace(clothes.attribs.drawName, 0.5f);

                for (int i = 0; i < clothes.attribs.attribSpecial.Length; i++)
                {
                    if (clothes.attribs.attribSpecial[i].type != 0)
                    {
                        // Labels are found by special type plus ATTRIB_MAGIC_BASE. Raw types 22 to
                        // 31 land on the move labels 27 to 36, which draw without a value, so only
                        // other types reserve an extra 100 pixels for their number column.
                        float w = Text.GetStringSpace(funcStrings[clothes.attribs.attribSpecial[i].type + InvFunc.ATTRIB_MAGIC_BASE], 0.5f);
                        int specialType = clothes.attribs.attribSpecial[i].type;
                        if (specialType < ATTRIB_FOOD_POWER || specialType > SHOCKWAVE_COUNTER)
                        {
                            w += 100;
                        }
                        if (w > max)
                        {
                            max = w;
                        }
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// Draws the food name and, when expanded, one row per positive stat in the order strength,
        /// speed, defense, anarchi, HP, MP. Rows are counted by the accumulated return values, so
        /// zero stats leave no gaps.
        /// </summary>
        internal static void DrawFood(Character me, Vector2 orig, FoodEdit.food.Food food, int lines, bool expanded, float xw)
        {
            int line = 0;

            if (food.drawName == null) { Game1.food.SetFoodName(food); }

            if (expanded)
            {
                // Expanded names are drawn xw/2 to the right to match the centred row layout
                // below; compact names sit at orig nudged 2 pixels down.
                Text.DrawText(food.drawName, orig + new Vector2(xw / 2,0), Color.White, 0.55f, 1, xw - 20);
            }
            else
            {
                Text.DrawText(food.drawName, orig + new Vector2(0,2), Color.White, 0.55f, 1, xw - 20);
            }

            if (expanded)
            {
                // Rows start one 30-pixel line below the name and are shifted half the width, the
                // same shift DrawExpandedItem undoes with its loc.X -= xw / 2.
                orig.Y += 30;
                orig.X += xw / 2;

                // The +100 added to both the maximum and each stat cancels in the comparison and
                // in the difference. If the food stays within the cap, lVal is -1; otherwise it is
                // the headroom left. With a max of 50, a strength of 45 and food strength 10, that
                // gives 155 > 150, so lVal is 5.
                int max = me.stats.GetLevdStatMax() + 100;
                int str = me.stats.stat[0] + 100;
                int spd = me.stats.stat[1] + 100;
                int def = me.stats.stat[2] + 100;
                int anarchi = me.stats.stat[3] + 100;
                line += InvFunc.DrawItem(orig, line, lines, InvFunc.ATTRIB_STRENGTH, food.strength, InvFunc.ATTRIB_DEF_POISON, 
                    expanded, (str+food.strength <= max) ? -1 : System.Math.Max(0, max - str), xw);
                line += InvFunc.DrawItem(orig, line, lines, InvFunc.ATTRIB_SPEED, food.speed, InvFunc.ATTRIB_DEF_POISON, 
                    expanded, (spd+food.speed <= max) ? -1 : System.Math.Max(0, max - spd), xw);
                line += InvFunc.DrawItem(orig, line, lines, InvFunc.ATTRIB_DEFENSE, food.defense, InvFunc.ATTRIB_DEF_POISON, 
                    expanded, (def+food.defense <= max) ? -1 : System.Math.Max(0, max - def), xw);
                line += InvFunc.DrawItem(orig, line, lines, InvFunc.ATTRIB_ANARCHI, food.anarchi, InvFunc.ATTRIB_DEF_POISON, 
                    expanded, (anarchi+food.anarchi <= max) ? -1 : System.Math.Max(0, max - anarchi), xw);
                // HP and MP pass the ATTRIB_DEF_THUNDER marker so their labels are orange. They
                // use the overload that fixes lVal at -1 because these amounts have no cap.
                line += InvFunc.DrawItem(orig, line, lines, InvFunc.ATTRIB_HP, food.hp, InvFunc.ATTRIB_DEF_THUNDER, expanded, xw);
                line += InvFunc.DrawItem(orig, line, lines, InvFunc.ATTRIB_MP, food.mp, InvFunc.ATTRIB_DEF_THUNDER, expanded, xw);
            }
        }

        /// <summary>
        /// Draws a clothes tooltip. The name colour comes from rarity, or is red when the character
        /// does not meet the requirements. Compact mode stops after the name and an optional change
        /// icon. Expanded mode adds base-stat rows (DrawMegs format) and one row per used special
        /// slot.
        /// </summary>
        internal static void DrawClothes(Vector2 orig, ClothesEdit.clothes.ClothesAttribs clothes, int lines, int firstStatUp, bool expanded, bool goodEnough, float xw)
        {
            Color textColor = Color.White;
            switch (clothes.rarity)
            {
                // Rarities 1 to 4 and -1 have tints; any other rarity stays white. goodEnough
                // false overrides all of them.
                case 1: textColor = new Color(0.7f,0.75f,1,1); break;
                case 2: textColor = new Color(0.8f, 1, 0.8f,1); break;
                case 3: textColor = new Color(1, 1, 0.8f,1); break;
                case 4: textColor = new Color(1, 0.8f, 1,1); break;
                case -1: textColor = new Color(0.8f, 0.8f, 0.8f, 1); break;
            }
            if (!goodEnough)
            {
                textColor = new Color(1, 0.1f, 0.1f, 1);
            }

            if (!expanded)
            {
                // A non-zero firstStatUp draws a 128-pixel icon from attribsTex at quarter scale.
                // The cell at x 896 is tinted green for positive values and the cell at x 768 red
                // for negative, and the name then shifts 12 pixels right to make room.
                if (firstStatUp != 0)
                {
                    SpriteTools.sprite.Draw(Game1.attribsTex, orig - new Vector2(xw/2,0), new Rectangle(768 + ((firstStatUp > 0) ? 128 : 0), 128, 128, 128),
                                            (firstStatUp > 0) ? new Color(0.1f, 1, 0.1f, 1) : new Color(1, 0.1f, 0.1f, 1), 0, new Vector2(4, 64), 0.25f, 0, 1);
                }
            }


            // drawName is rebuilt lazily here, which is why TrySwap can null it after exchanging
            // attributes.
            if (clothes.drawName == null) { Game1.clothes.SetDrawName(clothes); }
            if (!expanded)
            {
                Text.DrawText(clothes.drawName, orig + new Vector2((firstStatUp != 0) ? 12 : 0,2), textColor, 0.55f, 1, xw - 20);
            }
            else
            {
                Text.DrawText(clothes.drawName, orig + new Vector2(xw / 2, 0), textColor, 0.55f, 1, xw - 20);
            }
            if (!expanded) { return; }
            orig.Y += 30;
            orig.X += xw/2;

            int line = 0;
            // Base stats pass lVal -2 so DrawExpandedItem uses DrawMegs. firstStatUp goes through
            // as statUp, tinting these labels green or red by its sign.
            if (clothes.strength > 0) { line += DrawItem(orig, line, lines, InvFunc.ATTRIB_STRENGTH, clothes.strength, firstStatUp, expanded, -2, xw); }
            if (clothes.speed > 0) { line += DrawItem(orig, line, lines, InvFunc.ATTRIB_SPEED, clothes.speed, firstStatUp, expanded, -2, xw); }
            // The larger of awesome and defense is listed first, with defense first on a tie.
            // awesome is drawn under the ANARCHI label.
            if (clothes.awesome > clothes.defense)
            {
                if (clothes.awesome > 0) { line += DrawItem(orig, line, lines, InvFunc.ATTRIB_ANARCHI, clothes.awesome, firstStatUp, expanded, -2, xw); }
                if (clothes.defense > 0) { line += DrawItem(orig, line, lines, InvFunc.ATTRIB_DEFENSE, clothes.defense, firstStatUp, expanded, -2, xw); }
            }
            else
            {
                if (clothes.defense > 0) { line += DrawItem(orig, line, lines, InvFunc.ATTRIB_DEFENSE, clothes.defense, firstStatUp, expanded, -2, xw); }
                if (clothes.awesome > 0) { line += DrawItem(orig, line, lines, InvFunc.ATTRIB_ANARCHI, clothes.awesome, firstStatUp, expanded, -2, xw); }
            }

            for (int i = 0; i < 4; i++)
            {
                // Empty slots (type 0 with no positive power) are skipped by the same test
                // GetClothesLines counts, keeping the row count and the drawn rows in step.
                if (clothes.attribSpecial[i].type == 0 && clothes.attribSpecial[i].power <= 0)
                {
                    continue;
                }
                switch (clothes.attribSpecial[i].type)
                {
                    // Raw types 18 to 21 land on the requirement labels 23 to 26 after the offset.
                    // Passing +1 or -1 from goodEnough makes DrawExpandedItem show them white when
                    // met and red when not.
                    case ATTRIB_CRIPPLING:
                    case ATTRIB_CRIT:
                    case ATTRIB_SOUL_FIRE:
                    case ATTRIB_ICE:
                        line += DrawItem(orig, line, lines, clothes.attribSpecial[i].type + ATTRIB_MAGIC_BASE, clothes.attribSpecial[i].power, (goodEnough) ? 1 : -1, expanded, xw);
                        break;
                    default:
                        int mod = 0;
                        // Raw type 17 becomes label index 22. DrawExpandedItem gives that index
                        // the default tint, so the ATTRIB_DEF_POISON marker in mod only reaches
                        // Text.DrawPercent.
                        if (clothes.attribSpecial[i].type == ATTRIB_WOUNDING) { mod = ATTRIB_DEF_POISON; }
                        line += DrawItem(orig, line, lines, clothes.attribSpecial[i].type + ATTRIB_MAGIC_BASE, clothes.attribSpecial[i].power, mod, expanded, xw);
                        break;
                }
            }
            return;
        }

        /// <summary>
        /// Draws a resizable panel from attribsTex. The size is measured in 32-pixel units, clamped
        /// to 1 to 4 across and 1 to 3 down, and that picks a pre-drawn block which is then
        /// stretched to the exact size.
        /// </summary>
        internal static void DrawRect(Vector2 loc, Vector2 size, float scale, Color c, bool centered)
        {
            int x = (int)(size.X / 32);
            int y = (int)(size.Y / 32);

            if (x > 4) { x = 4; }
            if (y > 3) { y = 3; }
            if (x < 1) { x = 1; }
            if (y < 1) { y = 1; }

            // The block tables work out to source origins x = 0, 64, 160, 288 and y = 0, 96, 224.
            // A 100x70 panel gives x 3 and y 2, a 128x128 source at (160, 96), and scale (100/96,
            // 70/64).
            int srcX = 0;
            switch (x)
            {
                case 1: srcX = 1; break;
                case 2: srcX = 5; break;
                case 3: srcX = 11; break;
                case 4: srcX = 19; break;
            }
            int srcY = 0;
            switch (y)
            {
                case 1: srcY = 1; break;
                case 2: srcY = 4; break;
                case 3: srcY = 8; break;
            }
            srcX--;
            srcY--;

            // Each source block carries 32 extra pixels of width and 64 of height around its
            // content. The non-centred origin (16, 32) is half of those margins, so loc marks the
            // content corner rather than the border.
            Rectangle source = new Rectangle(srcX * 16, srcY * 32, x*32 + 32, y*32 + 64);

            SpriteTools.sprite.Draw(Game1.attribsTex, loc, source, c, 0,
                                    (centered) ? new Vector2(source.Width / 2f, source.Height / 2f) : new Vector2(16, 32),
                                    new Vector2(size.X / (x*32), size.Y / (y*32)), 0, 1);
        }

        /// <summary>
        /// Default bubble with rarity 0, no highlight and not black.
        /// </summary>
        internal static Rectangle DrawBubble(int lines, Vector2 loc, out Vector2 oloc, Vector2 v, bool centerStick)
        {
            return DrawBubble(lines, loc, out oloc, v, centerStick, 0);
        }
        internal static Rectangle DrawBubble(int lines, Vector2 loc, out Vector2 oloc, Vector2 v, bool centerStick, int rarity)
        {
            return DrawBubble(lines, loc, out oloc, v, centerStick, rarity, false, false);
        }
        /// <summary>
        /// Sizes a tooltip bubble from the item row count, draws it, and returns its rectangle,
        /// with oloc set to the centre that content should be drawn from. v scales the rectangle
        /// about that centre, so for example (1, 0.5) halves the height without moving it.
        /// </summary>
        internal static Rectangle DrawBubble(int lines, Vector2 loc, out Vector2 oloc, Vector2 v, bool centerStick, int rarity, bool itemHighlight, bool black)
        {
            int dirX = (lines < 2) ? 1 : 2;
            int dirY = ((lines - 1) / dirX) + 1;
            Vector2 size = new Vector2(dirX * 90 - 30, dirY * LINE - 30);
            // With centerStick, loc is treated as the bubble's left edge and shifted to its
            // centre, then moved 50 pixels down.
            if (centerStick)
            {
                loc.X += size.X * 0.5f;
                loc.Y += 50;
            }

            // The anchor is kept at least 50 pixels from the top before the half-height shift, so
            // tall bubbles grow downward rather than off screen.
            if (loc.Y < 50) { loc.Y = 50; }
            loc.Y += dirY * LINE*0.5f;

            Rectangle r = new Rectangle((int)loc.X, (int)loc.Y, (int)size.X, (int)size.Y);
            r.Width = (int)(r.Width * v.X);
            r.Height = (int)(r.Height * v.Y);
            r.X -= r.Width / 2;
            r.Y -= r.Height / 2;

            Text.DrawBubble(r, 0.5f, 1, rarity, itemHighlight, black);
            oloc = loc;
            return r;
        }

        internal static Rectangle Draw8BitBubble(int lines, Vector2 loc, out Vector2 oloc, Vector2 v, bool centerStick, int rarity, bool itemHighlight, bool black)
        {
            int dirX = (lines < 2) ? 1 : 2;
            int dirY = ((lines - 1) / dirX) + 1;
            Vector2 size = new Vector2(dirX * 90 - 30, dirY * 32 - 30);
            if (centerStick)
            {
                loc.X += size.X * 0.5f;
                loc.Y += 50;
            }

            if (loc.Y < 50) { loc.Y = 50; }
            loc.Y += dirY * LINE * 0.5f;

            Rectangle r = new Rectangle((int)loc.X, (int)loc.Y, (int)size.X, (int)size.Y);
            r.Width = (int)(r.Width * v.X);
            r.Height = (int)(r.Height * v.Y);
            r.X -= r.Width / 2;
            r.Y -= r.Height / 2;

            Text.DrawBubble(r, 0.5f, 1, rarity, itemHighlight, black);
            oloc = loc + new Vector2(0, 0 + dirY*8);
            return r;
        }

        /// <summary>
        /// Re-applies the clothes if clothesIdx is the recorded inventory index of any equipped
        /// slot. Each matching slot triggers a separate WearClothes call, with its own sound and
        /// animation.
        /// </summary>
        internal static void RewearClothes(Character me, ClothesEdit.clothes.Clothes clothes, int clothesIdx)
        {
            for (int i = 0; i < me.stats.clothesInvIdx.Length; i++)
            {
                if (me.stats.clothesInvIdx[i] == clothesIdx)
                {
                    WearClothes(me, clothes, clothesIdx);
                }
            }
        }

        /// <summary>
        /// Exchanges attribute sets between the given item and the item currently worn in the same
        /// slot, then wears the given item. It returns false without changing anything when
        /// requirements are not met, the type is negative, the slot is empty, or the worn inventory
        /// entry holds no clothes.
        /// </summary>
        internal static bool TrySwap(Character me, Player p, ClothesEdit.clothes.Clothes srcClothes, int clothesIdx)
        {
            if (!me.stats.GetGoodEnough(srcClothes))
            {
                return false;
            }
            int type = srcClothes.type;
            if (type > -1 && me.stats.clothes[type] != null)
            {
                // The worn item is found through the slot's recorded inventory index, not through
                // stats.clothes, so the two must stay in step; WearClothes records that index.
                ClothesEdit.clothes.Clothes dstClothes = p.inv.invLoot[me.stats.clothesInvIdx[type]].clothes;

                if (dstClothes != null)
                {
                    // A copy of the source attributes is taken before srcClothes.attribs is
                    // overwritten, otherwise the destination would receive its own values back.
                    ClothesEdit.clothes.ClothesAttribs temp = new ClothesEdit.clothes.ClothesAttribs(srcClothes.attribs);
                    int srcYOffset = srcClothes.attribs.yOffset;
                    int dstYOffset = dstClothes.attribs.yOffset;
                    // Names and yOffsets are captured before the exchange and restored after it,
                    // so only the stat attributes move. Each name becomes a fresh StringBuilder,
                    // so the two items never share one.
                    string srcNameStr = srcClothes.attribs.name.ToString();
                    string dstNameStr = dstClothes.attribs.name.ToString();
                    srcClothes .attribs = new ClothesEdit.clothes.ClothesAttribs(dstClothes.attribs);
                    dstClothes.attribs = new ClothesEdit.clothes.ClothesAttribs(temp);
                    dstClothes.attribs.name = new System.Text.StringBuilder(dstNameStr);
                    srcClothes.attribs.name = new System.Text.StringBuilder(srcNameStr);
                    // Clearing drawName makes DrawClothes rebuild the display name from the new
                    // attributes on its next draw.
                    dstClothes.attribs.drawName = null;
                    srcClothes .attribs.drawName = null;
                    srcClothes.attribs.yOffset = srcYOffset;
                    dstClothes.attribs.yOffset = dstYOffset;

                    WearClothes(me, srcClothes, clothesIdx);
                    Sound.PlaySnd(Sound.Category.FX, "fire");
                    Sound.PlaySnd(Sound.Category.FX, "zelem");
                    // Setting this flag marks the clothing change so the player's net code writes
                    // it out; it is only set on a successful swap.
                    p.net.needsNetWriteClothes = true;
                    return true;
                }
            }
            return false;
        }
    }
}
