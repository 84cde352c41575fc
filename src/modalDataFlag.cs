/// <summary>
/// Which lobby choice ModalDescription describes; the values are the data types of
/// DelayedDataText (3 weapon, 4 specialization).
/// </summary>
public enum modalDataFlag
{
	Weapon = 3,
	Specialization = 4
}
