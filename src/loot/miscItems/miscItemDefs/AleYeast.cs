/*
 * Ale yeast turns each wort into its ale: red wort (3) gives beer 4, bitter wort (8) gives 5,
 * sweet wort (9) gives 6 and rich wort (10) gives 7. The beer comes from Game1.food.GetBeerCraft
 * and is stored through CreateLoot, whose 1 or 0 is returned. Any other def returns 0 without
 * making loot.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    public class AleYeast : MiscItemDef
    {
        public AleYeast()
        {
            combinable = true;
            usable = false;
            // Marked brewOnly like the other brewing ingredients, while the dyes leave it false.
            brewOnly = true;
            price = 5f;
            SetString(new string[] { CharlieText.item_ale_yeast, CharlieText.item_yeast_1, CharlieText.item_yeast_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 3);
        }

        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 3)
            {
                Loot add = new Loot();
                add.food = Game1.food.GetBeerCraft(4);
                return CreateLoot(add, me, p);
            }
            if (other.def == 9)
            {
                Loot loot2 = new Loot();
                loot2.food = Game1.food.GetBeerCraft(6);
                return CreateLoot(loot2, me, p);
            }
            if (other.def == 8)
            {
                Loot loot3 = new Loot();
                loot3.food = Game1.food.GetBeerCraft(5);
                return CreateLoot(loot3, me, p);
            }
            if (other.def == 10)
            {
                Loot loot4 = new Loot();
                loot4.food = Game1.food.GetBeerCraft(7);
                return CreateLoot(loot4, me, p);
            }
            return 0;
        }
    }
}
