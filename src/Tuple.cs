/*
 * Mutable pair with equality and hashing over both items, and Unpack to hand them to a delegate.
 */
using UnityEngine;
using System;

public sealed class Tuple<T1, T2>
{

	T1 item1;
	T2 item2;
	
	public Tuple(T1 item1, T2 item2)
	{
		this.item1 = item1;
		this.item2 = item2;

	}

	public T1 Item1 {
		get {
			return item1;
		}
		set {
			item1 = value;
		}
	}

	public T2 Item2 {
		get {
			return item2;
		}
		set {
			item2 = value;
		}
	}

	public override String ToString()
	{
		return String.Format("Tuple({0}, {1})", Item1, Item2);
	}

	public override int GetHashCode()
	{
		// Mixes both hashes in order, (17 * 23 + h1) * 23 + h2, so swapped items usually hash
		// differently; a null item throws here.
		int result = 17;
		result = result * 23 + item1.GetHashCode();
		result = result * 23 + item2.GetHashCode();
		return result;
	}

	public override bool Equals(object o)
	{
		// Only an object of exactly this type can be equal.
		if(o==null || ! (o.GetType()==typeof(Tuple<T1, T2>) )) return false;
		
		Tuple<T1, T2> t = (Tuple<T1, T2>) o;
		return item1.Equals(t.item1) && item2.Equals(t.item2);
	}	
		
	public void Unpack(Action<T1, T2> unpackerDelegate)
	{
		unpackerDelegate(Item1, Item2);
	}
}
