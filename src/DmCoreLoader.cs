using UnityEngine;
using EvbeNia;

/// <summary>
/// The core loader of the Dm product: sits in the first scene, sets the names DmPersistentFsm and
/// DmStaticArgs read, fills the engine params and creates the core, which starts DmGamePersistentFsm.
/// The engine params are Init's.
/// </summary>
public class DmCoreLoader : MonoBehaviour
{
	/// <summary>Product name: suffixes the serialized class and names the product's flags.</summary>
	public const string PRODUCT_NAME = "Dm";
	/// <summary>The Parse class of the asset bundles (DmDownloadAssetsData).</summary>
	public const string PANEL_PARAMS_NAME = "DmPanelParams";
	/// <summary>The Parse class of the cards (DmCardsData).</summary>
	public const string CARDS_PARAMS_NAME = "DmCards";
	/// <summary>Settings (environment variables) of the product's pages, as Init's server addresses.</summary>
	public const string PRODUCT_PAGE_URL_SETTING = "DM_PRODUCT_PAGE_URL";
	public const string PROMO_PAGE_URL_SETTING = "DM_PROMO_PAGE_URL";
	public const string POST_ICON_URL_SETTING = "DM_POST_ICON_URL";

	void Awake()
	{
		// Read by the DmPersistentFsm constructor, so they are set before the core creates it.
		DmStaticArgs.PRODUCT_NAME = PRODUCT_NAME;
		// Read by the incentive portal: the page the like offer opens and the Facebook post's parts.
		DmStaticArgs.FB_PRODUCT_PAGE = Init.Setting(PRODUCT_PAGE_URL_SETTING, "http://localhost:8080/ProductPage.html");
		DmStaticArgs.PROMO_PAGE = Init.Setting(PROMO_PAGE_URL_SETTING, "http://localhost:8080/PromoPage.html");
		DmStaticArgs.FB_POST_ICON = Init.Setting(POST_ICON_URL_SETTING, "http://localhost:8080/PostIcon.png");
		DmStaticArgs.FB_POST_TITLE = PRODUCT_NAME;
		DmStaticArgs.FB_POST_MESSAGE = " is playing " + PRODUCT_NAME + "!";
		DmPersistentFsm.PanelParamsName = PANEL_PARAMS_NAME;
		DmPersistentFsm.CardsParamsName = CARDS_PARAMS_NAME;

		// Init's params: DmPersistentFsm's load state calls the API of each of its managers.
		LgCore.Create(Init.EngineParams("DmGamePersistentFsm"));
	}
}
