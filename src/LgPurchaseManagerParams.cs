using UnityEngine;

/// <summary>
/// Init parameters for the LgPurchaseManager
/// </summary>
public class LgPurchaseManagerParams
{
    /// <summary>
    /// The different purchasing types.
    /// </summary>
    /// <remarks>
    /// Currently only used on Android.
    /// </remarks>
    public AndroidPurchasingType apiToUse = AndroidPurchasingType.Google;

    /// <summary>
    /// The key to use for google IAB api.
    /// </summary>
    /// <remarks>
    /// Must be set on Android Google builds.
    /// </remarks>
    public string googleAndroidPublicKey;

    /// <summary>
    /// Passed with appSecret to FortumoBinding.init when the billing portal is Fortumo; the Google
    /// and Amazon portals do not read them.
    /// </summary>
    public string serviceId;
    public string appSecret;

    /// <summary>
    /// List of skus to init with.
    /// </summary>
    /// <remarks>
    /// Must be set on Android Amazon builds.
    /// </remarks>
    public string[] skusToInitWith = new string[0];
}
