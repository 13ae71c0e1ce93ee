namespace SwUpgradesConfigHash
{
	using EvbeNia.LGJSONNODES;

	public class UpgradesPropertyParentHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public UpgradesPropertyParentHash()
		{
		}

		// convenience method added
		public UpgradePropertyHash GetProperty(string property)
		{
			return GetChild<UpgradePropertyHash>(property);
		}
	}

	public class GiantsCliffHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public GiantsCliffHash()
		{
		}

		#region Accessors
		public BoulderHash Boulder
		{ 
			get{return GetChild<BoulderHash>("Boulder");}
		}
		public UpgradesPropertyParentHash Shalehail
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Shalehail");}
		}
		public UpgradesPropertyParentHash Armstrength
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Armstrength");}
		}
		public UpgradesPropertyParentHash Backstrength
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Backstrength");}
		}		
		#endregion
	}

	public class BoulderHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public BoulderHash()
		{
		}

		#region Accessors
		public int Damage
		{ 
			get{return GetValue<int>("Damage");}
		}
		#endregion
	}

	public class UpgradePropertyHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public UpgradePropertyHash()
		{
		}

		#region Accessors
		public int Chance
		{ 
			get{return TryGetValue("Chance", -1);}
		}
		public int Cost
		{ 
			get{return TryGetValue("Cost", -1);}
		}
		public int SecondaryCost
		{ 
			get{return TryGetValue("SecondaryCost", -1);}
		}
		public bool UsesDiamond
		{ 
			get{return TryGetValue("UsesDiamond", false);}
		}
		public float Value
		{ 
			get{return TryGetValue("Value", -1f);}
		}
		public int Amount
		{ 
			get{return TryGetValue("Amount", -1);}
		}
		public int Rate
		{ 
			get{return TryGetValue("Rate", -1);}
		}
		public int Soulcost
		{ 
			get{return TryGetValue("Soulcost", -1);}
		}
		public int Radius
		{ 
			get{return TryGetValue("Radius", -1);}
		}
		public int Damagepertick
		{ 
			get{return TryGetValue("Damagepertick", -1);}
		}
		public int Secondslasted
		{ 
			get{return TryGetValue("Secondslasted", -1);}
		}
		public float Tickinterval
		{ 
			get{return TryGetValue("Tickinterval", -1f);}
		}
		public int Secondstolast
		{ 
			get{return TryGetValue("Secondstolast", -1);}
		}		
		#endregion
	}

	public class WallHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public WallHash()
		{
		}

		#region Accessors
		public AutoDefenseHash Autodefense
		{ 
			get{return GetChild<AutoDefenseHash>("Autodefense");}
		}
		public UpgradesPropertyParentHash Health
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Health");}
		}
		#endregion
	}

	public class AutoDefenseHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public AutoDefenseHash()
		{
		}

		#region Accessors
		public int Timeinterval
		{ 
			get{return GetValue<int>("Timeinterval");}
		}
		public int Damagepertick
		{ 
			get{return GetValue<int>("Damagepertick");}
		}
		public int Tickinterval
		{ 
			get{return GetValue<int>("Tickinterval");}
		}
		public int Secondslasted
		{ 
			get{return GetValue<int>("Secondslasted");}
		}
		#endregion
	}

	public class SoulPitHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public SoulPitHash()
		{
		}

		#region Accessors
		public UpgradesPropertyParentHash Width
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Width");}
		}
		public UpgradesPropertyParentHash PH
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("PH");}
		}
		public SoulPitReaperHash Reaper
		{ 
			get{return GetChild<SoulPitReaperHash>("Reaper");}
		}
		public UpgradesPropertyParentHash Depth
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Depth");}
		}		
		#endregion
	}

	public class SoulPitReaperHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public SoulPitReaperHash()
		{
		}

		#region Accessors
		public int Soulcost
		{ 
			get{return GetValue<int>("Soulcost");}
		}
		#endregion
	}

	public class NecroTowerHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public NecroTowerHash()
		{
		}

		#region Accessors
		public UpgradesPropertyParentHash Bookofdead
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Bookofdead");}
		}
		public UpgradesPropertyParentHash Intelligence
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Intelligence");}
		}
		public UpgradesPropertyParentHash Bookofice
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Bookofice");}
		}
		public UpgradesPropertyParentHash Willpower
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Willpower");}
		}
		public SpellCostHash Spellcost
		{ 
			get{return GetChild<SpellCostHash>("Spellcost");}
		}
		public UpgradesPropertyParentHash Health
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Health");}
		}
		public UpgradesPropertyParentHash Bookofwinds
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Bookofwinds");}
		}		
		#endregion
	}

	public class SpellCostHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public SpellCostHash()
		{
		}

		#region Accessors
		public int Bolt
		{ 
			get{return GetValue<int>("Bolt");}
		}
		public int Ultimate
		{ 
			get{return GetValue<int>("Ultimate");}
		}
		public int Pushback
		{ 
			get{return GetValue<int>("Pushback");}
		}
		#endregion
	}

	public class LabHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public LabHash()
		{
		}

		#region Accessors
		public UpgradesPropertyParentHash Soulbomb
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Soulbomb");}
		}
		public UpgradesPropertyParentHash Soulstorm
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Soulstorm");}
		}
		public UpgradesPropertyParentHash Ghouglue
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Ghouglue");}
		}		
		#endregion
	}

	public class BoneYardHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public BoneYardHash()
		{
		}

		#region Accessors
		public UpgradesPropertyParentHash Bunkbeds
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Bunkbeds");}
		}
		public UpgradesPropertyParentHash Flamingarrows
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Flamingarrows");}
		}
		public UpgradesPropertyParentHash Puke
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Puke");}
		}
		public UpgradesPropertyParentHash Drawspeed
		{ 
			get{return GetChild<UpgradesPropertyParentHash>("Drawspeed");}
		}		
		#endregion
	}
}
