/// <summary>
/// Gathers plain enumerations used across the program: Android purchasing backends, popup size and
/// type, text-to-speech queueing, HTTP request progress, interpolation curves, bundle, currency,
/// offer, reward and unlock kinds, offer-wall category roots and HTTP verbs. Every member in these
/// enums has an explicit integer value, so a cast to or from int always maps to the same member.
/// </summary>
public enum AndroidPurchasingType
{
    Amazon = 0,
    Fortumo = 1,
    Google = 2,
}

public enum DmPopupSize
{
    Large = 0,
    Small = 1,
}

public enum DmPopupType
{
    None = 0,
    System = 1,
}

public enum TTSQueueMode
{
    Flush = 0,
    Add = 1,
}

namespace HTTP
{
    public enum RequestState
    {
        Waiting = 0,
        Reading = 1,
        Done = 2,
    }
}

namespace EvbeNia
{
    /// <summary>
    /// Values 0 to 5 are single curve names. From 6 to 35 the members come in In, Out and InOut
    /// triples for each family, from Quad through Bounce.
    /// </summary>
    public enum InterpType
    {
        Lerp = 0,
        Sinerp = 1,
        Coserp = 2,
        Hermitite = 3,
        Linear = 4,
        Swing = 5,
        EaseInQuad = 6,
        EaseOutQuad = 7,
        EaseInOutQuad = 8,
        EaseInCubic = 9,
        EaseOutCubic = 10,
        EaseInOutCubic = 11,
        EaseInQuart = 12,
        EaseOutQuart = 13,
        EaseInOutQuart = 14,
        EaseInQuint = 15,
        EaseOutQuint = 16,
        EaseInOutQuint = 17,
        EaseInSine = 18,
        EaseOutSine = 19,
        EaseInOutSine = 20,
        EaseInExpo = 21,
        EaseOutExpo = 22,
        EaseInOutExpo = 23,
        EaseInCirc = 24,
        EaseOutCirc = 25,
        EaseInOutCirc = 26,
        EaseInElastic = 27,
        EaseOutElastic = 28,
        EaseInOutElastic = 29,
        EaseInBack = 30,
        EaseOutBack = 31,
        EaseInOutBack = 32,
        EaseInBounce = 33,
        EaseOutBounce = 34,
        EaseInOutBounce = 35,
    }
}

namespace EvbeNia.Brariren
{
    public enum DmBundleType
    {
        Panel = 0,
        CardAssets = 1,
        ThirdPartyAdvert = 2,
        ConceptArt = 3,
        MusicAsset = 4,
    }

    /// <summary>
    /// Credits is the only member, so default(DmCurrencyType) is Credits.
    /// </summary>
    public enum DmCurrencyType
    {
        Credits = 0,
    }

    public enum DmOfferType
    {
        Offerwall = 0,
        GameOfDay = 1,
        FacebookPost = 2,
        Rate = 3,
        FacebookLike = 4,
        AdColony = 5,
    }

    /// <summary>
    /// None is 0, so an unset DmRewardType field reads as None.
    /// </summary>
    public enum DmRewardType
    {
        None = 0,
        Credits = 1,
    }

    public enum DmUnlockType
    {
        UnlockNone = 0,
        UnlockUrl = 1,
        UnlockMusic = 2,
        UnlockImage = 3,
    }
}

namespace EvbeNia.ExternalIntegration.W3iResources
{
    /// <summary>
    /// Numbering starts at 1, so default(RootCategoryType) is 0 and matches no named member.
    /// </summary>
    public enum RootCategoryType
    {
        Main = 1,
        Custom = 2,
        IAP = 3,
    }
}

namespace EvbeNia.Networking
{
    /// <summary>
    /// The four verbs are numbered 0 to 3 in the order GET, POST, PUT, DELETE.
    /// </summary>
    public enum LgHttpMethods
    {
        GET = 0,
        POST = 1,
        PUT = 2,
        DELETE = 3,
    }
}
