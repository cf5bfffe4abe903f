/*
 * Lager yeast turns each wort into its lager: red wort (3) gives beer 0, bitter wort (8) gives 1,
 * sweet wort (9) gives 2 and rich wort (10) gives 3. The beer comes from Game1.food.GetBeerCraft
 * and is stored through CreateLoot, whose 1 or 0 is returned. Any other def returns 0 without
 * making loot.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    public class LagerYeast : MiscItemDef
    {
        public LagerYeast()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5f;
            SetString(new string[] { CharlieText.item_lager_yeast, CharlieText.item_yeast_1, CharlieText.item_yeast_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Sprite 9, while the def id is 7.
            Draw(loc, scale, 9);
        }

        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 3)
            {
                Loot add = new Loot();
                add.food = Game1.food.GetBeerCraft(0);
                return CreateLoot(add, me, p);
            }
            if (other.def == 9)
            {
                Loot loot2 = new Loot();
                loot2.food = Game1.food.GetBeerCraft(2);
                return CreateLoot(loot2, me, p);
            }
            if (other.def == 8)
            {
                Loot loot3 = new Loot();
                loot3.food = Game1.food.GetBeerCraft(1);
                return CreateLoot(loot3, me, p);
            }
            if (other.def == 10)
            {
                Loot loot4 = new Loot();
                loot4.food = Game1.food.GetBeerCraft(3);
                return CreateLoot(loot4, me, p);
            }
            return 0;
        }
    }
}
