namespace Core.XP
{
    /// <summary>
    /// Events of the XP reward screen. Nothing in the game follows them, so they go nowhere.
    /// </summary>
    public static class UIEvents
    {
        public static void SendXPRewardOpened()
        {
        }

        public static void SendXPRewardClosed()
        {
        }

        public static void SendXPRewardEquip(string category)
        {
        }
    }
}
