/*
 * Contract that exposes a single read-write UseSuperValue flag.
 */
using UnityEngine;

public interface IDTCModifier
{
	bool UseSuperValue { get; set; }
}
