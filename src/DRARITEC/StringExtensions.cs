namespace DRARITEC
{
    /// <summary>
    /// String helpers seen from every DRARITEC namespace.
    /// </summary>
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static bool IsNotEmpty(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }
    }
}
