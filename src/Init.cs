using System;
using UnityEngine;
using EvbeNia;
using EvbeNia.ExternalIntegration;

/// <summary>
/// The core loader: sits in the first scene, fills the engine params for this game and creates the
/// core. Server addresses come from settings (environment variables) that point at this machine;
/// the keys of outside services stay empty.
/// </summary>
public class Init : MonoBehaviour
{
	public const string SERVER_MESSAGE_URL_SETTING = "EVBENIA_SERVER_MESSAGE_URL";
	public const string ANALYTICS_URL_SETTING = "EVBENIA_ANALYTICS_URL";
	public const string FACEBOOK_GRAPH_URL_SETTING = "EVBENIA_FACEBOOK_GRAPH_URL";

	void Awake()
	{
		LgCore.Create(EngineParams("SwPersistentFsm"));
	}

	/// <summary>
	/// The engine params of this Android build, with the service managers the persistent FSM registers
	/// with, for the named persistent FSM.
	/// </summary>
	public static EvbeNiaParams EngineParams(string persistentFsmName)
	{
		EvbeNiaParams eParams = new EvbeNiaParams();
		eParams.persistentFsmName = persistentFsmName;
		eParams.GameVersion = "1.0";
		eParams.buildDate = "2026-12-13";
		eParams.DistributionPortal = EvbeNiaParams.DistributionPortals.Google;
		eParams.BillingPortal = EvbeNiaParams.BillingPortals.Google;

		eParams.UseLgEtcetera = true;
		eParams.UseLgW3iPublisherManager = true;
		eParams.UseLgParseManager = true;
		eParams.UseLgPurchaseManager = true;
		eParams.UseAdColonyManager = true;

		eParams.ServerMessageURL = Setting(SERVER_MESSAGE_URL_SETTING, "http://localhost:8080/ServerMessage.json");
		LgMixpanel.ServerUrl = Setting(ANALYTICS_URL_SETTING, string.Empty);
		LgParseNativeFsm.FacebookGraphUrl = Setting(FACEBOOK_GRAPH_URL_SETTING, LgParseNativeFsm.FacebookGraphUrl);
		return eParams;
	}

	/// <summary>A setting (environment variable), or the default where it is unset.</summary>
	public static string Setting(string name, string defaultValue)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? defaultValue : value;
	}
}
