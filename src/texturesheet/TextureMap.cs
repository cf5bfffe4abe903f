/*
 * Keeps a static registry that stores textures in a fixed 512-slot array and maps each name to its
 * slot index. Init must run before any other call; callers turn a name into an index with
 * GetTextureIdx, then fetch the texture with GetTexture.
 */
using System.Collections.Generic;
using SheetEdit.TextureSheet;

namespace CharlieWin.texturesheet
{
    public class TextureMap
    {
        static Dictionary<string, int> textureNameToInt;
        static XTexture[] texture;
        static int totalTextures;

        public static void Init()
        {
            texture = new XTexture[512];
            textureNameToInt = new Dictionary<string, int>();
            totalTextures = 0;
        }

        public static int GetTextureIdx(string s)
        {
            if (textureNameToInt.ContainsKey(s))
            {
                return textureNameToInt[s];
            }

            // -1 means the name was never added.
            return -1;
        }

        public static XTexture GetTexture(int idx)
        {
            return texture[idx];
        }

        public static void AddTexture(string name, XTexture tex)
        {
            // Slots fill in insertion order, so the first texture added gets index 0, the second
            // index 1.
            texture[totalTextures] = tex;
            textureNameToInt.Add(name, totalTextures);
            totalTextures++;
        }
    }
}
