/*
 * Contract for objects that expose a read-write integer Index.
 */
using UnityEngine;

public interface IIndexedObject
{
	int Index { get; set; }
}
