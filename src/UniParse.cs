/// <summary>
/// The Parse REST client that ParseClass and ParseInstance send through: it holds the keys, the
/// server's address and the session token, and builds the requests. A ParseRequest is sent through
/// the native wrapper (see ParseRequest.Send).
/// </summary>
public class UniParse
{
	/// <summary>
	/// Request paths start with "/", e.g. "/users".
	/// </summary>
	public static string baseURL = "https://api.parse.com/1";

	public static string applicationId;
	public static string RESTAPIKey;

	private static UniParse instance = new UniParse();

	public static UniParse Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Set by a login, for the requests that follow.
	/// </summary>
	public string sessionToken;

	public ParseRequest Request(string method, string path, object payload = null)
	{
		return new ParseRequest(method, path, payload);
	}
}
