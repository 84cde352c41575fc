using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This Priority Queue is based upon the wikipedia article here.
/// http://en.wikipedia.org/wiki/Priority_queue
/// </summary>
/// <typeparam name="T"></typeparam>
internal class PriorityQueue<T> where T : IIndexedObject
{
    protected IComparer<T> mComparer;
    protected T[] InnerList;
    private int currentListIndex;

    public PriorityQueue(IComparer<T> comparer, int capacity)
    {
        mComparer = comparer;
        InnerList = new T[capacity];
        currentListIndex = 0;
    }

    #region Private_Methods
    protected void SwitchElements(int inI, int inJ)
    {
        T h = InnerList[inI];
        InnerList[inI] = InnerList[inJ];
        InnerList[inJ] = h;
        InnerList[inI].Index = inI;
        InnerList[inJ].Index = inJ;
    }

	protected virtual int OnCompare(int i, int j)
    {
		return mComparer.Compare(InnerList[i], InnerList[j]);
    }
    #endregion

    /// <summary>
    /// Push an object onto the PQ
    /// </summary>
    /// <param name="item">The new object</param>
    /// <returns>The index in the list where the object is _now_. This will change when objects are taken from or put onto the PQ.</returns>
	public int Push(T item)
    {
        int p = currentListIndex, p2;
		item.Index = currentListIndex;
		InnerList [currentListIndex++] = item;
        do
        {
            if (p == 0)
				break; // item reached the top
            p2 = (p - 1) / 2;
            if (OnCompare(p, p2) < 0)
            {
                SwitchElements(p, p2);
                p = p2;
            }
            else
				break; // item at appropriate level
        } while (true);
        return p;
    }
    /// <summary>
    /// Get the smallest object and remove it.
    /// </summary>
    /// <returns>The smallest object</returns>
    public T Pop()
    {
        T result = InnerList[0];
        int p = 0, p1, p2, pn;
		InnerList[0] = InnerList[currentListIndex - 1]; InnerList[0].Index = 0;
        --currentListIndex;
        result.Index = -1;
		do
        {
            pn = p;
            p1 = 2 * p + 1;
            p2 = 2 * p + 2;
			if (currentListIndex > p1 && OnCompare(p, p1) > 0)
				p = p1;
			if (currentListIndex > p2 && OnCompare(p, p2) > 0)
				p = p2;

			if (p == pn)
				break;
            SwitchElements(p, pn);
        } while (true);
        return result;
    }

    /// <summary>
    /// Notify the PQ that the given object has changed
    /// and the PQ needs to restore order.
    /// </summary>
    /// <param name="item">The changed object.</param>
    public void Update(T item) {
        int max = currentListIndex, child;
        // Up towards the root while the parent is larger, then down while a child is smaller.
        while (item.Index > 0 && OnCompare((item.Index - 1) / 2, item.Index) > 0) {
			SwitchElements ((item.Index - 1) / 2, item.Index);
        }
        while ((child = 2 * item.Index + 1) < max) {
			if (child + 1 < max && OnCompare(child + 1, child) < 0)
				child++;
			if (OnCompare(child, item.Index) >= 0)
				break;
			SwitchElements (child, item.Index);
        }
    }

    /// <summary>
    /// Returns default(T) when empty instead of throwing.
    /// </summary>
    public T Peek()
    {
		if (currentListIndex > 0)
			return InnerList[0];
        return default(T);
    }

    /// <summary>
    /// Only resets the count; old references remain in the array until they are overwritten.
    /// </summary>
    public void Clear()
    {
		currentListIndex = 0;
    }

    public int Count
    {
		get { return currentListIndex; }
    }
}
