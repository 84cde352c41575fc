/*
 * An event modifier built from a delegate, with level 1, an empty description, its own delay and
 * the Temporary group.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillEvent_Temporary : BasicModifierEvent
{
    public SkillEvent_Temporary(string name, ModifierEventType type, float delay, Action<GameObject, ModifierEvent, ModifierHandlerArgs> action)
        : base(name, "", 1, type, action) {
        Delay = delay;
        Group = "Temporary";
    }
}
