using System;
using UnityEngine;
using EvbeNia;
using EvbeNia.ExternalIntegration;

/// <summary>
/// The core loader of the Dm product: sits in the first scene, sets the names DmPersistentFsm and
/// DmStaticArgs read, fills the engine params and creates the core, which starts DmGamePersistentFsm.
/// Server addresses come from the same settings as Init's; the keys of outside services stay empty.
/// </summary>
public class DmCoreLoader : MonoBehaviour
{
	/// <summary>Product name: suffixes the serialized class and names the product's flags.</summary>
	public const string PRODUCT_NAME = "Dm";
	/// <summary>The Parse class of the asset bundles (DmDownloadAssetsData).</summary>
	public const string PANEL_PARAMS_NAME = "DmPanelParams";
	/// <summary>The Parse class of the cards (DmCardsData).</summary>
	public const string CARDS_PARAMS_NAME = "DmCards";

	void Awake()
	{
		// Read by the DmPersistentFsm constructor, so they are set before the core creates it.
		DmStaticArgs.PRODUCT_NAME = PRODUCT_NAME;
		DmPersistentFsm.PanelParamsName = PANEL_PARAMS_NAME;
		DmPersistentFsm.CardsParamsName = CARDS_PARAMS_NAME;

		EvbeNiaParams eParams = new EvbeNiaParams();
		eParams.persistentFsmName = "DmGamePersistentFsm";
		eParams.GameVersion = "1.0";
		eParams.buildDate = "2026-12-13";
		eParams.DistributionPortal = EvbeNiaParams.DistributionPortals.Google;
		eParams.BillingPortal = EvbeNiaParams.BillingPortals.Google;

		// DmPersistentFsm's load state calls the API of each of these managers.
		eParams.UseLgEtcetera = true;
		eParams.UseLgW3iPublisherManager = true;
		eParams.UseLgParseManager = true;
		eParams.UseLgPurchaseManager = true;
		eParams.UseAdColonyManager = true;

		eParams.ServerMessageURL = Setting(Init.SERVER_MESSAGE_URL_SETTING, "http://localhost:8080/ServerMessage.json");
		LgMixpanel.ServerUrl = Setting(Init.ANALYTICS_URL_SETTING, string.Empty);

		LgCore.Create(eParams);
	}

	private static string Setting(string name, string defaultValue)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? defaultValue : value;
	}
}
