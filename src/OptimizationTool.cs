/*
 * Small helpers: a Text setter that skips unchanged strings and a dictionary key test by linear
 * scan.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public static class OptimizationTool
{

    #region OTHER


    public static void SetText(this Text text, string str)
    {
        if (!text.text.Equals(str))
        {
            text.text = str;
        }
    }


    #endregion


    #region Collections

    public static bool IsKeyExist<T, V>(Dictionary<T, V> dict, T key)
    {
        // Compares each key with Equals in turn, so the cost grows with the number of entries.
        var allKeys = dict.GetEnumerator();
        while (allKeys.MoveNext())
        {
            if (allKeys.Current.Key.Equals(key))
            {
                return true;
            }
        }
        return false;
    }
    #endregion
}
