using System.Globalization;
using ArabicSupport;
using UnityEngine.UI;

namespace Core.Utils
{
    public static class TextExtensions
    {
        /// <summary>
        /// Sets the text with each line shaped for right-to-left display on its own, so line breaks
        /// stay at the left edge where the lines start.
        /// </summary>
        public static void ArabicLeftCarriageReturn(this Text text, string value)
        {
            string[] lines = value.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = ArabicFixer.Fix(lines[i]);
            }
            text.text = string.Join("\n", lines);
        }

        /// <summary>
        /// True when this version comes strictly before other (see Application.PrecedesVersion).
        /// </summary>
        public static bool PrecedesVersion(this string version, string other)
        {
            return Application.PrecedesVersion(version, other);
        }

        /// <summary>
        /// "1234567" becomes "1,234,567"; text that is not a whole number is returned as it is.
        /// </summary>
        public static string AddCommas(this string number)
        {
            long value;
            if (!long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return number;
            }
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }
    }
}
