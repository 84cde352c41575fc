/*
 * Pairs a modifier with the name, description and sprite used to present it, and carries one
 * UseSuperValue flag down into that modifier. Setting the flag pushes it into the modifier when it
 * is an IDTCModifier, or into each IDTCModifier held directly in a ModifierList.
 */
using UnityEngine;

[System.Serializable]
public class DTCModifierContainer
{
    private bool _useSuperValue;

    public DTCModifierContainer(string name, string description, Sprite sprite, IModifier modifier)
    {
        Name = name;
        Description = description;
        Sprite = sprite;
        Modifier = modifier;

        // The flag is set only after Modifier is assigned, so false reaches the wrapped modifier.
        // Assigning Modifier later does not push the flag, so set UseSuperValue again afterwards.
        UseSuperValue = false;
    }

    public string Name { get; set; }
    public string Description { get; set; }
    public IModifier Modifier { get; set; }
    public Sprite Sprite { get; set; }

    public bool UseSuperValue
    {
        get { return _useSuperValue;}
        set
        {
            _useSuperValue = value;
            if (Modifier is IDTCModifier)
                (Modifier as IDTCModifier).UseSuperValue = _useSuperValue;

            // Only the list's direct entries are visited, so a ModifierList nested inside the list
            // does not receive the flag.
            if (Modifier is ModifierList)
                foreach (IModifier modifier in (Modifier as ModifierList).List)
                {
                    if (modifier is IDTCModifier)
                        (modifier as IDTCModifier).UseSuperValue = _useSuperValue;
                }
                    
        }
    }
}
