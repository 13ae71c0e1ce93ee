/*
 * Defines paired Api and Listener interfaces for six external services: ads, device utilities,
 * leaderboards, a backend with Facebook login, in-app purchase and an offer wall. Each Api
 * interface exposes IsBusy, IsAvailable and an Init that takes its own params type, followed by
 * service calls. Each Listener interface receives that service's results. The backend's data calls
 * report through Action<bool, string, object> callbacks rather than its listener. The three
 * GameCircle enums at the top supply the conflict, leaderboard-scope and popup-position choices.
 */
using System;
using System.Collections.Generic;

public enum GameCircleConflictStrategy
{
    AUTO_RESOLVE_TO_CLOUD = 0,
    AUTO_RESOLVE_TO_IGNORE = 1,
    PLAYER_SELECT = 2,
}

/// <summary>
/// Passed to RequestLocalPlayerScore to pick which ranking the score is read from.
/// </summary>
public enum GameCircleLeaderboardScope
{
    FriendsAllTime = 0,
    GlobalAllTime = 1,
    GlobalDay = 2,
    GlobalWeek = 3,
}

public enum GameCirclePopupLocation
{
    BOTTOM_CENTER = 0,
    BOTTOM_LEFT = 1,
    BOTTOM_RIGHT = 2,
    TOP_CENTER = 3,
    TOP_LEFT = 4,
    TOP_RIGHT = 5,
}

/// <summary>
/// Every ad call is keyed by a zone id string.
/// </summary>
public interface ILgAdColonyApi
{
    bool IsBusy();
    bool IsAvailable();
    void Init(LgAdColonyManagerParams initParams);
    bool IsAdAvailable(string zoneId);
    bool IsV4VCAvailable(string zoneId);
    void OfferV4VC(string zoneId);
    void PlayAd(string zoneId);
    void PlayV4VC(string zoneId);
    /// <summary>
    /// The amount comes back as a string here, while V4VCFinished reports the amount as an int.
    /// </summary>
    string GetV4VCAmount(string zoneId);
}

public interface ILgAdColonyListener
{
    void AdFinished();
    /// <summary>
    /// The name and amount accompany the success flag on completion.
    /// </summary>
    void V4VCFinished(bool success, string name, int amount);
}

public interface ILgEtceteraApi
{
    void Init(LgEtceteraManagerParams initParams);
    bool IsBusy();
    bool IsAvailable();
    void ShowMailComposer(string toAddress, string subject, string body, bool isHTML);
    void ShowLoadingProgress(bool bShow);
    void ShowSceneLoadingProgress(bool bShow);
    void PromptForRating();
    void ShowWebPage(string URL);
    void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonName);
    void AskForReviewNow(string title, string message, string androidLink, string iOSLink);
    void AskForReview();
    void ShowSMSComposer(string message);
    /// <summary>
    /// The delay is a long, named in milliseconds, so large delays do not overflow an int.
    /// </summary>
    void SetLocalNotification(string message, string header, long millisecondsUntilDisplay);
    void ClearLocalNotifications();
    void ShowToastMessage(string toastMessage);
    void SetToastDisplay(string style);
}

public interface ILgEtceteraListener
{
    void ReturnedFromWeb();
    void RatingComplete();
    void MailComposerComplete();
    void SMSComposerComplete();
}

public interface ILgGameCircleApi
{
    bool IsBusy();
    bool IsAvailable();
    void Init(LgGameCircleManagerParams param);
    void ShowLeaderboardsOverlay();
    void RequestLeaderboards();
    void RequestLocalPlayerScore(string leaderboardId, GameCircleLeaderboardScope scope);
    void ShowAchievementsOverlay();
    void UpdateAchievementProgress(string achievementId, float progress);
    void SubmitScore(string leaderboardId, long score);
}

public interface ILgGameCircleListener
{
    void InitResponse(bool success);
}

public interface ILgParseApi
{
    bool IsBusy();
    bool IsAvailable();
    bool IsFacebookLoggedIn();
    bool IsParseLoggedIn();
    void Init(LgParseManagerParams initParams);
    void LoginFacebookUser();
    void CreateAccount(string name, string pass);
    string GetUserId();
    string GetPassword();
    string GetUserFacebookId();
    string GetFacebookUsername();
    void RegisterForPushNotifications();
    void FinalizePushRegistration(string channels);
    /// <summary>
    /// Takes a field key and answers per key; which keys count as editable is decided by the
    /// implementation.
    /// </summary>
    bool IsEditableField(string key);
    void CleanObject(object json);
    /// <summary>
    /// The @ prefix lets the parameter be named where. The callback receives a bool, a string and
    /// an object in that order, and limit caps the query size.
    /// </summary>
    void Query(string classname, string @where, int limit, Action<bool, string, object> callback);
    void GetUser(string objectId, Action<bool, string, object> callback);
    void GetClassInstance(string classname, string objectId, Action<bool, string, object> callback);
    /// <summary>
    /// SaveUser has no class name argument, unlike SaveObject, which needs one.
    /// </summary>
    void SaveUser(object thisJson, Action<bool, string, object> callback);
    void SaveObject(string classname, object thisJson, Action<bool, string, object> callback);
    void PostFacebookMessage(string message, string link, string linkName, string linkToImage, string caption);
}

public interface ILgParseListener
{
    void InitResult(bool bSuccess);
    void LoginResult(bool bSuccess, string error);
    void CreateAccountResult(bool bSuccess, string error);
    void CreateClassOnServerResult(bool bSuccess, string error);
    void GetClassFromServerResult(bool bSuccess, string error);
    void PushRegisterResult(bool bSuccess);
    void PostMessageResult(bool bSuccess);
}

public interface ILgPurchaseApi
{
    bool IsBusy();
    bool IsAvailable();
    void Init(LgPurchaseManagerParams initParams);
    void UnInit();
    /// <summary>
    /// The product is described as string pairs, but the listener reports results by a single
    /// productId.
    /// </summary>
    void Purchase(Dictionary<string, string> product);
}

public interface ILgPurchaseListener
{
    void PurchaseSuccess(string productId);
    void PurchaseFailed(string productId);
}

public interface ILgW3iPublisherApi
{
    void Init(LgW3iPublisherManagerParams initParams);
    bool IsBusy();
    bool IsAvailable();
    void BalanceQuery();
    void ShowOfferWall();
    void ShowFeaturedOffer();
    void SolicitAppUpdate();
}

public interface ILgW3iPublisherListener
{
    /// <summary>
    /// Balances arrive as an LgParamsArray rather than a single number, so several currencies can
    /// be reported at once.
    /// </summary>
    void CurrentBalance(EvbeNia.LgParamsArray currencies);
}
