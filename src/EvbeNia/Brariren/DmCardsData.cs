using System;
using UnityEngine;

namespace EvbeNia.Brariren
{

	/// <summary>
	/// The collectable cards, in element order.
	/// </summary>
	public class DmCardsData : EvbeNia.Parse.LgParseData
	{

		public DmCardsData(string className) : base(className)
		{

		}

		public int GetCardCount()
		{
			return GetElementCount();
		}

		public DmCardHash GetCard(int index)
		{
			return GetElementAs<DmCardHash>(index);
		}

	}

	public class DmCardHash : EvbeNia.Parse.ParseHash
	{

		public DmCardHash()
		{

		}

		public string Title
		{
			get { return GetValue<string>("Title"); }
		}

		/// <summary>
		/// Line breaks are stored as the two characters backslash and n.
		/// </summary>
		public string CardText
		{
			get { return GetValue<string>("CardText"); }
		}

		/// <summary>
		/// Names the card's tier container, "<CardTier>TierContainer".
		/// </summary>
		public string CardTier
		{
			get { return GetValue<string>("CardTier"); }
		}

		public string TextureName
		{
			get { return GetValue<string>("TextureName"); }
		}

		/// <summary>
		/// The price in stars; -1 means the card is not for sale.
		/// </summary>
		public int Cost
		{
			get { return GetValue<int>("Cost"); }
		}

		public int CardId
		{
			get { return GetValue<int>("CardId"); }
		}

		/// <summary>
		/// The user flag set when the card is unlocked; it must start with "Flag" to be synced.
		/// </summary>
		public string UserFlag
		{
			get { return GetValue<string>("UserFlag"); }
		}

		/// <summary>
		/// The prerequisite flag names, comma-separated; empty when the card has none.
		/// </summary>
		private string[] PreReqs
		{
			get { return TryGetValue<string>("PreReqs", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries); }
		}

		public int GetPrereqCount()
		{
			return PreReqs.Length;
		}

		/// <summary>
		/// The user flag of the prerequisite at index, looked up in the user flags data; null when
		/// that data has no such flag.
		/// </summary>
		public DmUserFlagHash GetPrereq(int index)
		{
			return DmPersistentFsm.GetUserFlagsData().GetFlag(PreReqs[index]);
		}

		/// <summary>
		/// What the card unlocks, found by the objectId it points to in the card unlockables data;
		/// null when the card unlocks nothing.
		/// </summary>
		public DmCardUnlockableHash UnlockItem
		{
			get
			{
				EvbeNia.Parse.ParseHash pointer = TryGetChild<EvbeNia.Parse.ParseHash>("UnlockItem");
				if (pointer == null)
				{
					return null;
				}
				return DmPersistentFsm.GetCardsUnlockablesParams().GetByIdAs<DmCardUnlockableHash>(pointer.objectId);
			}
		}

	}

	/// <summary>
	/// What cards unlock: an image, a music track, a web page, or nothing.
	/// </summary>
	public class DmCardUnlockablesData : EvbeNia.Parse.LgParseData
	{

		public DmCardUnlockablesData(string className) : base(className)
		{

		}

	}

	public class DmCardUnlockableHash : EvbeNia.Parse.ParseHash
	{

		public DmCardUnlockableHash()
		{

		}

		public DmUnlockType UnlockType
		{
			// Enum.Parse throws when the stored string names no DmUnlockType member.
			get { return (DmUnlockType)System.Enum.Parse(typeof(DmUnlockType), GetValue<string>("UnlockType")); }
		}

		public string Description
		{
			get { return GetValue<string>("Description"); }
		}

		public string DisplayName
		{
			get { return GetValue<string>("DisplayName"); }
		}

		/// <summary>
		/// The texture name in the concept art, for UnlockImage.
		/// </summary>
		public string Image
		{
			get { return TryGetValue<string>("Image", string.Empty); }
		}

		/// <summary>
		/// The image size in pixels, stored as "width#height", for UnlockImage.
		/// </summary>
		public Vector2 SizeXY
		{
			get
			{
				string[] size = TryGetValue<string>("SizeXY", "0#0").Split(new char[] { '#' });
				return new Vector2(Convert.ToSingle(size[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(size[1], System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// The music scene name, for UnlockMusic.
		/// </summary>
		public string Music
		{
			get { return TryGetValue<string>("Music", string.Empty); }
		}

		/// <summary>
		/// The web page opened, for UnlockUrl.
		/// </summary>
		public string Url
		{
			get { return TryGetValue<string>("Url", string.Empty); }
		}

	}

}
