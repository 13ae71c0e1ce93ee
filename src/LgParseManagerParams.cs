/// <summary>
/// Init parameters for the LgParseManager
/// </summary>
public class LgParseManagerParams
{
    /// <summary>
    /// The Parse application id and client key the native plugin initialises with.
    /// </summary>
    public string AppId;
    public string ClientKey;

    /// <summary>
    /// The REST key; set on UniParse for its REST requests and sent as a header by the editor FSM.
    /// </summary>
    public string RestApiKey;

    public string MasterKey;

    /// <summary>
    /// The Facebook app that Parse links its users with.
    /// </summary>
    public string FacebookAppId;

    /// <summary>
    /// Permissions asked for at Facebook login.
    /// </summary>
    public string[] FacebookPermissions = new string[0];

    /// <summary>
    /// Push channels, separated by "###". Init rewrites them to the portal and name standard; the
    /// rewritten list is the one registered after the device registers for push.
    /// </summary>
    public string PushChannels = string.Empty;
}
