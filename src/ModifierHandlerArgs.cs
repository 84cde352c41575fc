/*
 * Event arguments for modifier handlers: a target object, the authoring ModifierSystem, and a
 * string-keyed parameter bag that the constructor creates empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Evènement pour le système de buff.
/// </summary>
public class ModifierHandlerArgs : EventArgs
{
    public ModifierHandlerArgs()
    {
        this.OptionalParameters = new Dictionary<string, object>();
    }

    public GameObject TargetGameObject { get; set; }
    public Dictionary<string, object> OptionalParameters { get; private set; }
    public ModifierSystem AuthorModifierSystem { get; set; }
}
