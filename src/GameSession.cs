/*
 * Static name-to-object store shared by the whole program: Get returns null for unknown names, Set
 * adds or overwrites, and the private constructor prevents instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSession {

    private GameSession() { }

    static readonly Dictionary<string, object> datas = new Dictionary<string, object>();
  
    public static object Get(string name)
    {
        if (!datas.ContainsKey(name))
        {
            return null;
        }
        return datas[name];
    }

    public static void Set(string name, object obj) 
    {
        datas[name] = obj;
    }
}
