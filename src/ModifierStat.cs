/*
 * Abstract base for stat modifiers that hooks UpdateValue into a delegate chain keyed by
 * ModifierStatType. Invoking a type's chain lets every attached modifier adjust the value by
 * reference, in turn. The shorter constructors pass level 1 and delay -1 to the full one, which
 * also records the start time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class ModifierStat : IModifier
{
    public ModifierStat(string name, string description, ModifierStatType type) : this(name, description, type, 1)
    {
    }

    public ModifierStat(string name, string description, ModifierStatType type, int level) : this(name, description, type, level, -1)
    {
    }

    public ModifierStat(string name, string description, ModifierStatType type, int level, float delay)
    {
        Name = name;
        Description = description;
        Group = string.Empty;
        Type = type;
        Level = level;
        Delay = delay;
        // Real time since startup is used, so the stamp is unaffected by Time.timeScale.
        TimeStarted = Time.realtimeSinceStartup;
    }

    public string Name { get; private set; }
    public string Description { get; private set; }
    public string Group { get; protected set; }
    public ModifierStatType Type { get; private set; }
    public int Level { get; set; }
    public float Delay { get; set; }
    public float TimeStarted { get; set; }

    public virtual void Attach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        // A missing key is first added with null so the += below has an entry to combine with;
        // adding a delegate to null yields just that delegate.
        if (statsHandler.ContainsKey(Type) == false)
            statsHandler.Add(Type, null);
        statsHandler[Type] += UpdateValue;
    }
    public virtual void Detach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        // The key stays in the dictionary and maps to null once its last handler is removed.
        if (statsHandler.ContainsKey(Type) == true)
            statsHandler[Type] -= UpdateValue;
    }

    public abstract void UpdateValue(ref float value, object author, ModifierHandlerArgs args);
    public abstract void OnStart(GameObject author);
    public abstract void OnEnd(GameObject author);
}
