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

	void Awake()
	{
		// Read by the DmPersistentFsm constructor, so they are set before the core creates it.
		DmStaticArgs.PRODUCT_NAME = PRODUCT_NAME;
		DmPersistentFsm.PanelParamsName = PANEL_PARAMS_NAME;
		DmPersistentFsm.CardsParamsName = CARDS_PARAMS_NAME;

		// Init's params: DmPersistentFsm's load state calls the API of each of its managers.
		LgCore.Create(Init.EngineParams("DmGamePersistentFsm"));
	}
}
