/*
 * Lets any string reference, null included, call string.IsNullOrEmpty as an extension method.
 */
namespace ALMELIX.Reader
{
    public static class Extension
    {
        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }
    }
}
