/*
 * NONE is 1, not 0, so ATTAQUE through UTILITAIRE take the values 2 to 4.
 */
using UnityEngine;

[System.Serializable]
public enum SpecializationEnum
{
	NONE = 1,
	ATTAQUE,
    RESISTANCE,
    UTILITAIRE
}
