using UnityEngine;

[System.Serializable]
public enum BasicModifierStat_UpdateType
{
	ADD, // Add v to base
	MULT, // Multiply base by v
	/// <summary>
	/// v is a proportion of the base value that is applied to the base value.
	/// </summary>
	POURC, // Apply v of base to base
}
