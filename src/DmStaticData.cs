/// <summary>
/// Holds two static ad identifier strings, each initialized empty.
/// </summary>
public class DmStaticData
{
	public static string INCENTIVE_SCREEN_AD_ID = string.Empty;
	public static string SPLASH_SCREEN_AD_ID = string.Empty;
};
