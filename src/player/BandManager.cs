/*
 * Swaps a character's texture, or the hair layers of an outfit, for the variant that belongs to
 * its band by putting r, d or m before the base name for bands 1, 2 and 3. Band 0 and any other
 * value leave names as they are, since no inner switch has a case for them. The Character overload
 * works from c.band and the current texture name, the two Clothes overloads rename hat_*hair
 * layers, and GetNewHairClothes runs the two-argument overload on a new Clothes built from its
 * input. Only base names are matched, so a name that already carries a band letter is not renamed
 * again.
 */
using CharlieWin.character;
using IniParser;
using IniParser.Model;

namespace CharlieWin.player
{
    public class BandManager
    {
        /// <summary>
        /// Band values 0 to 3 as held in Character.band and passed as the band argument to the
        /// Clothes overloads.
        /// </summary>
        public const int BAND_DEFAULT = 0;
        public const int BAND_OTHERS = 1;
        public const int BAND_HORROR = 2;
        public const int BAND_MONSTERS = 3;
        /// <summary>
        /// Counts the bands 0 to 3, so it is one past the highest band value.
        /// </summary>
        public const int TOTAL_BANDS = 4;

        /// <summary>
        /// Replaces c.draw.xTex with the entry of Game1.textures under the prefixed key, for the
        /// five texture names listed; any other name falls through unchanged. For example, a tommy
        /// texture with band 3 becomes Game1.textures["mtommy"]. Because a swapped texture such as
        /// rtommy no longer matches any case, moving a character from one band to another needs its
        /// base texture put back first.
        /// </summary>
        public static void ApplyBand(Character c)
        {
            FileIniDataParser fileIniData = new FileIniDataParser();
            IniData parsedData = fileIniData.ReadFile("Revamp_Configuration.ini");

            switch (c.draw.xTex.name)
            {
                case "charlie":
                    switch (c.band)
                    {
                        case BandManager.BAND_OTHERS:
                            c.draw.xTex = Game1.textures["rcharlie"];
                            break;
                        case BandManager.BAND_HORROR:
                            c.draw.xTex = Game1.textures["dcharlie"];
                            break;
                        case BandManager.BAND_MONSTERS:
                            c.draw.xTex = Game1.textures["mcharlie"];
                            break;
                    }
                    break;
                case "tommy":
                    switch (c.band)
                    {
                        case BandManager.BAND_OTHERS:
                            c.draw.xTex = Game1.textures["rtommy"];
                            break;
                        case BandManager.BAND_HORROR:
                            c.draw.xTex = Game1.textures["dtommy"];
                            break;
                        case BandManager.BAND_MONSTERS:
                            c.draw.xTex = Game1.textures["mtommy"];
                            break;
                    }
                    break;
                case "lester":
                    switch (c.band)
                    {
                        case BandManager.BAND_OTHERS:
                            c.draw.xTex = Game1.textures["rlester"];
                            break;
                        case BandManager.BAND_HORROR:
                            c.draw.xTex = Game1.textures["dlester"];
                            break;
                        case BandManager.BAND_MONSTERS:
                            c.draw.xTex = Game1.textures["mlester"];
                            break;
                    }
                    break;
                case "rex":
                    switch (c.band)
                    {
                        case BandManager.BAND_OTHERS:
                            c.draw.xTex = Game1.textures["rrex"];
                            break;
                        case BandManager.BAND_HORROR:
                            c.draw.xTex = Game1.textures["drex"];
                            break;
                        case BandManager.BAND_MONSTERS:
                            c.draw.xTex = Game1.textures["mrex"];
                            break;
                    }
                    break;
                case "kelly":
                    switch (c.band)
                    {
                        case BandManager.BAND_OTHERS:
                            c.draw.xTex = Game1.textures["rkelly"];
                            break;
                        case BandManager.BAND_HORROR:
                            c.draw.xTex = Game1.textures["dkelly"];
                            break;
                        case BandManager.BAND_MONSTERS:
                            c.draw.xTex = Game1.textures["mkelly"];
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Renames the layers of newC, the Clothes built from c through its constructor, and hands
        /// newC back to the caller rather than c.
        /// </summary>
        public static ClothesEdit.clothes.Clothes GetNewHairClothes(ClothesEdit.clothes.Clothes c, int band)
        {
            ClothesEdit.clothes.Clothes newC = new ClothesEdit.clothes.Clothes(c);
            ApplyBand(newC, band);
            return newC;
        }

        /// <summary>
        /// Renames layers in place, walking every layer so an outfit with several hair layers has
        /// each one renamed. Only the charlie, lester and kelly hair layers have band variants
        /// here; tommy and rex have none. For band 2, hat_kellyhair becomes hat_dkellyhair, and on
        /// a second call hat_dkellyhair matches no case and stays as it is.
        /// </summary>
        public static void ApplyBand(ClothesEdit.clothes.Clothes c, int band)
        {
            for (int i = 0; i < c.layer.Count; i++)
            {
                switch (c.layer[i].name)
                {
                    case "hat_charliehair":
                        switch (band)
                        {
                            case BandManager.BAND_OTHERS:
                                c.layer[i].name = "hat_rcharliehair";
                                break;
                            case BandManager.BAND_HORROR:
                                c.layer[i].name = "hat_dcharliehair";
                                break;
                            case BandManager.BAND_MONSTERS:
                                c.layer[i].name = "hat_mcharliehair";
                                break;
                        }
                        break;
                    case "hat_lesterhair":
                        switch (band)
                        {
                            case BandManager.BAND_OTHERS:
                                c.layer[i].name = "hat_rlesterhair";
                                break;
                            case BandManager.BAND_HORROR:
                                c.layer[i].name = "hat_dlesterhair";
                                break;
                            case BandManager.BAND_MONSTERS:
                                c.layer[i].name = "hat_mlesterhair";
                                break;
                        }
                        break;
                    case "hat_kellyhair":
                        switch (band)
                        {
                            case BandManager.BAND_OTHERS:
                                c.layer[i].name = "hat_rkellyhair";
                                break;
                            case BandManager.BAND_HORROR:
                                c.layer[i].name = "hat_dkellyhair";
                                break;
                            case BandManager.BAND_MONSTERS:
                                c.layer[i].name = "hat_mkellyhair";
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the layer names from clothes but writes the new names into stats.clothes[idx] at
        /// the same layer index i, with the band taken from c.band. This needs stats.clothes[idx]
        /// to have at least clothes.layer.Count layers in the same order, because layer i of
        /// clothes decides the name of layer i in stats. When clothes is stats.clothes[idx] itself,
        /// this behaves like the two-argument overload.
        /// </summary>
        public static void ApplyBand(int idx, ClothesEdit.clothes.Clothes clothes, Character c, CharStats stats)
        {
            for (int i = 0; i < clothes.layer.Count; i++)
            {
                switch (clothes.layer[i].name)
                {
                    case "hat_charliehair":
                        switch (c.band)
                        {
                            case BandManager.BAND_OTHERS:
                                // Writing into stats rather than clothes leaves the names in
                                // clothes unchanged unless both refer to the same object.
                                stats.clothes[idx].layer[i].name = "hat_rcharliehair";
                                break;
                            case BandManager.BAND_HORROR:
                                stats.clothes[idx].layer[i].name = "hat_dcharliehair";
                                break;
                            case BandManager.BAND_MONSTERS:
                                stats.clothes[idx].layer[i].name = "hat_mcharliehair";
                                break;
                        }
                        break;
                    case "hat_lesterhair":
                        switch (c.band)
                        {
                            case BandManager.BAND_OTHERS:
                                stats.clothes[idx].layer[i].name = "hat_rlesterhair";
                                break;
                            case BandManager.BAND_HORROR:
                                stats.clothes[idx].layer[i].name = "hat_dlesterhair";
                                break;
                            case BandManager.BAND_MONSTERS:
                                stats.clothes[idx].layer[i].name = "hat_mlesterhair";
                                break;
                        }
                        break;
                    case "hat_kellyhair":
                        switch (c.band)
                        {
                            case BandManager.BAND_OTHERS:
                                stats.clothes[idx].layer[i].name = "hat_rkellyhair";
                                break;
                            case BandManager.BAND_HORROR:
                                stats.clothes[idx].layer[i].name = "hat_dkellyhair";
                                break;
                            case BandManager.BAND_MONSTERS:
                                stats.clothes[idx].layer[i].name = "hat_mkellyhair";
                                break;
                        }
                        break;
                }
            }
        }
    }
}
