/*
 * Abstract modifier event that passes its name, description, level and delay on to ModifierEvent,
 * reports type NONE, and does nothing when CalledEvent is invoked.
 */
using UnityEngine;

[System.Serializable]
public abstract class ModifierStartEnd : ModifierEvent
{
    public ModifierStartEnd(string name, string description) : base(name, description)
    {
    }

    public ModifierStartEnd(string name, string description, int level) : base(name, description, level)
    {
    }

    public ModifierStartEnd(string name, string description, int level, float delay) : base(name, description, level, delay)
    {
    }
    
    public override ModifierEventType Type => ModifierEventType.NONE;
		
    /// <summary>
    /// The empty body means calling this has no effect unless a subclass overrides it.
    /// </summary>
    public override void CalledEvent(GameObject author, ModifierHandlerArgs args)
    {
    }
}
