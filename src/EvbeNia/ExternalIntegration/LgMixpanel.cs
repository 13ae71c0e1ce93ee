using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using EvbeNia.Networking;

namespace EvbeNia.ExternalIntegration
{
	/// <summary>
	/// Queues tracked events and sends them to the analytics service once Init has run and the web
	/// manager is up. Events tracked before then wait in the queue. With no ServerUrl set, nothing is
	/// sent and the queue is dropped on send.
	/// </summary>
	public static class LgMixpanel
	{
		private const string VERSION_PREF = "LgMixpanelGameVersion";
		private const string SEGMENT_PREF = "LgMixpanelSegmentWeekOfYear";

		/// <summary>
		/// The analytics service's track address; Init.cs sets it from a setting.
		/// </summary>
		public static string ServerUrl = string.Empty;

		private static string appToken;
		private static bool bInitialized = false;
		private static bool bDidJustUpgradeVersion = false;
		private static Queue<MixPanelEvent> eventQueue = new Queue<MixPanelEvent>();

		public static void Init(string appId)
		{
			appToken = appId;
			bInitialized = true;

			// The version seen at the last start tells whether this start follows an upgrade.
			string lastVersion = PlayerPrefs.GetString(VERSION_PREF, string.Empty);
			bDidJustUpgradeVersion = lastVersion.Length > 0 && lastVersion != LgCore.EngineParams.GameVersion;
			PlayerPrefs.SetString(VERSION_PREF, LgCore.EngineParams.GameVersion);

			// The player's segment is the week of the year of the first start, kept from then on.
			if (!PlayerPrefs.HasKey(SEGMENT_PREF))
			{
				PlayerPrefs.SetInt(SEGMENT_PREF, CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(DateTime.UtcNow, CalendarWeekRule.FirstDay, DayOfWeek.Sunday));
			}
			PlayerPrefs.Save();

			Flush();
		}

		public static bool DidJustUpgradeVersion
		{
			get { return bDidJustUpgradeVersion; }
		}

		/// <summary>
		/// Tracking is on when the engine asks for Mixpanel and the server message does not turn it
		/// off with TrackEvents "false".
		/// </summary>
		public static bool Track_Events
		{
			get { return MainFlag() && ActiveFlag(); }
		}

		private static bool MainFlag()
		{
			return LgCore.EngineParams != null && LgCore.EngineParams.UseMixpanel;
		}

		private static bool ActiveFlag()
		{
			return LgOnlineManager.onlyInstance == null || LgOnlineManager.GetCustomParam("TrackEvents", "true") != "false";
		}

		public static int GetSegmentWeekOfYear()
		{
			return PlayerPrefs.GetInt(SEGMENT_PREF, 0);
		}

		public static void TrackEventWithProperties(string name, Dictionary<string, object> properties)
		{
			TrackEventWithProperties(name, properties, false, false, false);
		}

		public static void TrackEventWithProperties(string name, Dictionary<string, object> properties, bool ignoreMainFlag, bool ignoreActiveFlag, bool ignoreDisabledList)
		{
			eventQueue.Enqueue(new MixPanelEvent(name, properties, ignoreMainFlag, ignoreActiveFlag, ignoreDisabledList));
			Flush();
		}

		/// <summary>
		/// The events that pass the flags, as the service's JSON list.
		/// </summary>
		private static void Flush()
		{
			if (!bInitialized || LgWebManager.onlyInstance == null)
			{
				return;
			}

			ArrayList batch = new ArrayList();
			bool mainFlag = MainFlag();
			bool activeFlag = ActiveFlag();
			string disabled = "," + (LgOnlineManager.onlyInstance != null ? LgOnlineManager.GetCustomParam("DisabledEvents", string.Empty) : string.Empty) + ",";
			while (eventQueue.Count > 0)
			{
				MixPanelEvent e = eventQueue.Dequeue();
				if ((!mainFlag && !e.ignoreMainFlag) || (!activeFlag && !e.ignoreActiveFlag) ||
					(disabled.Contains("," + e.name + ",") && !e.ignoreDisabledList))
				{
					continue;
				}

				Hashtable props = new Hashtable();
				if (e.properties != null)
				{
					foreach (KeyValuePair<string, object> pair in e.properties)
					{
						props[pair.Key] = pair.Value;
					}
				}
				props["token"] = appToken;
				props["distinct_id"] = SystemInfo.deviceUniqueIdentifier;
				props["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				Hashtable entry = new Hashtable();
				entry["event"] = e.name;
				entry["properties"] = props;
				batch.Add(entry);
			}

			if (batch.Count > 0 && !string.IsNullOrEmpty(ServerUrl))
			{
				Dictionary<string, object> envelope = new Dictionary<string, object>();
				envelope["data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(JSON.JsonEncode(batch)));
				LgWebManager.SendRequest(new LgWebRequest(ServerUrl, "POST", envelope));
			}
		}
	}
}
