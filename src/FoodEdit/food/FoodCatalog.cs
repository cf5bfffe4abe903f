/*
 * Loads the list of food items from a binary file and sorts their indices into healing,
 * crafting-brew and loot groups that the picking methods draw from. Read must run before anything
 * else. It builds the table that maps each stored name to its localized text for SetFoodName, and
 * it fills the index lists that GetBeerCraft and GetRandomFood rely on. Some pickers return the
 * shared catalog entry itself and others a new Food built from one. Several fall back to the first
 * entry when nothing matches.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin;

namespace FoodEdit.food {
    public class FoodCatalog {
        /// <summary>
        /// healingFoods, craftBeers and lootFoods store positions in this list. Reordering or
        /// editing it after Read leaves those lists stale until Read runs again.
        /// </summary>
        public List<Food> food;

        //healing foods' indices in food list
        List<int> healingFoods;
        //beers for crafting
        List<int> craftBeers;
        /// <summary>
        /// Indices of every entry whose name is not one of the eight brew names handled in Read,
        /// healing foods included.
        /// </summary>
        List<int> lootFoods;
        /// <summary>
        /// Maps each stored name to its localized display text. It is created only in Read, so
        /// SetFoodName needs Read to have run.
        /// </summary>
        Dictionary<string, string> catalog;

        public FoodCatalog() {
            food = new List<Food>();
            healingFoods = new List<int>();
            craftBeers = new List<int>();
            lootFoods = new List<int>();
        }

        public void Write(string path) {
            BinaryWriter writer = new BinaryWriter(File.Open(path, FileMode.OpenOrCreate, FileAccess.Write));
            writer.Write(food.Count);
            for (int i = 0; i < food.Count; i++) {
                food[i].Write(writer);
            }
            writer.Close();
        }

        public void Read(string path) {
            // A fresh dictionary on each call keeps repeated reads from failing on Add with keys
            // that are already present. A name listed twice below would still throw.
            catalog = new Dictionary<string, string>();

            //add beers to text translation dictionary:
            catalog.Add("Frostface Pilsner", CharlieText.fud_frostface_pilsner);
            catalog.Add("Hoptastic IPA", CharlieText.fud_hoptastic_ipa);
            catalog.Add("Inky Stout", CharlieText.fud_inky_stout);
            catalog.Add("Vengeance Red", CharlieText.fud_vengeance_red);
            catalog.Add("Scatterbrain Pale Ale", CharlieText.fud_scatterbrain_pale_ale);
            catalog.Add("Hortzvortz Light", CharlieText.fud_hortzvortz_light);
            //add foods:
            catalog.Add("Sammich", CharlieText.fud_sammich);
            catalog.Add("Burger", CharlieText.fud_burger);
            catalog.Add("Powbar", CharlieText.fud_powbar);
            catalog.Add("Chocobar", CharlieText.fud_chocobar);
            catalog.Add("Instabar", CharlieText.fud_instabar);
            catalog.Add("Heavybar", CharlieText.fud_heavybar);
            catalog.Add("Vitabar", CharlieText.fud_vitabar);
            catalog.Add("Bananabar", CharlieText.fud_bananabar);
             //enemy/npc foods
            catalog.Add("Frog", CharlieText.fud_frog);
            catalog.Add("Bird", CharlieText.fud_bird);
            catalog.Add("Bat", CharlieText.fud_bat);
            catalog.Add("Steak Shish", CharlieText.fud_steak_shish);
            catalog.Add("Chix Shish", CharlieText.fud_chix_shish);
            catalog.Add("Mac", CharlieText.fud_mac);
            catalog.Add("Fries", CharlieText.fud_fries);
            catalog.Add("Chixburger", CharlieText.fud_chixburger);
            catalog.Add("Chicken Burrito", CharlieText.fud_chicken_burrito);
            catalog.Add("Steak Burrito", CharlieText.fud_steak_burrito);
            catalog.Add("Pork Burrito", CharlieText.fud_pork_burrito);
            catalog.Add("Tofu Burrito", CharlieText.fud_tofu_burrito);
            catalog.Add("Pork Shish", CharlieText.fud_pork_shish);
            catalog.Add("Double 0", CharlieText.fud_double_0);
            catalog.Add("Mighty Bat", CharlieText.fud_mighty_bat);
            catalog.Add("Triple Alien", CharlieText.fud_triple_alien);
            catalog.Add("Crazy Plus", CharlieText.fud_crazy_plus);
            //coffees
            catalog.Add("Space Needle Roast", CharlieText.fud_space_needle_roast);
            catalog.Add("Mocha Soy Chai", CharlieText.fud_mocha_soy_chai);
            catalog.Add("Vegan Chai Latte", CharlieText.fud_vegan_chai_latte);
            catalog.Add("Soy Chai Latte", CharlieText.fud_soy_chai_latte);
            catalog.Add("Latte Mocha Espresso", CharlieText.fud_latte_mocha_espresso);
            //medicine and other
            catalog.Add("Medkit", CharlieText.fud_medkit);
            catalog.Add("Pain Pills", CharlieText.fud_pain_pills);
            //Make sure to update this everytime a new food name is added

            catalog.Add("Scissor City", CharlieText.fud_scissor_city);
            catalog.Add("Chimneyspeak", CharlieText.fud_chimneyspeak);
            catalog.Add("Number 4", CharlieText.fud_number_4);
            catalog.Add("Los RIP", CharlieText.fud_los_rip);
            catalog.Add("Miaosutaru", CharlieText.fud_miaosutaru);
            catalog.Add("Mjedison", CharlieText.fud_mjedison);

            catalog.Add("Cheese", CharlieText.fud_cheese);
            catalog.Add("Pepperoni", CharlieText.fud_pepperoni);
            catalog.Add("Veggie", CharlieText.fud_veggie);

            // NPC BREW STRINGS
            catalog.Add("Winged Red Lager", CharlieText.fud_winged_red_lager);
            catalog.Add("Unhinged Pilsner", CharlieText.fud_unhinged_pilsner);
            catalog.Add("Sunken Dunkel", CharlieText.fud_sunken_dunkel);
            catalog.Add("Brainy Doppelbock", CharlieText.fud_brainy_doppelbock);
            catalog.Add("Stone Red Ale", CharlieText.fud_stone_red_ale);
            catalog.Add("Mermer Witbier", CharlieText.fud_mermer_witbier);
            catalog.Add("Dark Throne Stout", CharlieText.fud_dark_throne_stout);
            catalog.Add("Phantom Pale Ale", CharlieText.fud_phantom_pale_ale);

            BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));
            int count = reader.ReadInt32();
            food.Clear();
            for (int i = 0; i < count; i++) {
                Food f = new Food();
                f.Read(reader);
                food.Add(f);
            }
            reader.Close();

            // The groups are rebuilt from scratch so that a reload does not keep indices from the
            // previous list.
            healingFoods.Clear();
            craftBeers.Clear();
            lootFoods.Clear();

            for (int i = 0; i < food.Count; i++) {
                // A healing food raises hp only: strength, defense, speed, anarchi and mp are all
                // zero and hp is positive. Unless its name is a brew name, it also goes into
                // lootFoods below.
                if (food[i].strength == 0 &&
                    food[i].defense == 0 &&
                    food[i].speed == 0 &&
                    food[i].anarchi == 0 &&
                    food[i].hp > 0 &&
                    food[i].mp == 0) {
                    healingFoods.Add(i);
                }
                // Matching is on the exact stored name, so a brew renamed in the data file drops
                // out of craftBeers and into lootFoods.
                switch (food[i].name.ToString()) {
                    case "Winged Red Lager":
                        craftBeers.Add(i);
                        break;
                    case "Unhinged Pilsner":
                        craftBeers.Add(i);
                        break;
                    case "Sunken Dunkel":
                        craftBeers.Add(i);
                        break;
                    case "Brainy Doppelbock":
                        craftBeers.Add(i);
                        break;
                    case "Stone Red Ale":
                        craftBeers.Add(i);
                        break;
                    case "Mermer Witbier":
                        craftBeers.Add(i);
                        break;
                    case "Dark Throne Stout":
                        craftBeers.Add(i);
                        break;
                    case "Phantom Pale Ale":
                        craftBeers.Add(i);
                        break;
                    default:
                        lootFoods.Add(i);
                        break;
                }
            }
        }

        /// <summary>
        /// A beer number at or past the end of craftBeers falls back to a random flagged beer. For
        /// example, with eight brews the number 8 goes to GetRandomBeer. The returned object is the
        /// catalog entry itself.
        /// </summary>
        internal Food GetBeerCraft(int beer) {

            if (beer < craftBeers.Count) {
                return food[craftBeers[beer]];
            }
            else
                return GetRandomBeer();
        }

        /// <summary>
        /// Makes a single pass over the entries whose flags equal 1. The n-th such entry replaces
        /// the pick on a coin toss of 1/n, so the third is taken with chance 1/3. If CoinToss
        /// succeeds with the given chance, every flagged entry ends up equally likely. With no
        /// flagged entry, the first food is returned.
        /// </summary>
        internal Food GetRandomBeer() {
            int index = 0;
            int count = 0;
            for (int i = 0; i < food.Count; i++) {
                if (food[i].flags == 1) {
                    count++;
                    if (Rand.CoinToss(1.0f / (float) count)) {
                        index = i;
                    }
                }
            }
            return food[index];
        }

        /// <summary>
        /// Picks the entry with the highest hp not above a cap of level * 50 plus a random 0 to
        /// 100, among entries with no strength, defense, speed or anarchi; mp is not checked here.
        /// At level 3 the cap lies between 150 and 250, so with a cap of 210 an entry with hp 200
        /// beats one with hp 120. Ties keep the earlier entry, and if no entry qualifies the first
        /// food is returned.
        /// </summary>
        internal Food GetHealingFood(int level) {
            float hpMax = level * 50 + Rand.GetRandomFloat(0, 100);
            int index = 0;
            float maxMatch = 0;
            for (int i = 0; i < food.Count; i++) {
                if (food[i].strength == 0 &&
                    food[i].defense == 0 &&
                    food[i].speed == 0 &&
                    food[i].anarchi == 0 &&
                    food[i].hp <= hpMax &&
                    food[i].hp > maxMatch) {
                    index = i;
                    maxMatch = food[i].hp;
                }
            }
            return food[index];
        }

        /// <summary>
        /// Each entry with image 40 or 41 ends the search on a coin toss of 0.5. Otherwise the last
        /// such entry is used, and with none the first food. Every path returns a new Food built
        /// from the entry.
        /// </summary>
        internal Food GetMedkit() {
            int index = -1;
            for (int i = 0; i < food.Count; i++) {
                Food f = food[i];
                if (f.image == 40 || f.image == 41) {
                    index = i;
                    if (Rand.CoinToss(0.5f))
                        return new Food(f);
                }
            }
            if (index > -1) {
                return new Food(food[index]);
            }
            else
                return new Food(food[0]);
        }

        /// <summary>
        /// Draws from healingFoods with a 0.35 chance and otherwise from lootFoods, then sets the
        /// new Food's level to the current map's level. Both lists must have been filled by Read.
        /// </summary>
        internal Food GetRandomFood() {
            if (Rand.CoinToss(0.35f)) {
                Food f = new Food(food[healingFoods[Rand.GetRandomInt(0, healingFoods.Count)]]);
                //Set food level
                f.SetLevel(Game1.Map().level);
                return f;
            }
            else {
                Food f = new Food(food[lootFoods[Rand.GetRandomInt(0, lootFoods.Count)]]);
                f.SetLevel(Game1.Map().level);
                return f;
            }
        }

        /// <summary>
        /// Runs the same search as GetHealingFood on mp, but the random part of the cap runs from
        /// -100 to 100. At level 1 the cap lies between -50 and 150, and a cap below every entry's
        /// mp yields the first food.
        /// </summary>
        internal Food GetMPFood(int level) {
            float mpMax = level * 50 + Rand.GetRandomFloat(-100, 100);
            int index = 0;
            float maxMatch = 0;
            for (int i = 0; i < food.Count; i++) {
                if (food[i].strength == 0 &&
                    food[i].defense == 0 &&
                    food[i].speed == 0 &&
                    food[i].anarchi == 0 &&
                    food[i].mp <= mpMax &&
                    food[i].mp > maxMatch) {
                    index = i;
                    maxMatch = food[i].mp;
                }
            }
            return food[index];
        }

        /// <summary>
        /// Sets drawName from the localized text, prefixed with the level label, a space, the level
        /// number and a space when level is above zero. An unknown name is shown as stored, and an
        /// error goes to the debug console.
        /// </summary>
        internal void SetFoodName(Food food) {
            if (catalog.ContainsKey(food.name.ToString())) {
                if (food.level > 0) {
                    food.drawName = new StringBuilder(CharlieText.lvl + " " + food.level.ToString() + " " + catalog[food.name.ToString()]);
                }
                else {
                    food.drawName = new StringBuilder(catalog[food.name.ToString()]);
                }
            }
            else {
                food.drawName = new StringBuilder(food.name.ToString());
                Game1.debug.AddConsole("ERROR: Can't find food string: '" + food.drawName.ToString() + ".'");
            }
        }
    }
}
