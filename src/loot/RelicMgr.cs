/*
 * Holds the relic table, where each RELIC_ constant is both a slot in relicDesc and a sprite index
 * in the "items" texture sheet, so one number finds both a relic's data and its icon. Until Init
 * runs, every slot is null. Init then fills slots 0 to 54, each with a RelicDesc built from a
 * fixed name, CharlieText strings, a cost and two flags. DrawRelic reads the sheet from
 * Game1.textures and draws one sprite by that index. RelicDesc copies the strings it is given into
 * StringBuilders when it is built.
 */
namespace CharlieWin.loot {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Text;

    /// <summary>
    /// Only static members plus the nested RelicDesc type, so the table and the drawer are shared
    /// program-wide.
    /// </summary>
    public class RelicMgr
    {
        /// <summary>
        /// Relic ids run from 0 to 54 without gaps. Each id indexes both relicDesc and the items
        /// sprite sheet, so renumbering one moves both its data and its icon.
        /// </summary>
        public const int RELIC_KITTY = 0;
        public const int RELIC_SKULL = 1;
        public const int RELIC_CROSS = 2;
        public const int RELIC_BOTTLE_OPENER = 3;
        public const int RELIC_DRUM_KEY = 4;
        public const int RELIC_RED_CUBE = 5;
        public const int RELIC_BOTTLECAP = 6;
        public const int RELIC_TOY_CAR = 7;
        public const int RELIC_KEY = 8;
        public const int RELIC_BUNNY_FOOT = 9;
        public const int RELIC_TOOTH = 10;
        public const int RELIC_NAIL = 11;
        public const int RELIC_SPARK_PLUG = 12;
        public const int RELIC_SAFETY_PIN = 13;
        public const int RELIC_METAL_CROSS = 14;
        public const int RELIC_EYEBALL = 15;
        public const int RELIC_MICROSCOPE = 16;
        public const int RELIC_HEART = 17;
        public const int RELIC_GEM = 18;
        public const int RELIC_COFFEE = 19;
        public const int RELIC_SYRINGE = 20;
        public const int RELIC_DISHWASHER = 21;
        public const int RELIC_BATTERY = 22;
        public const int RELIC_GAMEPAD = 23;
        public const int RELIC_PICK = 24;
        public const int RELIC_TAPE = 25;
        public const int RELIC_GOO = 26;
        public const int RELIC_LIGHTER = 27;
        public const int RELIC_MONOCLE = 28;
        public const int RELIC_SPORK = 29;
        public const int RELIC_SPIDERRING = 30;
        public const int RELIC_TAT_COUPON = 31;
        public const int RELIC_TOOTHBRUSH = 32;
        public const int RELIC_BANDAGE = 33;
        public const int RELIC_GEAR = 34;
        public const int RELIC_RAINBOW = 35;
        public const int RELIC_BRAIN = 36;
        public const int RELIC_LIVER = 37;
        public const int RELIC_ICEPACK = 38;
        public const int RELIC_HAMMER = 39;
        public const int RELIC_GLITCH = 40;
        public const int RELIC_CHARLIE_BUTTON = 41;
        public const int RELIC_LESTER_BUTTON = 42;
        public const int RELIC_TOMMY_BUTTON = 43;
        public const int RELIC_REX_BUTTON = 44;
        public const int RELIC_KELLY_BUTTON = 45;
        public const int RELIC_DISC = 46;
        public const int RELIC_DOLL = 47;
        public const int RELIC_TAPE_ROLL = 48;
        public const int RELIC_GOLDEN_TICKET = 49;
        public const int RELIC_CORRUPTION_ORB = 50;
        public const int RELIC_MAGNIFYING_GLASS = 51;
        public const int RELIC_PLAGUE = 52;
        public const int RELIC_SCALE = 53;
        public const int RELIC_OREGANO = 54;
        /// <summary>
        /// One past the highest id (54), so a valid id satisfies 0 &lt;= id &lt; TOTAL_RELICS.
        /// </summary>
        public const int TOTAL_RELICS = 55;
        /// <summary>
        /// The key DrawRelic uses to look up the relic sprite sheet in Game1.textures.
        /// </summary>
        public const string ITEMS = "items";
        /// <summary>
        /// Indexed by RELIC_ id. It has 100 slots but Init fills only 0 to 54, so a lookup past 54
        /// yields null.
        /// </summary>
        public static RelicDesc[] relicDesc = new RelicDesc[100];

        /// <summary>
        /// Draws sprite item from the items sheet at loc, using the sprite's origin as the anchor,
        /// scaled evenly by scale and faded by alpha (1 is opaque).
        /// </summary>
        public static void DrawRelic(Vector2 loc, float scale, int item, float alpha = 1f)
        {
            // The sheet is looked up by ITEMS on every call rather than cached.
            SheetEdit.TextureSheet.XTexture sheet = Game1.textures[ITEMS];
            Texture2D texture = sheet.GetTexture();
            // Source rectangle of this sprite within the sheet's texture.
            Rectangle rect = sheet.GetSpriteRect(item);
            Vector2 origin = sheet.GetSpriteOrigin(item);
            // The subtraction treats GetSpriteOrigin's result as sheet coordinates and makes it
            // relative to the sprite's own rectangle. For example, origin (140, 60) with the rect
            // at (128, 32) becomes (12, 28).
            origin.X -= rect.X;
            origin.Y -= rect.Y;
            // A white tint keeps the sprite's own colours so only alpha changes. There is no
            // rotation and no flip, and layer depth is 1.
            SpriteTools.sprite.Draw(texture, loc, rect, new Color(1f, 1f, 1f, alpha), 0f, origin, scale, SpriteEffects.None, 1f);
        }

        /// <summary>
        /// Fills relicDesc for ids 0 to 54; run it before anything reads names, descriptions or
        /// costs. Entries that pass no flags go through the four-argument constructor, so they are
        /// equippable and not allGreen.
        /// </summary>
        public static void Init()
        {
            // Each entry takes a fixed name string, the CharlieText name, and then effect lines.
            // Each effect line is a percentage prefix joined to a CharlieText stat label, for
            // example "+5% " plus the movespeed label. The last argument is the cost, 10 here.
            relicDesc[RELIC_KITTY] = new RelicDesc("Kitty Chain", CharlieText.relic_kitty, new string[] { "+5% " + CharlieText.relic_movespeed, "-1% " + CharlieText.relic_attack }, 10f);
            relicDesc[RELIC_SKULL] = new RelicDesc("Ivory Skull", CharlieText.relic_skull, new string[] { "+10% " + CharlieText.relic_attack, "-1% " + CharlieText.relic_defense }, 10f);
            relicDesc[RELIC_CROSS] = new RelicDesc("Jeweled Cross", CharlieText.relic_cross, new string[] { "+10% " + CharlieText.relic_defense, "-1% " + CharlieText.relic_cash_get }, 10f);
            relicDesc[RELIC_BOTTLE_OPENER] = new RelicDesc("Mithril Bottle Opener", CharlieText.relic_bottle_opener, new string[] { "+10% " + CharlieText.relic_health_item }, 10f);
            // Many entries pair a bonus with a -1% penalty line on another stat. Single-line
            // entries carry the bonus alone.
            relicDesc[RELIC_DRUM_KEY] = new RelicDesc("Cobalt Drum Key", CharlieText.relic_drum_key, new string[] { "+15% " + CharlieText.relic_anarchi, "-1% " + CharlieText.relic_attack }, 10f);
            relicDesc[RELIC_RED_CUBE] = new RelicDesc("Stress Cube", CharlieText.relic_red_cube, new string[] { "+10% " + CharlieText.relic_attack, "-1% " + CharlieText.relic_anarchi }, 10f);
            relicDesc[RELIC_BOTTLECAP] = new RelicDesc("Silver Bottlecap", CharlieText.relic_bottlecap, new string[] { "+5% " + CharlieText.relic_cash_get }, 10f);
            relicDesc[RELIC_TOY_CAR] = new RelicDesc("Sapphire Car", CharlieText.relic_toy_car, new string[] { "+5% " + CharlieText.relic_movespeed, "-1% " + CharlieText.relic_defense }, 10f);
            // Loot-find and rare-loot bonuses use larger steps (+25% or +50%) than the +5% to +15%
            // stat lines.
            relicDesc[RELIC_KEY] = new RelicDesc("Rusty Key", CharlieText.relic_key, new string[] { "+25% " + CharlieText.relic_loot_find, "-1% " + CharlieText.relic_attack }, 10f);
            relicDesc[RELIC_BUNNY_FOOT] = new RelicDesc("Rabbit's Foot", CharlieText.relic_bunny_foot, new string[] { "+25% " + CharlieText.relic_rare_loot }, 10f);
            // Slots are assigned by constant, not by position, so list order does not matter
            // (eyeball 15 here comes before tooth 10).
            relicDesc[RELIC_EYEBALL] = new RelicDesc("Smockula's Eye", CharlieText.relic_eyeball, new string[] { "+25% " + CharlieText.relic_rare_loot }, 10f);
            relicDesc[RELIC_TOOTH] = new RelicDesc("Smockula's Tooth", CharlieText.relic_tooth, new string[] { "+5% " + CharlieText.relic_leech }, 10f);
            relicDesc[RELIC_NAIL] = new RelicDesc("Moonstone Claw", CharlieText.relic_nail, new string[] { "+5% " + CharlieText.relic_wound, "-1% " + CharlieText.relic_attack }, 10f);
            relicDesc[RELIC_METAL_CROSS] = new RelicDesc("Jasper Cross", CharlieText.relic_metal_cross, new string[] { "+10% " + CharlieText.relic_defense, "-1% " + CharlieText.relic_movespeed }, 10f);
            relicDesc[RELIC_SPARK_PLUG] = new RelicDesc("Spark Plug", CharlieText.relic_spark_plug, new string[] { "+15% " + CharlieText.relic_anarchi, "-1% " + CharlieText.relic_defense }, 10f);
            relicDesc[RELIC_SAFETY_PIN] = new RelicDesc("Safety Pin", CharlieText.relic_safety_pin, new string[] { "+10% " + CharlieText.relic_attack, "-1% " + CharlieText.relic_anarchi }, 10f);
            relicDesc[RELIC_MICROSCOPE] = new RelicDesc("Toy Microscope", CharlieText.relic_microscope, new string[] { "+50% " + CharlieText.relic_rare_loot, "-1% " + CharlieText.relic_attack }, 10f);
            // Regen lines carry a flat "+5 " rather than a percentage.
            relicDesc[RELIC_HEART] = new RelicDesc("Smockula's Heart", CharlieText.relic_heart, new string[] { "+5 " + CharlieText.relic_regen }, 10f);
            relicDesc[RELIC_GEM] = new RelicDesc("Heart of Soul", CharlieText.relic_gem, new string[] { "+5 " + CharlieText.relic_regen }, 10f);
            relicDesc[RELIC_COFFEE] = new RelicDesc("Emerald Mug", CharlieText.relic_coffee, new string[] { "+5% " + CharlieText.relic_movespeed, "-1% " + CharlieText.relic_defense }, 10f);
            // Effect lines with no number are the CharlieText string alone.
            relicDesc[RELIC_SYRINGE] = new RelicDesc("Crystal Syringe", CharlieText.relic_syringe, new string[] { CharlieText.relic_poison_grab }, 10f);
            relicDesc[RELIC_DISHWASHER] = new RelicDesc("Dish Plush", CharlieText.relic_dishwasher, new string[] { "+50% " + CharlieText.relic_rare_loot }, 10f);
            relicDesc[RELIC_BATTERY] = new RelicDesc("Car Battery", CharlieText.relic_battery, new string[] { CharlieText.relic_shocking_throw }, 10f);
            relicDesc[RELIC_GAMEPAD] = new RelicDesc("Xbox360 Controller", CharlieText.relic_gamepad, new string[] { "+50% " + CharlieText.relic_loot_find }, 10f);
            relicDesc[RELIC_PICK] = new RelicDesc("Mookite Pick", CharlieText.relic_pick, new string[] { "+5% " + CharlieText.relic_movespeed }, 10f);
            relicDesc[RELIC_TAPE] = new RelicDesc("Epic Mix Tape", CharlieText.relic_mixtape, new string[] { "+5% " + CharlieText.relic_crits }, 10f);
            relicDesc[RELIC_GOO] = new RelicDesc("Super Goo", CharlieText.relic_goo, new string[] { "+5% " + CharlieText.relic_jump }, 10f);
            relicDesc[RELIC_LIGHTER] = new RelicDesc("Iron Lighter", CharlieText.relic_lighter, new string[] { CharlieText.relic_fire_bullets }, 10f);
            relicDesc[RELIC_MONOCLE] = new RelicDesc("Opal Monocle", CharlieText.relic_monocle, new string[] { "+25% " + CharlieText.relic_loot_find }, 10f);
            relicDesc[RELIC_SPORK] = new RelicDesc("Spoonfork", CharlieText.relic_spork, new string[] { "+10% " + CharlieText.relic_health_item }, 10f);
            relicDesc[RELIC_SPIDERRING] = new RelicDesc("Spider Ring", CharlieText.relic_spiderring, new string[] { "+5% " + CharlieText.relic_jump }, 10f);
            // The only entry with cost 50 and the only one marked not equippable; allGreen stays
            // false.
            relicDesc[RELIC_TAT_COUPON] = new RelicDesc("Tattoo Coupon", CharlieText.relic_tatcoupon, new string[] { CharlieText.relic_1_free_tattoo }, 50f, false, false);
            relicDesc[RELIC_TOOTHBRUSH] = new RelicDesc("Blessed Toothbrush", CharlieText.relic_toothbrush, new string[] { CharlieText.relic_acid_resist }, 10f);
            relicDesc[RELIC_BANDAGE] = new RelicDesc("Dirty Bandage", CharlieText.relic_bandage, new string[] { CharlieText.relic_wound_resist }, 10f);
            relicDesc[RELIC_GEAR] = new RelicDesc("Mithril Cog", CharlieText.relic_gear, new string[] { CharlieText.relic_sturdy_weapons }, 10f);
            relicDesc[RELIC_RAINBOW] = new RelicDesc("Solid Rainbow", CharlieText.relic_rainbow, new string[] { CharlieText.relic_rainbow_power }, 10f);
            relicDesc[RELIC_BRAIN] = new RelicDesc("Smockula's Brain", CharlieText.relic_brain, new string[] { "+50% " + CharlieText.relic_anarchi }, 10f);
            relicDesc[RELIC_LIVER] = new RelicDesc("Smockula's Liver", CharlieText.relic_liver, new string[] { CharlieText.relic_drunk_resist }, 10f);
            relicDesc[RELIC_ICEPACK] = new RelicDesc("Ancient Ice Pack", CharlieText.relic_icepack, new string[] { "+5% " + CharlieText.relic_cooldown }, 10f);
            // Every entry from here to the end passes equippable true and allGreen true, so only
            // ids 39 to 54 have allGreen set.
            relicDesc[RELIC_HAMMER] = new RelicDesc("Silver Hammer", CharlieText.relic_hammer, new string[] { CharlieText.relic_props_1, CharlieText.relic_props_2 }, 10f, true, true);
            relicDesc[RELIC_GLITCH] = new RelicDesc("Build Failed", CharlieText.relic_glitch, new string[] { CharlieText.relic_glitch_1, CharlieText.relic_glitch_2 }, 10f, true, true);
            // Some allGreen entries still use a percentage line, here +5% weapon damage, while
            // most take two plain CharlieText lines.
            relicDesc[RELIC_CHARLIE_BUTTON] = new RelicDesc("Anarchy Pin", CharlieText.relic_charlie, new string[] { "+5% " + CharlieText.relic_weapon_damage }, 10f, true, true);
            relicDesc[RELIC_LESTER_BUTTON] = new RelicDesc("\"The Cause\"", CharlieText.relic_lester, new string[] { "+5% " + CharlieText.relic_cooldown }, 10f, true, true);
            relicDesc[RELIC_TOMMY_BUTTON] = new RelicDesc("Robot Button", CharlieText.relic_tommy, new string[] { CharlieText.relic_tommy_1, CharlieText.relic_tommy_2 }, 10f, true, true);
            relicDesc[RELIC_REX_BUTTON] = new RelicDesc("Trash Pin", CharlieText.relic_rex, new string[] { CharlieText.relic_rex_1, CharlieText.relic_rex_2 }, 10f, true, true);
            relicDesc[RELIC_KELLY_BUTTON] = new RelicDesc("Star Button", CharlieText.relic_kelly, new string[] { CharlieText.relic_kelly_1, CharlieText.relic_kelly_2 }, 10f, true, true);
            relicDesc[RELIC_DISC] = new RelicDesc("3.5\" Floppy", CharlieText.relic_disc, new string[] { CharlieText.relic_disc_1, CharlieText.relic_disc_2 }, 10f, true, true);
            relicDesc[RELIC_DOLL] = new RelicDesc("Creepy Doll", CharlieText.relic_doll, new string[] { CharlieText.relic_doll_1, CharlieText.relic_doll_2 }, 10f, true, true);
            relicDesc[RELIC_TAPE_ROLL] = new RelicDesc("Haunted Tape", CharlieText.relic_tape, new string[] { CharlieText.relic_tape_1, CharlieText.relic_tape_2 }, 10f, true, true);
            relicDesc[RELIC_GOLDEN_TICKET] = new RelicDesc("Golden Ticket", CharlieText.relic_ticket, new string[] { CharlieText.relic_ticket_1, CharlieText.relic_ticket_2 }, 10f, true, true);
            relicDesc[RELIC_CORRUPTION_ORB] = new RelicDesc("Corruption Orb", CharlieText.relic_orb, new string[] { CharlieText.relic_orb_1, CharlieText.relic_orb_2 }, 10f, true, true);
            relicDesc[RELIC_MAGNIFYING_GLASS] = new RelicDesc("Magnifying Glass", CharlieText.relic_glass, new string[] { CharlieText.relic_glass_1, CharlieText.relic_glass_2 }, 10f, true, true);
            relicDesc[RELIC_PLAGUE] = new RelicDesc("Pestilence Vial", CharlieText.relic_vial, new string[] { CharlieText.relic_vial_1, CharlieText.relic_vial_2 }, 10f, true, true);
            relicDesc[RELIC_SCALE] = new RelicDesc("Diamond Scale", CharlieText.relic_scale, new string[] { CharlieText.relic_scale_1, CharlieText.relic_scale_2 }, 10f, true, true);
            relicDesc[RELIC_OREGANO] = new RelicDesc("Bag of Oregano", CharlieText.relic_oregano, new string[] { CharlieText.relic_oregano_1, CharlieText.relic_oregano_2 }, 10f, true, true);
        }

        /// <summary>
        /// One relic's display data: a fixed name, a text name, description lines, a cost and two
        /// flags.
        /// </summary>
        public class RelicDesc
        {
            /// <summary>
            /// The literal name passed first to the constructor, kept as a plain string.
            /// </summary>
            public string nameStr;
            /// <summary>
            /// StringBuilder copy of the CharlieText name given as the second argument.
            /// </summary>
            public StringBuilder name;
            /// <summary>
            /// One StringBuilder per effect line, in the order given.
            /// </summary>
            public StringBuilder[] desc;
            /// <summary>
            /// 10 for every relic Init sets, except the tattoo coupon at 50.
            /// </summary>
            public float cost;
            /// <summary>
            /// True unless passed false; in Init only the tattoo coupon clears it.
            /// </summary>
            public bool equippable;
            /// <summary>
            /// False unless passed true.
            /// </summary>
            public bool allGreen;

            /// <summary>
            /// Short form that defaults to equippable true and allGreen false.
            /// </summary>
            public RelicDesc(string origName, string name, string[] desc, float cost)
            {
                Init(origName, name, desc, cost, true, false);
            }

            /// <summary>
            /// Full form, used where either flag differs from the short form's defaults.
            /// </summary>
            public RelicDesc(string origName, string name, string[] desc, float cost, bool equippable, bool allGreen)
            {
                Init(origName, name, desc, cost, equippable, allGreen);
            }

            /// <summary>
            /// Shared by both constructors so the fields are set in one place. desc must not be
            /// null, since its Length sizes the array; an empty desc gives a zero-length array.
            /// </summary>
            private void Init(string origName, string name, string[] desc, float cost, bool equippable, bool allGreen)
            {
                nameStr = origName;
                this.name = new StringBuilder(name);
                this.desc = new StringBuilder[desc.Length];
                this.allGreen = allGreen;
                // Each string goes into its own StringBuilder, so editing one relic's builder
                // leaves the source strings and other relics untouched.
                for (int i = 0; i < desc.Length; i++)
                {
                    this.desc[i] = new StringBuilder(desc[i]);
                }
                this.cost = cost;
                this.equippable = equippable;
            }
        }
    }
}
