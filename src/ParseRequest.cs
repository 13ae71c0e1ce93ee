using UnityEngine;
using EvbeNia;

#if UNITY_EDITOR || UNITY_IOS || UNITY_ANDROID
using System.Security.Cryptography;


public class ParseRequest : LgBaseClass
{
	private string method;
	private string path;
	private object payload;
	private System.Action resultHandler;

	public int code;
	public byte[] response;
	public string uri;

	public ParseRequest( string method, string path, object payload )
	{
		this.method = method;
		this.path = path;
		this.payload = payload;
	}


	public void Send( System.Action handler )
	{
		string path = UniParse.baseURL + this.path;

		if( this.method.ToLower() == "get" )
		{
			DebugLogWarning("Fetch this off parse using native wrapper: " + path + " using json: " + this.payload);
		}
		else if( this.method.ToLower() == "put" )
		{
			DebugLogWarning("Save this to parse using native wrapper: " + path + " using json: " + this.payload);
		}
	}
}

#endif // UNITY_EDITOR || UNITY_IOS || UNITY_ANDROID
