/*
 * Registers the misc item definitions. Init fills the names first, then itemDef with one
 * MiscItemDef subclass per MISC_ITEM_ id, so itemDef[id], items[id] and the constant all refer to
 * the same item. MiscItem's copy constructor and GameMiscItemDraw index itemDef by a MiscItem's
 * def, so Init has to run before any MiscItem is copied or drawn. The BEER_ ids are a separate
 * numbering for brewed beers and match the values the brewing definitions pass to
 * Game1.food.GetBeerCraft.
 */
namespace CharlieWin.loot.miscItems {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;

    public class MiscItemCatalog
    {
        /// <summary>
        /// Beer ids 0 to 7 cover red, bitter, sweet and rich, first as lagers and then as ales, so
        /// an ale id is its lager id plus 4. For example, red wort with lager yeast gives 0 and
        /// with ale yeast gives 4.
        /// </summary>
        public const int BEER_RED_LAGER = 0;
        public const int BEER_BITTER_LAGER = 1;
        public const int BEER_SWEET_LAGER = 2;
        public const int BEER_RICH_LAGER = 3;
        public const int BEER_RED_ALE = 4;
        public const int BEER_BITTER_ALE = 5;
        public const int BEER_SWEET_ALE = 6;
        public const int BEER_RICH_ALE = 7;
        /// <summary>
        /// Misc item ids run from 0 to 21, written partly in hex: 0x10 to 0x13 are 16 to 19, 20 is
        /// decimal, and 0x15 is 21.
        /// </summary>
        public const int MISC_ITEM_BREAKDOWN = 0;
        public const int MISC_ITEM_AGED_MALT = 1;
        public const int MISC_ITEM_GOLD_BARLEY = 2;
        public const int MISC_ITEM_RED_WORT = 3;
        public const int MISC_ITEM_ALE_YEAST = 4;
        public const int MISC_ITEM_WHITE_MALT = 5;
        public const int MISC_ITEM_RED_BARLEY = 6;
        public const int MISC_ITEM_LAGER_YEAST = 7;
        public const int MISC_ITEM_BITTER_WORT = 8;
        public const int MISC_ITEM_SWEET_WORT = 9;
        public const int MISC_ITEM_RICH_WORT = 10;
        public const int MISC_ITEM_WHITE_DYE = 11;
        public const int MISC_ITEM_RED_DYE = 12;
        public const int MISC_ITEM_ORANGE_DYE = 13;
        public const int MISC_ITEM_YELLOW_DYE = 14;
        public const int MISC_ITEM_GREEN_DYE = 15;
        public const int MISC_ITEM_BLUE_DYE = 0x10;
        public const int MISC_ITEM_PURPLE_DYE = 0x11;
        public const int MISC_ITEM_BLACK_DYE = 0x12;
        public const int MISC_ITEM_TRANS_DYE = 0x13;
        public const int MISC_ITEM_GOO_DYE = 20;
        public const int MISC_ITEM_GRAY_DYE = 0x15;
        /// <summary>
        /// 0x16 is 22, the item count, which is also the size of itemDef.
        /// </summary>
        public const int TOTAL_MISC_ITEMS = 0x16;
        /// <summary>
        /// Null until Init. Each slot holds one definition object shared by every MiscItem whose
        /// def is that index.
        /// </summary>
        public static MiscItemDef[] itemDef;
        /// <summary>
        /// Names in the same order as the ids; for example, items[8] is "BitterWort".
        /// </summary>
        public static string[] items;

        public static void Init()
        {
            // Names are set before definitions, so both arrays are ready when Init returns.
            InitNames();
            // A fresh array on each call, so running Init again replaces every definition object.
            itemDef = new MiscItemDef[0x16];
            itemDef[0] = new miscItemDefs.BreakDown();
            itemDef[1] = new miscItemDefs.AgedMalt();
            itemDef[2] = new miscItemDefs.GoldBarley();
            itemDef[3] = new miscItemDefs.RedWort();
            itemDef[4] = new miscItemDefs.AleYeast();
            itemDef[5] = new miscItemDefs.WhiteMalt();
            itemDef[6] = new miscItemDefs.RedBarley();
            itemDef[7] = new miscItemDefs.LagerYeast();
            itemDef[8] = new miscItemDefs.BitterWort();
            itemDef[9] = new miscItemDefs.SweetWort();
            itemDef[10] = new miscItemDefs.RichWort();
            itemDef[11] = new miscItemDefs.WhiteDye();
            itemDef[12] = new miscItemDefs.RedDye();
            itemDef[13] = new miscItemDefs.OrangeDye();
            itemDef[14] = new miscItemDefs.YellowDye();
            itemDef[15] = new miscItemDefs.GreenDye();
            itemDef[0x10] = new miscItemDefs.BlueDye();
            itemDef[0x11] = new miscItemDefs.PurpleDye();
            itemDef[0x12] = new miscItemDefs.BlackDye();
            itemDef[0x13] = new miscItemDefs.TransDye();
            itemDef[20] = new miscItemDefs.GooDye();
            itemDef[0x15] = new miscItemDefs.GrayDye();
        }

        public static void InitNames()
        {
            items = new string[] { "BreakDown", "AgedMalt", "GoldBarley", "RedWort", "AleYeast", "WhiteMalt", "RedBarley", "LagerYeast", "BitterWort", "SweetWort", "RichWort", "WhiteDye", "RedDye", "OrangeDye", "YellowDye", "GreenDye", "BlueDye", "PurpleDye", "BlackDye", "TransDye", "GooDye", "GrayDye" };
        }
    }
}
