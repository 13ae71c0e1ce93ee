namespace SwUpgradesHash
{
	using EvbeNia.LGJSONNODES;

	public class UpgradesHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public UpgradesHash()
		{
		}

		#region Accessors
		public SimpleArrayNode<string> RepairmenDescription
		{ 
			get{return GetChild<SimpleArrayNode<string>>("Repairmen description");}
		}
		public SimpleArrayNode<string> ArcherDescription
		{ 
			get{return GetChild<SimpleArrayNode<string>>("Archer description");}
		}
		public NodeArrayNode<UpgradeDataHash> SoulPit
		{ 
			get{return GetChild<NodeArrayNode<UpgradeDataHash>>("SoulPit");}
		}
		public NodeArrayNode<UpgradeDataHash> NecroTower
		{ 
			get{return GetChild<NodeArrayNode<UpgradeDataHash>>("NecroTower");}
		}
		public NodeArrayNode<WallDataHash> WallInfos
		{ 
			get{return GetChild<NodeArrayNode<WallDataHash>>("WallInfos");}
		}
		public NodeArrayNode<UpgradeDataHash> Boneyard
		{ 
			get{return GetChild<NodeArrayNode<UpgradeDataHash>>("Boneyard");}
		}
		public NodeArrayNode<UpgradeDataHash> Laboratory
		{ 
			get{return GetChild<NodeArrayNode<UpgradeDataHash>>("Laboratory");}
		}		
		#endregion
	}

	public class UpgradeDataHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public UpgradeDataHash()
		{
		}

		#region Accessors
		public string Info
		{ 
			get{return GetValue<string>("Info");}
		}
		public int BuildingCostForStrong
		{ 
			get{return GetValue<int>("BuildingCostForStrong");}
		}
		public int BuildingCostForWimpy
		{ 
			get{return GetValue<int>("BuildingCostForWimpy");}
		}
		public int LevelNeeded
		{ 
			get{return GetValue<int>("LevelNeeded");}
		}
		public int BuildingCostForHardcore
		{ 
			get{return GetValue<int>("BuildingCostForHardcore");}
		}
		public int UnitCostForWimpy
		{ 
			get{return TryGetValue("UnitCostForWimpy", -1);}
		}
		public int UnitCostForStrong
		{ 
			get{return TryGetValue("UnitCostForStrong", -1);}
		}
		public int UnitCostForHardcore
		{ 
			get{return TryGetValue("UnitCostForHardcore", -1);}
		}
		public int IncreaseCostFactorForWimpy
		{ 
			get{return TryGetValue("IncreaseCostFactorForWimpy", -1);}
		}
		public int IncreaseCostFactorForStrong
		{ 
			get{return TryGetValue("IncreaseCostFactorForStrong", -1);}
		}
		public int IncreaseCostFactorForHardcore
		{ 
			get{return TryGetValue("IncreaseCostFactorForHardcore", -1);}
		}		
		#endregion
	}

	public class WallDataHash : HashNode
	{
		// DO NOT edit or move this code to a different location.
		// This is procedurally generated
		public WallDataHash()
		{
		}

		#region Accessors
		public string Info
		{ 
			get{return GetValue<string>("Info");}
		}
		public int RepairCost
		{ 
			get{return GetValue<int>("RepairCost");}
		}
		public int FortifyCost
		{ 
			get{return GetValue<int>("FortifyCost");}
		}
		public float WallHP
		{ 
			get{return GetValue<float>("WallHP");}
		}
		public int LevelNeeded
		{ 
			get{return GetValue<int>("LevelNeeded");}
		}		
		#endregion
	}
}
