/*
 * Builds an event modifier from a callback typed to DTCModifierEvent, and adds the UseSuperValue
 * flag and an optional "Temporary" group.
 */
using UnityEngine;

[System.Serializable]
public class DTCModifierEvent : BasicModifierEvent, IDTCModifier
{
    public DTCModifierEvent(ModifierEventType type,
        System.Action<GameObject, DTCModifierEvent, ModifierHandlerArgs> action, bool temporary) : this(type, action)
    {
        if (temporary)
            Group = "Temporary";
    }

    public DTCModifierEvent(ModifierEventType type,
        System.Action<GameObject, DTCModifierEvent, ModifierHandlerArgs> action) : base(string.Empty, string.Empty, 1, type, (author, modifier, args) => action(author, (DTCModifierEvent)modifier, args))
    {
    }

    public bool UseSuperValue { get; set; }
}
