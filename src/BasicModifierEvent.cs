/*
 * Wraps a callback as a modifier event: the constructor stores an event type and a delegate, and
 * each CalledEvent runs that delegate with the author, this event and the handler arguments, while
 * OnStart and OnEnd do nothing.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BasicModifierEvent : ModifierEvent
{
    private ModifierEventType type;
    protected Action<GameObject, ModifierEvent, ModifierHandlerArgs> action;

    public BasicModifierEvent(string name, string description, int level, ModifierEventType type, Action<GameObject, ModifierEvent, ModifierHandlerArgs> action) : base(name, description, level)
    {
        this.type = type;
        this.action = action;
    }

    public override ModifierEventType Type {
        get {
            return type;
        }
    }

    public override void CalledEvent(GameObject author, ModifierHandlerArgs args)
    {
        action(author, this, args);
    }

    public override void OnStart(GameObject author)
    {

    }

    public override void OnEnd(GameObject author)
    {
       
    }
}
