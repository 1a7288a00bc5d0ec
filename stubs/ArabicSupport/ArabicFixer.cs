// Stand-in for the ArabicSupport library (ArabicFixer): no glyph shaping; text is returned as given.
namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string text)
        {
            return text;
        }
    }
}
