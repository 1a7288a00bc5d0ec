using System;

namespace Core.Events
{
    /// <summary>
    /// Framework-wide events.
    /// </summary>
    public static class GeneralEvents
    {
        /// <summary>
        /// The system back key was pressed; listeners check for open popups themselves.
        /// </summary>
        public static event Action SystemBackPressed;

        public static void SendSystemBackPressed()
        {
            if (SystemBackPressed != null)
            {
                SystemBackPressed();
            }
        }
    }
}
