/*
 * Every test first calls InBar to get a local game in the bar with the inventory closed. It then
 * acts inside game.Do, and uses WaitFor where an effect only lands over later frames. Methods this
 * code does not call directly are reached by name through Call. All tests share the one
 * RunningGame fixture, so a test puts back shared state that later tests could trip over, such as
 * an enemy's fields, the inventory mode or the ini file.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CharlieWin.character;
using CharlieWin.loot;
using CharlieWin.loot.miscItems;
using CharlieWin.magic;
using CharlieWin.player;
using CharlieWin.player.inv;
using ClothesEdit.character;
using ClothesEdit.clothes;
using FoodEdit.food;
using Xunit;
using static CharlieWin.Tests.RunningGame;

namespace CharlieWin.Tests
{
    // Inventory, shops and crafting in the bar: a local game is started from the
    // main menu and the party is sent to the bar, where the shop counter, racks, bartender, inker,
    // mash and ferment stations stand. Purchases, combines and uses go through the game's own
    // methods, the ones its input reaches.
    [Collection(RunningGameCollection.NAME)]
    public class InventoryJobTests
    {
        /// <summary>
        /// The shared fixture injected by the collection. Tests in one collection run one at a
        /// time, so only one test drives the game at once.
        /// </summary>
        readonly RunningGame game;
        public InventoryJobTests(RunningGame game) { this.game = game; }

        /// <summary>
        /// The first character, together with the player mapped to it below, is the one every test
        /// buys, eats and casts with.
        /// </summary>
        static Character Hero => Game1.character[0];
        static Player P => Game1.gamerPlayerMap.GetPlayer(Game1.character[0]);

        [Fact]
        public void InventoryOpensWithItsKeyAndEatsWearsAndDrops()
        {
            InBar();
            // The same key opens the inventory and shuts it again, so the test waits for each
            // state in turn.
            game.Press("Escape");
            game.WaitFor(() => P.inv.active, 5);
            game.Press("Escape");
            game.WaitFor(() => !P.inv.active, 5);

            game.Do(() =>
            {
                int food = P.inv.AddItem(Food("Burger"));
                // With a count of 1, a single use empties the slot, which the null check then
                // proves.
                P.inv.invLoot[food].count = 1;
                // Starting from 100, any later rise in hp shows that the food healed the hero.
                Hero.hp = 100;
                P.inv.invLoot[food].Use(Hero, P);
                Assert.Null(P.inv.invLoot[food].food);
            });
            // Healing comes in over the next frames.
            game.WaitFor(() => Hero.hp > 100, 5);

            game.Do(() =>
            {
                int hat = P.inv.AddItem(Game1.clothes.GetRandomClothes(Clothes.TYPE_HAT));
                P.inv.invLoot[hat].Use(Hero, P);
                // Wearing the hat stores its inventory slot in the hero's clothes index for hats.
                Assert.Equal(hat, Hero.stats.clothesInvIdx[Clothes.TYPE_HAT]);

                // A breakdown prop is set down as a smashable.
                int props = Game1.sMan.smashable.Count(s => s.exists);
                int prop = AddMisc(MiscItemCatalog.MISC_ITEM_BREAKDOWN);
                P.inv.invLoot[prop].Use(Hero, P);
                Assert.Equal(props + 1, Game1.sMan.smashable.Count(s => s.exists));
                Assert.Null(P.inv.invLoot[prop].miscItem);

                int dye = AddMisc(MiscItemCatalog.MISC_ITEM_GRAY_DYE);
                P.inv.invLoot[dye].Drop(Hero);
                Assert.Null(P.inv.invLoot[dye].miscItem);
            });
        }

        // Aggroed enemies keep the inventory shut; without them it opens.
        [Fact]
        public void InventoryIsRefusedWhileAnAggroedEnemyIsNear()
        {
            InBar();
            game.Do(() =>
            {
                Assert.True(P.TryShowInv(Hero));
                Character foe = Game1.character[Character.PLAYER_MAX];
                // The foe's fields are saved and put back before the asserts run. A failing assert
                // therefore cannot leave an aggroed enemy behind for later tests.
                bool exists = foe.exists, activated = foe.activated, aggrod = foe.aggrod;
                float hp = foe.hp;
                Character.Team team = foe.team;
                foe.exists = foe.activated = foe.aggrod = true;
                foe.hp = 10;
                foe.team = Character.Team.BadGuys;
                bool shown = P.TryShowInv(Hero);
                foe.exists = exists; foe.activated = activated; foe.aggrod = aggrod; foe.hp = hp; foe.team = team;
                Assert.False(shown);
                // A refusal also sets this frame counter.
                Assert.True(P.cantBringupInvFrame > 0);
            });
        }

        [Fact]
        public void ShopSellsAWornGarmentAndFoodForCashAndKeepsItsStock()
        {
            InBar();
            game.Do(() =>
            {
                // The first existing actor holding a garment of the plain clothes type, which is
                // one of the racks.
                int rack = Actors().First(i => Game1.actorMgr.actor[i].clothes != null && Game1.actorMgr.actor[i].clothes.type == Clothes.TYPE_CLOTHES);
                Clothes c = Game1.actorMgr.actor[rack].clothes;
                float price = c.attribs.price;
                // Stat requirements: too weak a hero is refused even with the cash.
                for (int i = 0; i < 4; i++) Hero.stats.stat[i] = 0;
                P.cash = price + 100;
                // This step runs only when the zeroed stats fall short. A garment with no
                // requirement skips it, and the stats then stay zero but are good enough.
                if (!Hero.stats.GetGoodEnough(c))
                {
                    TryBuy(rack);
                    Assert.Equal(price + 100, P.cash);
                    // The stats are raised so the purchases below cannot be refused on
                    // requirements.
                    for (int i = 0; i < 4; i++) Hero.stats.stat[i] = 100;
                }
                // Too little cash: refused.
                P.cash = price - 0.5f;
                TryBuy(rack);
                Assert.Equal(price - 0.5f, P.cash);

                P.cash = price + 10;
                TryBuy(rack);
                // The hero has price + 10 and pays the price, leaving 10.
                Assert.Equal(10, P.cash, 2);
                // A bought garment is worn at once, so the clothes index points at its slot.
                int slot = Hero.stats.clothesInvIdx[Clothes.TYPE_CLOTHES];
                Assert.Equal(price, P.inv.invLoot[slot].clothes.attribs.price);

                int bartender = Actors().First(i => Game1.actorMgr.actor[i].food != null);
                float foodPrice = Game1.actorMgr.actor[bartender].food.price;
                int before = FoodCount();
                TryBuy(bartender);
                // Food bought after the garment comes out of the remaining 10.
                Assert.Equal(10 - foodPrice, P.cash, 2);
                Assert.Equal(before + 1, FoodCount());
            });

            // The racks keep their stock when the bar is opened again.
            string[] stock = null;
            // The stock is captured as each rack's catalog index and price, so a reroll on
            // reopening would change the strings.
            game.Do(() => stock = RackStock());
            game.OpenMap("bar", true);
            game.Do(() => Assert.Equal(stock, RackStock()));
        }

        [Fact]
        public void SellingAnItemPaysAQuarterOfItsPriceAndRemovesIt()
        {
            InBar();
            game.Do(() =>
            {
                int idx = P.inv.AddItem(Food("Chixburger"));
                P.inv.invLoot[idx].count = 1;
                P.inv.active = true;
                P.inv.invMode = PlayerInv.INV_MODE_SELL;
                P.inv.selY = 0;
                // The code searches row 0 for the grid column whose cell maps to the new slot.
                // First throws if none of the first 100 columns does.
                P.inv.selX = Enumerable.Range(0, 100).First(x => (int)Call(P.inv, "GetItemIdx", x, 0, Hero) == idx);
                float cash = P.cash, price = P.inv.invLoot[idx].food.price;
                Call(P.inv, "SellItem", Hero);
                // A sale pays a quarter of the price: a food priced 8 would add 2.
                Assert.Equal(cash + price / 4f, P.cash, 2);
                Assert.Null(P.inv.invLoot[idx].food);
                // The inventory is put back in normal mode so later tests do not start in sell
                // mode.
                P.inv.active = false;
                P.inv.invMode = PlayerInv.INV_MODE_NORMAL;
            });
        }

        [Fact]
        public void QuickHealEatsHealingFoodAndQuickMPRefillsACooldown()
        {
            InBar();
            game.Do(() =>
            {
                P.inv.AddItem(Food("Fries"));
                Hero.hp = 50;
                // Quick heal picks a healing food by itself. The cooldown it starts shows that it
                // acted.
                P.inv.UseHealth(Hero);
                Assert.True(Hero.charUpdate.quickHPCooldown > 0);
            });
            game.WaitFor(() => Hero.hp > 50, 5);
            int mpFood = 0;
            game.Do(() =>
            {
                // The first catalog food that restores MP and no HP, so quick MP has something to
                // eat.
                P.inv.AddItem(new Food(Game1.food.food.First(f => f.mp > 0 && f.hp == 0)));
                // This counts every MP food held, including any left over from earlier tests, so
                // the check afterwards can be exact.
                mpFood = P.inv.invLoot.Where(l => l.food != null && l.food.mp > 0).Sum(l => l.count);
                P.magic.coolDown[0] = 30;
                P.inv.UseMP(Hero);
                // Exactly one MP food is eaten.
                Assert.Equal(mpFood - 1, P.inv.invLoot.Where(l => l.food != null && l.food.mp > 0).Sum(l => l.count));
            });
            // The cooldown drains over the next frames, far faster than its own 0.5 a second.
            game.WaitFor(() => P.magic.coolDown[0] < 20, 3);
        }

        // A tattoo from the inker unlocks its spell, which then casts with the Anar-Chi trigger.
        [Fact]
        public void TattooUnlocksASpellThatCastsWithTheTrigger()
        {
            InBar();
            int ink = 0;
            float price = 0;
            game.Do(() =>
            {
                // The inker is the first existing actor with a nonzero ink. The ink number indexes
                // the spells directly but the tattoo flags minus one.
                int inker = Actors().First(i => Game1.actorMgr.actor[i].ink > 0);
                ink = Game1.actorMgr.actor[inker].ink;
                // The tattoo is cleared so the hero does not already own the one on sale.
                Hero.stats.tattoo[ink - 1] = false;
                // The price comes from the hero's own spell catalog entry, found at defIdx plus
                // five per band.
                price = Magic.charSpellCatalog[Hero.defIdx + Hero.band * 5].spell[ink].tattooPrice;
                P.cash = price + 5;
                Call(P.ink, "TryBuy", Hero, inker, false);
                // Paying the price out of price + 5 leaves 5.
                Assert.Equal(5, P.cash, 2);
            });
            // A trial's upsell for an unlock (an earlier test's brew, or this tattoo's) pauses play:
            // it goes while the ink runs, and before the cast.
            game.WaitFor(() => { NoMessage(); return Hero.stats.tattoo[ink - 1]; }, 15);
            Assert.True(Hero.stats.HasMagic(ink));
            // The special slot holding the new spell decides which face key below casts it.
            int slot = Enumerable.Range(0, 4).First(i => Hero.stats.specialSlot[i] == ink);
            NoMessage();
            // The hero waits for idle so the cast is not blocked by the tattoo animation.
            game.WaitFor(() => Hero.cAnim.animName == "idle", 10);
            // With the cooldown at zero, the rise checked at the end can only come from this cast.
            game.Do(() => P.magic.coolDown[ink] = 0);
            string[] face = { "u", "o", "space", "e" };
            // Xdotool focuses the visible game window and holds r down while a face key is
            // pressed.
            Xdotool("search --sync --onlyvisible --name . windowfocus --sync keydown r");
            // This gives the held key time to register before the face key arrives.
            game.Wait(0.3);
            game.Press(face[slot]);
            Xdotool("keyup r");
            game.WaitFor(() => P.magic.coolDown[ink] > 1, 5);
        }

        // A tattoo coupon pays for a tattoo in place of cash: one coupon of a stack of two goes.
        [Fact]
        public void TattooCouponPaysForOneTattoo()
        {
            InBar();
            int ink = 0;
            game.Do(() =>
            {
                // Earlier copies of relic 31 are cleared so the stack holds exactly the two added
                // below.
                foreach (InvLoot l in P.inv.invLoot) if (l.relic == 31) l.relic = -1;
                int coupon = P.inv.AddLoot(new Loot { relic = 31 });
                P.inv.AddLoot(new Loot { relic = 31 });
                int inker = Actors().First(i => Game1.actorMgr.actor[i].ink > 0);
                ink = Game1.actorMgr.actor[inker].ink;
                Hero.stats.tattoo[ink - 1] = false;
                // With no cash, only the coupon can pay; the stack drops from two to one.
                P.cash = 0;
                Call(P.ink, "TryBuy", Hero, inker, false);
                Assert.Equal(0, P.cash);
                Assert.Equal((31, 1), (P.inv.invLoot[coupon].relic, P.inv.invLoot[coupon].count));
            });
            game.WaitFor(() => { NoMessage(); return Hero.stats.tattoo[ink - 1]; }, 15);
        }

        [Fact]
        public void DyeRecoloursAGarment()
        {
            InBar();
            game.Do(() =>
            {
                Clothes shirt = Game1.clothes.GetRandomClothes(Clothes.TYPE_CLOTHES);
                int target = P.inv.AddItem(shirt);
                // The first layer is set to white so any recolour shows as a change.
                P.inv.invLoot[target].clothes.layer[0].r = P.inv.invLoot[target].clothes.layer[0].g = P.inv.invLoot[target].clothes.layer[0].b = 1;
                int dye = AddMisc(MiscItemCatalog.MISC_ITEM_BLUE_DYE);
                P.inv.invMode = PlayerInv.INV_MODE_NORMAL;
                // A combine source of -1 means none is selected. The first TryCombine picks the
                // source and the second applies it to the target.
                P.inv.combineSrc = -1;
                Call(P.inv, "TryCombine", dye, Hero);
                Call(P.inv, "TryCombine", target, Hero);
                ClothesLayer l = P.inv.invLoot[target].clothes.layer[0];
                Assert.NotEqual((1f, 1f, 1f), (l.r, l.g, l.b));
                Assert.Null(P.inv.invLoot[dye].miscItem);
            });
        }

        // Barley and malt make wort at the mash station, wort and yeast a beer at the ferment
        // station; brewing ingredients do not combine in the plain inventory.
        [Fact]
        public void MashAndFermentBrewABeer()
        {
            InBar();
            game.Do(() =>
            {
                int barley = AddMisc(MiscItemCatalog.MISC_ITEM_GOLD_BARLEY);
                int malt = AddMisc(MiscItemCatalog.MISC_ITEM_AGED_MALT);
                P.inv.combineSrc = -1;
                P.inv.invMode = PlayerInv.INV_MODE_NORMAL;
                Call(P.inv, "TryCombine", barley, Hero);
                // In normal mode the barley is not taken as a source, so nothing is selected.
                Assert.Equal(-1, P.inv.combineSrc);

                P.inv.invMode = PlayerInv.INV_MODE_MASH;
                Call(P.inv, "TryCombine", barley, Hero);
                Call(P.inv, "TryCombine", malt, Hero);
                // The last slot holding bitter wort is the one the mash just made.
                int wort = Enumerable.Range(0, P.inv.invLoot.Length).Last(i => P.inv.invLoot[i].miscItem != null && P.inv.invLoot[i].miscItem.def == MiscItemCatalog.MISC_ITEM_BITTER_WORT);
                Assert.Null(P.inv.invLoot[barley].miscItem);

                int yeast = AddMisc(MiscItemCatalog.MISC_ITEM_ALE_YEAST);
                P.inv.invMode = PlayerInv.INV_MODE_FERMENT;
                // Beers are counted as foods whose flags equal booze, taken before and after
                // fermenting.
                int beers = P.inv.invLoot.Count(l => l.food != null && l.food.flags == FoodEdit.food.Food.FLAGS_BOOZE);
                Call(P.inv, "TryCombine", wort, Hero);
                Call(P.inv, "TryCombine", yeast, Hero);
                Assert.Equal(beers + 1, P.inv.invLoot.Count(l => l.food != null && l.food.flags == FoodEdit.food.Food.FLAGS_BOOZE));
                P.inv.invMode = PlayerInv.INV_MODE_NORMAL;
            });
        }

        [Fact]
        public void RelicsSwitchOnUpToTheActiveLimitAndOff()
        {
            InBar();
            game.Do(() =>
            {
                // All relics are switched off first so the limit applies from zero.
                for (int i = 0; i < Hero.stats.relics.activated.Length; i++) Hero.stats.relics.activated[i] = false;
                int[] relics = Enumerable.Range(0, RelicMgr.relicDesc.Length).Where(r => RelicMgr.relicDesc[r].equippable).Take(3).ToArray();
                int[] slots = relics.Select(r => P.inv.AddLoot(new Loot { relic = r })).ToArray();
                foreach (int s in slots) P.inv.invLoot[s].Use(Hero, P);
                // With nothing active, the first two switch on and the third is refused at the
                // limit.
                Assert.Equal(new[] { true, true, false }, relics.Select(r => Hero.stats.relics.activated[r]));
                P.inv.invLoot[slots[0]].Use(Hero, P);
                P.inv.invLoot[slots[2]].Use(Hero, P);
                // Switching the first off frees a place, so the third then switches on.
                Assert.Equal(new[] { false, true, true }, relics.Select(r => Hero.stats.relics.activated[r]));
            });
        }

        // The bar's shop also sells a misc item (a dye) and a relic: both paid for, both carried.
        [Fact]
        public void ShopSellsAMiscItemAndARelic()
        {
            InBar();
            game.Do(() =>
            {
                int misc = Actors().First(i => Game1.actorMgr.actor[i].miscItem > -1);
                int relic = Actors().First(i => Game1.actorMgr.actor[i].relic > -1);
                int item = Game1.actorMgr.actor[misc].miscItem, r = Game1.actorMgr.actor[relic].relic;
                // The cash is exactly the sum of both prices, so paying for both leaves 0.
                P.cash = MiscItemCatalog.itemDef[item].price + RelicMgr.relicDesc[r].cost;
                TryBuy(misc);
                TryBuy(relic);
                Assert.Equal(0, P.cash, 2);
                Assert.Contains(P.inv.invLoot, l => l.miscItem != null && l.miscItem.def == item);
                Assert.Contains(P.inv.invLoot, l => l.relic == r);
            });
        }

        // Any message and the pause it brings are put away.
        void NoMessage() => game.Do(() => { Game1.menu.messageMgr.Kill(); if (GameStateManager.pause) GameStateManager.Unpause(); });

        /// <summary>
        /// First throws if the catalog has no food of that name.
        /// </summary>
        static Food Food(string name) => new Food(Game1.food.food.First(f => f.name.ToString() == name));

        static int AddMisc(int def) => P.inv.AddLoot(new Loot { miscItem = new MiscItem(def, 0) });

        static int FoodCount() => P.inv.invLoot.Where(l => l.food != null).Sum(l => l.count);

        /// <summary>
        /// The indices of the actors that exist in the loaded map.
        /// </summary>
        static int[] Actors() => Enumerable.Range(0, Game1.actorMgr.actor.Length).Where(i => Game1.actorMgr.actor[i].exists).ToArray();

        static string[] RackStock() => Actors().Where(i => Game1.actorMgr.actor[i].clothes != null)
            .Select(i => Game1.actorMgr.actor[i].clothes.clothesCatalogIdx + " " + Game1.actorMgr.actor[i].clothes.attribs.price).ToArray();

        static void TryBuy(int actor) => Call(P.buy, "TryBuy", actor, false, Hero);

        // In a local game's bar with no message, pause or open inventory left over.
        void InBar()
        {
            game.ToLocalGame();
            game.OpenMap("bar", false);
            // Inventory state is reset each time because a test may fail while it is open or in
            // another mode.
            game.Do(() => { P.inv.active = false; P.inv.invMode = PlayerInv.INV_MODE_NORMAL; P.inv.combineSrc = -1; });
        }

        // With the Revamp cheat "money never decreases" on, a purchase and a tattoo leave the cash.
        [Fact]
        public void MoneyNeverDecreasesCheatKeepsTheCash()
        {
            InBar();
            string ini = File.ReadAllText("Revamp_Configuration.ini");
            try
            {
                // Only the value after the key is replaced, so the rest of the file is kept.
                File.WriteAllText("Revamp_Configuration.ini", Regex.Replace(ini, "moneyNeverDecreases = \\w+", "moneyNeverDecreases = true"));
                game.Do(() =>
                {
                    int bartender = Actors().First(i => Game1.actorMgr.actor[i].food != null);
                    int inker = Actors().First(i => Game1.actorMgr.actor[i].ink > 0);
                    Hero.stats.tattoo[Game1.actorMgr.actor[inker].ink - 1] = false;
                    P.cash = 10000;
                    int before = FoodCount();
                    TryBuy(bartender);
                    Assert.Equal(before + 1, FoodCount());
                    Call(P.ink, "TryBuy", Hero, inker, false);
                    // An active ink shows the tattoo was bought even though the cash stayed the
                    // same.
                    Assert.True(Hero.charInk.active);
                    Assert.Equal(10000, P.cash);
                });
            }
            finally
            {
                // The finally block puts back the original file even when an assert fails, so the
                // cheat does not carry into other tests.
                File.WriteAllText("Revamp_Configuration.ini", ini);
            }
            // The test waits for the tattoo to finish so the next test does not start while the
            // hero is being inked.
            game.WaitFor(() => !Hero.charInk.active, 15);
        }
    }
}
