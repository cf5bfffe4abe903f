namespace SheetEdit.TextureSheet
{
    /// <summary>
    /// The sheet types Seg.Read tells apart, under the names the map reader gives them.
    /// </summary>
    public class TextureType
    {
        /// <summary>
        /// Level art whose marker cells carry a colour (collision, ramp) in cVec.
        /// </summary>
        public const int Deco = XTexture.TYPE_MAP;
        /// <summary>
        /// Actor sheet: each seg also stores a monster def, flag, clothes and food.
        /// </summary>
        public const int MapFlags = XTexture.TYPE_MOVING;
    }
}
