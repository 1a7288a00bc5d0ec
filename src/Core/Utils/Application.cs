using System;

namespace Core.Utils
{
    public static class Application
    {
        /// <summary>
        /// This build's version, "major.minor.patch"; the build number follows it only in the
        /// texts the game writes out itself (for example "1.8.1.4904").
        /// </summary>
        private const string VERSION = "1.8.1";

        public static string GetApplicationVersion()
        {
            return VERSION;
        }

        /// <summary>
        /// True when version comes strictly before other, comparing the dot-separated numbers in
        /// order ("1.4.9" precedes "1.5.2"); a missing number counts as 0.
        /// </summary>
        public static bool PrecedesVersion(string version, string other)
        {
            string[] parts = version.Split('.');
            string[] otherParts = other.Split('.');
            for (int i = 0; i < Math.Max(parts.Length, otherParts.Length); i++)
            {
                int a = i < parts.Length ? int.Parse(parts[i]) : 0;
                int b = i < otherParts.Length ? int.Parse(otherParts[i]) : 0;
                if (a != b)
                {
                    return a < b;
                }
            }
            return false;
        }
    }
}
