/*
 * A misc item instance is just a catalog index and a flags word. The copy constructor copies both
 * and then calls the definition's Copy hook, which is empty in the base MiscItemDef.
 */
namespace CharlieWin.loot.miscItems {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;

    public class MiscItem
    {
        public int def;
        public int flags;

        public MiscItem(int def, int flags)
        {
            this.def = def;
            this.flags = flags;
        }

        public MiscItem(MiscItem miscItem)
        {
            this.def = miscItem.def;
            this.flags = miscItem.flags;
            MiscItemCatalog.itemDef[this.def].Copy(this, miscItem);
        }
    }
}
