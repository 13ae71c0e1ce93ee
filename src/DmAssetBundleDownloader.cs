/*
 * Downloads a queue of asset bundles one at a time through Unity's WWW cache and exposes progress,
 * a bailout flag and an error flag to whoever polls it. The constructor stores the caller's
 * RequestData list, and Start enters a single DownloadingState. That state's DoUpdate, called each
 * tick, takes the next entry, watches the live request, collects finished bundles and works out
 * overall progress. The state ends itself by swapping to null when every request is finished, when
 * the device stays offline too long, or when progress stops changing for too long. Results are
 * read through GetBundles and are also published to DmStaticArgs.bundles on success.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;
using Object = UnityEngine.Object;
using EvbeNia.Brariren;
using EvbeNia.ExternalIntegration;

public class DmAssetBundleDownloader : LgFsm
{

	#region Private Members
	/// <summary>
	/// The only state this machine enters; it is built once in the constructor and reused by Start.
	/// </summary>
	private DownloadingState downloadingState;

	private EvbeNia.Brariren.DmDownloadAssetsData assetData;

	private ArrayList assetBundleRequests;
	private WWW currentRequest;
	/// <summary>
	/// Total request count, taken at construction; it stays fixed as the queue shrinks and is the
	/// denominator of the progress formula.
	/// </summary>
	private int numRequests;
	/// <summary>
	/// Queue of RequestData values; DoUpdate casts each entry to RequestData, so an element of any
	/// other type fails at that cast.
	/// </summary>
	private ArrayList requestData;
	private Action<DmPopupDialogueFsm.PopupReturnValue> callback;
	private float progress;
	private ArrayList bundles;
	private bool bailout;
	private bool error;
	#endregion


	#region Public Methods
	public DmAssetBundleDownloader(ArrayList requests, Action<DmPopupDialogueFsm.PopupReturnValue> callback = null)
		: base("DmAssetBundleDownloader")
	{


		assetBundleRequests = new ArrayList();
		requestData = new ArrayList();
		bundles = new ArrayList();

		bailout = false;
		error = false;

		// The caller's list itself is kept, not copied, so its entries are removed from it as
		// downloads start.
		requestData = requests;


		this.callback = callback;


		numRequests = requestData.Count;


		downloadingState = new DownloadingState(this);

	}

	public override void Destroy()
	{
		base.Destroy ();
	}

	public override void Start()
	{
		base.Start();
		SwapState(downloadingState);
	}

	/// <summary>
	/// Passes a popup answer to the optional callback, then leaves the current state, which stops
	/// the download loop.
	/// </summary>
	public void LoadingPopupResponse(DmPopupDialogueFsm.PopupReturnValue response)
	{
		LgBaseClass.DebugLogWarning("LoadingPopupResponse called.");

		if (callback != null)
		{
			callback(response);
		}

		SwapState(null);
	}

	public float GetProgress()
	{

		return progress;
	}

	public bool Bailout()
	{

		return bailout;
	}

	public bool Error()
	{

		return error;
	}

	public void ForceError()
	{
		error=true;
	}

	/// <summary>
	/// Bundles come back in the order their requests finished, one for each request that ended
	/// without an error.
	/// </summary>
	public AssetBundle[] GetBundles()
	{

		return (AssetBundle[])bundles.ToArray(typeof(AssetBundle));
	}
	#endregion

	public struct RequestData
	{
		public string url;
		public int version;

		public RequestData(string url, int version)
		{
			this.url = url;
			this.version = version;
		}
	}

	private class DownloadingState : LgFsmState
	{

		protected DmAssetBundleDownloader mainFsm;

		float deltaTime;

		/// <summary>
		/// Sum of frame times spent offline; it is reset whenever the device reports online, so
		/// only an unbroken offline stretch counts.
		/// </summary>
		float offlineBailoutTimer;
		/// <summary>
		/// Sum of frame times in which the computed progress equalled the last stored progress.
		/// </summary>
		float noProgressTimer;



		/// <summary>
		/// Error flag for this run; it is copied to the parent's error field only when all
		/// downloads finish.
		/// </summary>
		bool error;

		public DownloadingState(LgFsm parent)
			: base(parent)
		{

			mainFsm = (DmAssetBundleDownloader)parent;
		}

		public override void DoUpdate()
		{
			if (LgOnlineManager.IsOnline())
			{
				offlineBailoutTimer = 0;
			}
			else
			{
				offlineBailoutTimer += GetDeltaTime();
			}

			// Once the offline sum reaches 15, this sets bailout, reports the progress reached and
			// stops.
			if (offlineBailoutTimer >= 15f)
			{

				mainFsm.bailout = true;
				var arguments = new Dictionary<string, object> ();
				arguments.Add ("Progress", mainFsm.progress);
				LgMixpanel.TrackEventWithProperties ("AssetBundleDownloaderBailout", arguments);
				SwapState (null);
				return;

			}


			// Only one request is in flight at a time; the next queued entry starts on the tick
			// after the previous one is cleared.
			if (mainFsm.currentRequest == null && mainFsm.requestData.Count > 0)
			{
				RequestData requestData = (RequestData)mainFsm.requestData[0];
				mainFsm.requestData.RemoveAt(0);
				mainFsm.currentRequest = WWW.LoadFromCacheOrDownload(requestData.url, requestData.version);
				LgBaseClass.DebugLogWarning("Created new request for asset : " + requestData.url);
			}


			// Starts at 1 so that an empty queue with no live request falls through to completion
			// on the first tick.
			float progress = 1;

			if (mainFsm.currentRequest != null)
			{
				bool remove = false;

				if (mainFsm.currentRequest.isDone)
				{
					LgBaseClass.DebugLogWarning("Request done");
					if (string.IsNullOrEmpty(mainFsm.currentRequest.error))
					{
						LgBaseClass.DebugLogWarning("Finished. Removing : " + mainFsm.currentRequest.url);
						remove = true;
					}
					else
					{
						if (!string.IsNullOrEmpty(mainFsm.currentRequest.error))
						{
							LgBaseClass.DebugLogWarning("Error. : " + mainFsm.currentRequest.error + ". Request : " + mainFsm.currentRequest.url);
						}
						else
						{
							LgBaseClass.DebugLogWarning("Error with unavailable text. Could be due to lack of network conenction.");
						}

						// A failed request is still removed so the queue moves on, but it adds no
						// bundle and marks the run as errored.
						Dictionary<string, object> props = new Dictionary<string, object>();
						props.Add("Url", mainFsm.currentRequest.url);
						props.Add("Error", mainFsm.currentRequest.error);
						LgMixpanel.TrackEventWithProperties("AssetLoadError", props);

						remove = true;
						error=true;
					}
				}


				// Counts the queued requests plus the unfinished share of the current one against
				// the total. Example: 4 requests, 2 still queued and the current one at 0.5 gives
				// 1 - (2 + 0.5) / 4 = 0.375.
				progress = 1 - ((mainFsm.requestData.Count + (1 - mainFsm.currentRequest.progress)) / mainFsm.numRequests);
				// Keeps progress below 1 while entries remain queued, so the completion check
				// below cannot fire early.
				if (mainFsm.requestData.Count != 0 && progress >= 1)
				{
					progress = 0.9f;
				}
				if (mainFsm.currentRequest.isDone && remove)
				{
					LgBaseClass.DebugLogWarning("Finished with request : " + mainFsm.currentRequest.url);
					if (string.IsNullOrEmpty(mainFsm.currentRequest.error))
					{
						mainFsm.bundles.Add(mainFsm.currentRequest.assetBundle);
					}

					mainFsm.currentRequest = null; 

				}
			}

			// The comparison runs before mainFsm.progress is updated, so any change since the last
			// stored value resets the stall timer.
			if (mainFsm.progress == progress)
			{
				noProgressTimer += GetDeltaTime();
			}
			else
			{
				noProgressTimer = 0;
			}

			if (noProgressTimer >= 35f)
			{

                mainFsm.bailout = true;
                var arguments = new Dictionary<string, object> ();
                arguments.Add ("Progress", mainFsm.progress);
                LgMixpanel.TrackEventWithProperties ("AssetBundleDownloaderNoProgressBailout", arguments);
                SwapState (null);
                return;

			}

			// Stored progress only moves while a request is alive; on the tick a request is
			// cleared, it keeps its previous value.
			if (mainFsm.currentRequest != null)
			{
				mainFsm.progress = progress;
			}


			// Completion needs both no live request and progress at 1. When the last request
			// finishes, the formula gives 1 - (0 + 0) / n = 1, so this fires in that same tick.
			if ( mainFsm.currentRequest == null && progress>=1 )
			{
				mainFsm.error = error;
				mainFsm.progress = 1;
				LgBaseClass.DebugLogWarning("Done with everything. RequestData count : " + mainFsm.requestData.Count);
				DmStaticArgs.bundles = mainFsm.GetBundles ();
				SwapState(null);
			}
		}

		public override void EnterState()
		{
			LgBaseClass.DebugLog("EnterState of DownloadingState in DmAssetBundleDownloader");
			offlineBailoutTimer = 0;
			error = false;
			mainFsm.progress = 0;
			mainFsm.currentRequest = null;
		}

		public override void ExitState()
		{
			LgBaseClass.DebugLog("ExitState of DownloadingState in DmAssetBundleDownloader");
		}
	}

}
