/*
 * Loads the clothing catalog from the binary file clothes/master.zcm and answers lookups on it.
 * Read must run first. It builds the display-name table and fills the catalog array in file order.
 * It also groups the indexes of items not in its exclusion list by level, in one dictionary per
 * type (0 clothes, 1 hats, 2 gloves). GetRandomClothes draws from those level groups and falls
 * back to random sampling of the whole array. The name and index lookups scan the array linearly,
 * and SetDrawName maps an internal name to its localized label through the table Read built.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using ClothesEdit.clothes;

namespace CharlieWin.clothes
{
	public class ClothesCatalog
	{
		/// <summary>
		/// Read fills this in file order and it is null until then. An item's position here is the
		/// index that GetIdx, GetClothesIdx and the level dictionaries use.
		/// </summary>
		public Clothes[] catalog;
		/// <summary>
		/// Per-type maps from an item's attribs.level to the catalog indexes at that level; items
		/// named in Read's exclusion list never appear in them.
		/// </summary>
		private Dictionary<int, List<int>> clothesLevelToCatalogIdx;
		private Dictionary<int, List<int>> hatLevelToCatalogIdx;
		private Dictionary<int, List<int>> glovesLevelToCatalogIdx;
		/// <summary>
		/// Maps each internal English name to its localized text from CharlieText; SetDrawName
		/// reads it.
		/// </summary>
		private Dictionary<string, string> strcatalog;

		public void Read()
		{
			// Built anew on each call; Add throws on a duplicate key, so every name added below
			// must be distinct.
			strcatalog = new Dictionary<string, string>();
			strcatalog.Add("Bear Arms", CharlieText.clo_bear_arms);
			strcatalog.Add("Brocade Luxury", CharlieText.clo_brocade_luxury);
			strcatalog.Add("Door to Door", CharlieText.clo_door_to_door);
			strcatalog.Add("Performer", CharlieText.clo_performer);
			strcatalog.Add("Charlie's Button Up", CharlieText.clo_charlie_s_button_up);
			strcatalog.Add("Kelly's Button Up", CharlieText.clo_kelly_s_button_up);
			strcatalog.Add("Button Up", CharlieText.clo_button_up);
			strcatalog.Add("Button Up Rex", CharlieText.clo_button_up_rex);
			strcatalog.Add("Dead Cardigan", CharlieText.clo_dead_cardigan);
			strcatalog.Add("Tasteful Sweater", CharlieText.clo_tasteful_sweater);
			strcatalog.Add("Mayhem Sweater", CharlieText.clo_mayhem_sweater);
			strcatalog.Add("Black Collar", CharlieText.clo_black_collar);
			strcatalog.Add("Conductor", CharlieText.clo_conductor);
			strcatalog.Add("Red Collar", CharlieText.clo_red_collar);
			strcatalog.Add("Clubber", CharlieText.clo_clubber);
			strcatalog.Add("White Collar Rex", CharlieText.clo_white_collar_rex);
			strcatalog.Add("White Collar", CharlieText.clo_white_collar);
			strcatalog.Add("Nine to Five", CharlieText.clo_nine_to_five);
			strcatalog.Add("Western", CharlieText.clo_western);
			strcatalog.Add("Big Country", CharlieText.clo_big_country);
			strcatalog.Add("Skeletal Alien", CharlieText.clo_skeletal_alien);
			strcatalog.Add("Lester's Gear", CharlieText.clo_lester_s_gear);
			strcatalog.Add("Jakarta", CharlieText.clo_jakarta);
			strcatalog.Add("Grunger", CharlieText.clo_grunger);
			strcatalog.Add("Dark Slacker", CharlieText.clo_dark_slacker);
			strcatalog.Add("Hoodie", CharlieText.clo_hoodie);
			strcatalog.Add("Kelly's Hoodie", CharlieText.clo_kelly_s_hoodie);
			strcatalog.Add("Tommy's Hoodie", CharlieText.clo_tommy_s_hoodie);
			strcatalog.Add("Jacketbeater", CharlieText.clo_jacketbeater);
			strcatalog.Add("Jacket", CharlieText.clo_jacket);
			strcatalog.Add("Charlie's Jacket", CharlieText.clo_charlie_s_jacket);
			strcatalog.Add("Lester's Jacket", CharlieText.clo_lester_s_jacket);
			strcatalog.Add("Longsleeve", CharlieText.clo_longsleeve);
			strcatalog.Add("Raglan Sleeve Tee", CharlieText.clo_raglan_sleeve_tee);
			strcatalog.Add("Raglan Style", CharlieText.clo_raglan_style);
			strcatalog.Add("Raglan Doom", CharlieText.clo_raglan_doom);
			strcatalog.Add("Pirate Time", CharlieText.clo_pirate_time);
			strcatalog.Add("Tommy's Longsleeve", CharlieText.clo_tommy_s_longsleeve);
			strcatalog.Add("Captain Coat", CharlieText.clo_captain_coat);
			strcatalog.Add("Enter the Chi", CharlieText.clo_enter_the_chi);
			strcatalog.Add("Pike Place", CharlieText.clo_pike_place);
			strcatalog.Add("Charlie's T-Shirt", CharlieText.clo_charlie_s_t_shirt);
			strcatalog.Add("Kelly's T-Shirt", CharlieText.clo_kelly_s_t_shirt);
			strcatalog.Add("Kitty Shirt", CharlieText.clo_kitty_shirt);
			strcatalog.Add("Lester's T-Shirt", CharlieText.clo_lester_s_t_shirt);
			strcatalog.Add("T-Shirt", CharlieText.clo_t_shirt);
			strcatalog.Add("Gray Ribs", CharlieText.clo_gray_ribs);
			strcatalog.Add("Gramma Sweater", CharlieText.clo_gramma_sweater);
			strcatalog.Add("Made With Love", CharlieText.clo_made_with_love);
			strcatalog.Add("Comfy Sweater", CharlieText.clo_comfy_sweater);
			strcatalog.Add("Pro Vet", CharlieText.clo_pro_vet);
			strcatalog.Add("War Gear", CharlieText.clo_war_gear);
			strcatalog.Add("Urban Camo", CharlieText.clo_urban_camo);
			strcatalog.Add("Dark Undershirt", CharlieText.clo_dark_undershirt);
			strcatalog.Add("Green Undershirt", CharlieText.clo_green_undershirt);
			strcatalog.Add("Light Undershirt", CharlieText.clo_light_undershirt);
			strcatalog.Add("Tommy's Undershirt", CharlieText.clo_tommy_s_undershirt);
			strcatalog.Add("Bear Hands", CharlieText.clo_bear_hands);
			strcatalog.Add("Biker Gloves", CharlieText.clo_biker_gloves);
			strcatalog.Add("Heavy Mitts", CharlieText.clo_heavy_mitts);
			strcatalog.Add("Spiked Bands", CharlieText.clo_spiked_bands);
			strcatalog.Add("Street Blasters", CharlieText.clo_street_blasters);
			strcatalog.Add("Black Wristband", CharlieText.clo_black_wristband);
			strcatalog.Add("Brawlers", CharlieText.clo_brawlers);
			strcatalog.Add("Heavy Brawlers", CharlieText.clo_heavy_brawlers);
			strcatalog.Add("Wasteland Brawlers", CharlieText.clo_wasteland_brawlers);
			strcatalog.Add("Chains", CharlieText.clo_chains);
			strcatalog.Add("Heavy Chains", CharlieText.clo_heavy_chains);
			strcatalog.Add("Hobo Chains", CharlieText.clo_hobo_chains);
			strcatalog.Add("Mummy Chains", CharlieText.clo_mummy_chains);
			strcatalog.Add("Honey Badger Claws", CharlieText.clo_honey_badger_claws);
			strcatalog.Add("Commando Gloves", CharlieText.clo_commando_gloves);
			strcatalog.Add("Striped Hobo Gloves", CharlieText.clo_striped_hobo_gloves);
			strcatalog.Add("Gray Gloves", CharlieText.clo_gray_gloves);
			strcatalog.Add("Gray Wraps", CharlieText.clo_gray_wraps);
			strcatalog.Add("Green Deckers", CharlieText.clo_green_deckers);
			strcatalog.Add("Green Hobo Gloves", CharlieText.clo_green_hobo_gloves);
			strcatalog.Add("Green Wristband", CharlieText.clo_green_wristband);
			strcatalog.Add("Light Hobo Gloves", CharlieText.clo_light_hobo_gloves);
			strcatalog.Add("Mummy Tatters", CharlieText.clo_mummy_tatters);
			strcatalog.Add("Red Biker Gloves", CharlieText.clo_red_biker_gloves);
			strcatalog.Add("Red Deckers", CharlieText.clo_red_deckers);
			strcatalog.Add("Red Hobo Gloves", CharlieText.clo_red_hobo_gloves);
			strcatalog.Add("Red Wraps", CharlieText.clo_red_wraps);
			strcatalog.Add("Red Wristband", CharlieText.clo_red_wristband);
			strcatalog.Add("Renegade Gloves", CharlieText.clo_renegade_gloves);
			strcatalog.Add("Rippers", CharlieText.clo_rippers);
			strcatalog.Add("Sniper Gloves", CharlieText.clo_sniper_gloves);
			strcatalog.Add("Classic Spikes", CharlieText.clo_classic_spikes);
			strcatalog.Add("Tatters", CharlieText.clo_tatters);
			strcatalog.Add("Tainted Wraps", CharlieText.clo_tainted_wraps);
			strcatalog.Add("Hitai-ate", CharlieText.clo_hitai_ate);
			strcatalog.Add("Kumate", CharlieText.clo_kumate);
			strcatalog.Add("First Blood", CharlieText.clo_first_blood);
			strcatalog.Add("Black Beanie", CharlieText.clo_black_beanie);
			strcatalog.Add("Skull Beanie", CharlieText.clo_skull_beanie);
			strcatalog.Add("Star Beanie", CharlieText.clo_star_beanie);
			strcatalog.Add("Charlie's Hair", CharlieText.clo_charlie_s_hair);
			strcatalog.Add("Comrade Hat", CharlieText.clo_comrade_hat);
			strcatalog.Add("Mithrarin Cowl", CharlieText.clo_mithrarin_cowl);
			strcatalog.Add("Assassin Cowl", CharlieText.clo_assassin_cowl);
			strcatalog.Add("Ray-Duns", CharlieText.clo_ray_duns);
			strcatalog.Add("Therapy Lenses", CharlieText.clo_therapy_lenses);
			strcatalog.Add("Shades", CharlieText.clo_shades);
			strcatalog.Add("Stunners", CharlieText.clo_stunners);
			strcatalog.Add("Halloween", CharlieText.clo_halloween);
			strcatalog.Add("Hat", CharlieText.clo_hat);
			strcatalog.Add("Party Time", CharlieText.clo_party_time);
			strcatalog.Add("Leatherface", CharlieText.clo_leatherface);
			strcatalog.Add("Goon Mask", CharlieText.clo_goon_mask);
			strcatalog.Add("Hockey Mask", CharlieText.clo_hockey_mask);
			strcatalog.Add("Red Mask", CharlieText.clo_red_mask);
			strcatalog.Add("Skull Mask", CharlieText.clo_skull_mask);
			strcatalog.Add("Devil Horns", CharlieText.clo_devil_horns);
			strcatalog.Add("Lawful Evil", CharlieText.clo_lawful_evil);
			strcatalog.Add("Kelly's Hair", CharlieText.clo_kelly_s_hair);
			strcatalog.Add("Cat Ears", CharlieText.clo_cat_ears);
			strcatalog.Add("Lester's Hair", CharlieText.clo_lester_s_hair);
			strcatalog.Add("Tricorne", CharlieText.clo_tricorne);
			strcatalog.Add("Dread Roberts", CharlieText.clo_dread_roberts);
			strcatalog.Add("Tommy's Tricorn", CharlieText.clo_tommy_s_tricorn);
			strcatalog.Add("Striped Beanie", CharlieText.clo_striped_beanie);
			strcatalog.Add("Nerdcore", CharlieText.clo_nerdcore);
			strcatalog.Add("RPG Slime Beanie", CharlieText.clo_rpg_slime_beanie);
			strcatalog.Add("Nerd Cred", CharlieText.clo_nerd_cred);
			strcatalog.Add("Psycho Mask", CharlieText.clo_psycho_mask);
			strcatalog.Add("Pumpkinhead", CharlieText.clo_pumpkinhead);
			strcatalog.Add("Scally Cap", CharlieText.clo_scally_cap);
			strcatalog.Add("Top Hat", CharlieText.clo_top_hat);
			strcatalog.Add("Party King", CharlieText.clo_party_king);
			strcatalog.Add("Monocle Hat", CharlieText.clo_monocle_hat);
			strcatalog.Add("Trucker Cap", CharlieText.clo_trucker_cap);
			strcatalog.Add("Unihorn", CharlieText.clo_unihorn);
			strcatalog.Add("Viking Helm", CharlieText.clo_viking_helm);
			strcatalog.Add("Doom Helm", CharlieText.clo_doom_helm);
			strcatalog.Add("Glorious Helm", CharlieText.clo_glorious_helm);

			// The file starts with an Int32 count, followed by that many entries that
			// Clothes.ReadMaster consumes one after another, so all entries must be read in order
			// through the same reader.
			BinaryReader masterReader = new BinaryReader(File.Open("clothes/master.zcm", FileMode.Open, FileAccess.Read));

			int num_entries = masterReader.ReadInt32();
			catalog = new Clothes[num_entries];

			this.clothesLevelToCatalogIdx = new Dictionary<int, List<int>>();
			this.glovesLevelToCatalogIdx = new Dictionary<int, List<int>>();
			this.hatLevelToCatalogIdx = new Dictionary<int, List<int>>();

			for (int i = 0; i < num_entries; i++)
			{
				catalog[i] = new Clothes();
				catalog[i].ReadMaster(masterReader);
				// Items named here stay in the catalog and can be reached by name or index, but
				// continue skips their level indexing, so the level-based random pick never
				// returns them.
				switch (catalog[i].attribs.name.ToString())
				{
					case "Charlie's Hair":
					case "Lester's Hair":
					case "Tommy's Hoodie":
					case "Charlie's Jacket":
					case "Lester's T-Shirt":
					case "Kelly's Hair":
					case "Kelly's T-Shirt":
					case "Charlie's T-Shirt":
					case "Lester's Jacket":
					case "Tommy's Undershirt":
					case "White Collar Rex":
					case "Kelly's Hoodie":
					case "Charlie's Button Up":
					case "Lester's Gear":
					case "Tommy's Longsleeve":
					case "Button Up Rex":
					case "Kelly's Button Up":
					case "Tommy's Tricorn":
						continue;
					default:
						// Types other than 0, 1 and 2 are stored in the catalog but get no level
						// entry.
						switch (catalog[i].type)
						{
							case 0: // clothes
								//if clothes is not in the dict add it. Then add, once it exists.
								if (!this.clothesLevelToCatalogIdx.ContainsKey(catalog[i].attribs.level))
								{
									this.clothesLevelToCatalogIdx.Add(catalog[i].attribs.level, new List<int>()); 
								}
								// Indexes are appended in file order, so each list holds catalog
								// positions in ascending order; clothes at positions 3 and 9 with
								// level 5 give clothesLevelToCatalogIdx[5] = [3, 9].
								this.clothesLevelToCatalogIdx[catalog[i].attribs.level].Add(i);
								break;
							case 2: // gloves
								if (!this.glovesLevelToCatalogIdx.ContainsKey(catalog[i].attribs.level))
								{
									this.glovesLevelToCatalogIdx.Add(catalog[i].attribs.level, new List<int>()); 
								}
								this.glovesLevelToCatalogIdx[catalog[i].attribs.level].Add(i);
								break;
							case 1: // hats
								if (!this.hatLevelToCatalogIdx.ContainsKey(catalog[i].attribs.level))
								{
									this.hatLevelToCatalogIdx.Add(catalog[i].attribs.level, new List<int>()); 
								}
								this.hatLevelToCatalogIdx[catalog[i].attribs.level].Add(i);
								break;
						}

						break;
				}

			}

			masterReader.Close();
		}


		/// <summary>
		/// Returns the first item whose internal name matches exactly, using case-sensitive string
		/// equality, or null when none does; drawName is not compared.
		/// </summary>
		public Clothes GetClothes(string name)
		{
			for (int i = 0; i < catalog.Length; i++)
			{
				if (catalog[i].attribs.name.ToString() == name)
				{
					return catalog[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Shorthand for level 1 with masks allowed.
		/// </summary>
		public Clothes GetRandomClothes(int type)
		{
			return GetRandomClothes(type, false, 1);
		}
		
		/// <summary>
		/// Returns a random item of the given type, preferring items whose level equals the wrapped
		/// level and otherwise sampling the whole catalog.
		/// </summary>
		public Clothes GetRandomClothes(int type, bool noMasks, int level)
		{
            // Wraps positive levels into 1..20: 1 stays 1, 20 stays 20, 21 becomes 1 and 45
            // becomes 5. C# remainder keeps the sign, so 0 gives 0 and -5 gives -5, and these
            // match only a level key of that same value.
            level = ((level - 1) % 20) + 1;

            // First check if any are available at the selected level
			if(this.clothesLevelToCatalogIdx.ContainsKey(level))
			{
				switch (type)
				{
					case 0: // clothes
						if (this.clothesLevelToCatalogIdx.ContainsKey(level) && this.clothesLevelToCatalogIdx[level].Count > 0)
						{
							// Picks a position in the level list, then maps it back to a catalog
							// index.
							int i = Rand.GetRandomInt(0, this.clothesLevelToCatalogIdx[level].Count);
							return catalog[this.clothesLevelToCatalogIdx[level][i]];
						}
						break;
					case 1: // hats
						if (this.hatLevelToCatalogIdx.ContainsKey(level) && this.hatLevelToCatalogIdx[level].Count > 0)
						{
							int i = Rand.GetRandomInt(0, this.hatLevelToCatalogIdx[level].Count);
							if (noMasks)
							{
								// Walks forward cyclically from the random start until it finds a
								// hat without altImg, wrapping to index 0 after the last entry.
								// After one full cycle with no match it uses the fallback below.
								int start = i;
								while (catalog[this.hatLevelToCatalogIdx[level][i]].altImg)
								{
									i = (i + 1) % this.hatLevelToCatalogIdx[level].Count;
									if (i == start) break;
								}
								// Reached only when every hat at this level has altImg set; this
								// break leaves the switch, not the method.
								if (catalog[this.hatLevelToCatalogIdx[level][i]].altImg) break;
							}
							return catalog[this.hatLevelToCatalogIdx[level][i]];
						}
						break;
					case 2: // gloves
						if (this.glovesLevelToCatalogIdx.ContainsKey(level) && this.glovesLevelToCatalogIdx[level].Count > 0)
						{
							int i = Rand.GetRandomInt(0, this.glovesLevelToCatalogIdx[level].Count);
							return catalog[this.glovesLevelToCatalogIdx[level][i]];
						}
						break;
				}
			}

			// If still here then there was no valid clothes above so choose with no care about perk level
			while (true)
			{
				// Rejection sampling: it draws any catalog index and retries until the item has
				// the requested type and passes the name and mask filters, returning only once an
				// item qualifies.
				int r = Rand.GetRandomInt(0, catalog.Length);
				if(catalog[r].type != type) continue;
				// This list has eight names, fewer than Read's, so items such as Lester's Jacket
				// or Tommy's Tricorn can still be returned here.
				switch (catalog[r].attribs.name.ToString())
				{
					case "Charlie's Hair":
					case "Charlie's T-Shirt":
					case "Lester's Hair":
					case "Tommy's Hoodie":
					case "Charlie's Jacket":
					case "Lester's T-Shirt":
					case "Kelly's Hair":
					case "Kelly's T-Shirt":
						continue;
				}
				// With noMasks, hats that have altImg set are rejected; the filter applies only to
				// type 1.
				if(noMasks && type == 1 && catalog[r].altImg) continue;
				return catalog[r];
			}
		}

		/// <summary>
		/// Linear scan by exact internal name; returns the first matching catalog position, or -1
		/// if there is none.
		/// </summary>
		public int GetIdx(string name)
		{
			for (int i = 0; i < catalog.Length; i++)
			{
				if (catalog[i].attribs.name.ToString() == name)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Matches by Clothes.CheckEquals rather than by name, returning the first equal position
		/// or -1.
		/// </summary>
		internal int GetClothesIdx(Clothes clothes)
		{
			for (int a = 0; a < catalog.Length; a++)
			{
				if (catalog[a].CheckEquals(clothes))
				{
					return a;
				}
			}
			return -1;
		}

		/// <summary>
		/// Direct array access with no range check; an index outside 0..catalog.Length-1 throws
		/// IndexOutOfRangeException.
		/// </summary>
		internal Clothes GetClothes(int t)
		{
			return catalog[t];
		}

		/// <summary>
		/// When the internal name is in strcatalog, this sets drawName to the localized label.
		/// Otherwise it uses the internal name itself and logs an error line to the debug console,
		/// so a missing entry still shows readable text. Read must have run, since strcatalog is
		/// built there.
		/// </summary>
		internal void SetDrawName(ClothesAttribs clothes)
		{
			if (strcatalog.ContainsKey(clothes.name.ToString()))
			{
				//Okay we should be fine..
				clothes.drawName = new StringBuilder(strcatalog[clothes.name.ToString()]);
			}
			else
			{
				clothes.drawName = new StringBuilder(clothes.name.ToString());
				Game1.debug.AddConsole("ERROR: Can't find clothes string: '" + clothes.drawName + ".'");
			}
		}
	}
}
