namespace Core.XP
{
    /// <summary>
    /// Events of the XP reward screen, for whoever follows it.
    /// </summary>
    public static class UIEvents
    {
        public delegate void XPRewardHandler();
        public delegate void XPRewardEquipHandler(string category);

        public static event XPRewardHandler XPRewardOpened;
        public static event XPRewardHandler XPRewardClosed;
        public static event XPRewardEquipHandler XPRewardEquip;

        public static void SendXPRewardOpened()
        {
            if (XPRewardOpened != null)
            {
                XPRewardOpened();
            }
        }

        public static void SendXPRewardClosed()
        {
            if (XPRewardClosed != null)
            {
                XPRewardClosed();
            }
        }

        public static void SendXPRewardEquip(string category)
        {
            if (XPRewardEquip != null)
            {
                XPRewardEquip(category);
            }
        }
    }
}
