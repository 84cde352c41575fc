/*
 * Lets a modifier react to one game event. Attach hooks CalledEvent onto the handler delegate
 * stored under the subclass's Type, and Detach unhooks it. The shorter constructors chain to the
 * full one with level 1 and delay -1. The full constructor clears Group and stamps TimeStarted
 * with real time since startup. Subclasses supply OnStart and OnEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class ModifierEvent : IModifier
{
    public abstract ModifierEventType Type { get; }
    public abstract void CalledEvent(GameObject author, ModifierHandlerArgs args);
    public abstract void OnStart(GameObject author);
    public abstract void OnEnd(GameObject author);

    public ModifierEvent(string name, string description) : this(name, description, 1)
    {
    }

    public ModifierEvent(string name, string description, int level) : this(name, description, level, -1)
    {
    }

    public ModifierEvent(string name, string description, int level, float delay)
    {
        Name = name;
        Description = description;
        Level = level;
        Delay = delay;
        Group = string.Empty;
        TimeStarted = Time.realtimeSinceStartup;
    }

    public string Name { get; protected set; }
    public string Description { get; protected set; }
    public string Group { get; protected set; }
    public int Level { get; set; }
    public float Delay { get; set; }
    public float TimeStarted { get; set; }

    public virtual void Attach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        // A null entry is added first so that += has a slot to combine into; combining null with
        // CalledEvent yields just CalledEvent.
        if (eventsHandler.ContainsKey(Type) == false)
            eventsHandler.Add(Type, null);
        eventsHandler[Type] += CalledEvent;
    }
    public virtual void Detach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        // A missing key is ignored here, so Detach without a prior Attach does nothing.
        if (eventsHandler.ContainsKey(Type) == true)
            eventsHandler[Type] -= CalledEvent;
    }
}
