/// <summary>
/// The persistent FSM of the Dm product, named by its core loader (DmCoreLoader): everything it does
/// is DmPersistentFsm's.
/// </summary>
public class DmGamePersistentFsm : DmPersistentFsm
{
	public DmGamePersistentFsm()
	{
	}
}
