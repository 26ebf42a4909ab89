namespace GLOBALENV
{
    public static class GlobalENV
    {
        /// <summary>
        /// The masks a character can wear. The int value is the mask index into MaskAnimation's
        /// arrays, so the order must match them.
        /// </summary>
        public enum TypeMask
        {
            Red,
            Green,
            Yellow,
            Gray
        }
    }
}
