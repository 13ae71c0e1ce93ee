using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeNia.Brariren
{

	/// <summary>
	/// The asset bundles the game downloads, one record per bundle: its scene name (BundleId), its
	/// type, its file and its cache version.
	/// </summary>
	public class DmDownloadAssetsData : EvbeNia.Parse.LgParseData
	{
		private Dictionary<string, DmDownloadAssetsHash> bundleIdList;

		public DmDownloadAssetsData(string className) : base(className)
		{
			bundleIdList = new Dictionary<string, DmDownloadAssetsHash>();
		}

		/// <summary>
		/// Keys every bundle by its BundleId. Dictionary.Add throws on a duplicate BundleId.
		/// </summary>
		protected override void OnPostInit()
		{
			for (int i = 0; i < GetElementCount(); i++)
			{
				DmDownloadAssetsHash hash = GetElementAs<DmDownloadAssetsHash>(i);
				bundleIdList.Add(hash.BundleId, hash);
			}
		}

		public Dictionary<string, DmDownloadAssetsHash> GetBundleIdList()
		{
			return bundleIdList;
		}

		/// <summary>
		/// The first bundle of the given type in element order, or null when there is none.
		/// </summary>
		public DmDownloadAssetsHash GetAssetByBundleType(DmBundleType bundleType)
		{
			for (int i = 0; i < GetElementCount(); i++)
			{
				DmDownloadAssetsHash hash = GetElementAs<DmDownloadAssetsHash>(i);
				if (hash.BundleType == bundleType)
				{
					return hash;
				}
			}
			return null;
		}

		/// <summary>
		/// True when the scene of every bundle can be loaded, that is when every download arrived.
		/// </summary>
		public bool VerifyAvailableScenes()
		{
			foreach (KeyValuePair<string, DmDownloadAssetsHash> pair in bundleIdList)
			{
				if (!Application.CanStreamedLevelBeLoaded(pair.Key))
				{
					LgBaseClass.DebugLogWarning("Scene not available : " + pair.Key);
					return false;
				}
			}
			return true;
		}
	}

	public class DmDownloadAssetsHash : EvbeNia.Parse.ParseHash
	{

		public DmDownloadAssetsHash()
		{

		}

		/// <summary>
		/// The name of the scene the bundle holds, loaded by that name once downloaded.
		/// </summary>
		public string BundleId
		{
			get { return GetValue<string>("BundleId"); }
		}

		public DmBundleType BundleType
		{
			// Enum.Parse throws when the stored string names no DmBundleType member.
			get { return (DmBundleType)System.Enum.Parse(typeof(DmBundleType), GetValue<string>("BundleType")); }
		}

		public EvbeNia.Parse.ParseFileHash PanelsBundle
		{
			get { return GetChild<EvbeNia.Parse.ParseFileHash>("PanelsBundle"); }
		}

		/// <summary>
		/// The cache version: a higher number than the cached copy's forces a fresh download.
		/// </summary>
		public int AssetVersion
		{
			get { return GetValue<int>("AssetVersion"); }
		}

	}

}
