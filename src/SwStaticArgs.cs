/*
 * Holds one static setting, the options screen ad id, which starts empty.
 */
using UnityEngine;

public class SwStaticArgs{
	public static string OPTIONS_SCREEN_AD_ID = string.Empty;
	public SwStaticArgs(){}
}
