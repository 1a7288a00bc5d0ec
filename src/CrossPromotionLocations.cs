/// <summary>
/// Six placement names, such as ambient, banner, boot and settings, kept as shared string labels.
/// </summary>
public static class CrossPromotionLocations
{
	public static string AMBIENT = "Ambient";
	public static string INTERSTITIAL = "Interstitial";
	public static string BOOT_INTERS = "Boot";
	public static string SETTINGS = "Settings Popup";
	public static string BANNER = "Banner";
	public static string FEATURE = "Feature";
}
