namespace MapEdit
{
    /// <summary>
    /// Names for a map's layer slots.
    /// </summary>
    public class Depth
    {
        public enum Name : int
        {
            Foreground = 2,
            LayerNum = 3
        }
    }
}
