/*
 * Component holding a list of modifiers and two handler tables, one delegate per event type and
 * one per stat type, passed to each modifier's Attach when added and Detach when removed. Call
 * runs the event delegate for a type, and UpdateValue passes a float through the stat delegate.
 * Start must run before any AddModifier, since it creates the list and sets Author to this
 * GameObject.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


public class ModifierSystem : MonoBehaviour
{

    /// <summary>
    /// Shared by every instance for the overloads without arguments; Call and UpdateValue write
    /// AuthorModifierSystem into it, so it holds whichever system used it last.
    /// </summary>
    private static ModifierHandlerArgs DEFAULT_HANDLERARGS = new ModifierHandlerArgs();

    public GameObject Author { get; set; }

    public List<IModifier> Modifiers { get; private set; }

    private Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler = new Dictionary<ModifierEventType, ModifierEventHandler>();

    private Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler = new Dictionary<ModifierStatType, ModifierStatHandler<float>>();
    
    // Use this for initialization
    public void Start()
    {      
        this.Modifiers = new List<IModifier>();
        this.Author = gameObject;
    }


    public void AddModifier(IModifier modifier)
    {
        AddModifier(modifier, true);
    }

    public void AddModifier(IModifier modifier, bool start)
    {
        this.Modifiers.Add(modifier);
        modifier.Attach(eventsHandler, statsHandler);
        if (start)
        {
            modifier.OnStart(Author);
        }
    }


    public void RemoveModifier(IModifier modifier)
    {
        // Removing a null or unlisted modifier does nothing; otherwise OnEnd runs before its
        // handlers are detached.
        if (modifier == null || !Modifiers.Contains(modifier))
        {
            return;
        }

        modifier.OnEnd(Author);
        modifier.Detach(eventsHandler, statsHandler);
        this.Modifiers.Remove(modifier);
    }

    public void RemoveModifiersByGroup(string modifierGroup)
    {
        // Walks backwards so that removals do not shift entries still to visit; group names match
        // ignoring case.
        for (int i = Modifiers.Count - 1; i >= 0; i--)
        {
            IModifier modifier = Modifiers[i];
            if (modifier.Group.ToLower().Equals(modifierGroup.ToLower()))
            {
                this.RemoveModifier(modifier);
            }
        }
    }

    public void RemoveAllModifier()
    {
        // Unlike RemoveModifier, no OnEnd or Detach runs for the cleared modifiers.
        Modifiers.Clear();
        eventsHandler.Clear();
        statsHandler.Clear();
    }

    // Update is called once per frame
    public void Update()
    {
        for (int i = Modifiers.Count - 1; i >= 0; i--)
        {
            if(i > Modifiers.Count - 1)
            {
                continue;
            }
            IModifier modifier = Modifiers[i];
            // Only a positive Delay expires, measured in real time: a modifier started at 10 with
            // delay 5 is removed on the first frame at or after 15.
            if (modifier.Delay > 0 && modifier.TimeStarted + modifier.Delay <= Time.realtimeSinceStartup)
            {
                this.RemoveModifier(modifier);
            }        
        }
    }

    public void StartAllModifiers()
    {
        for (int i = Modifiers.Count - 1; i >= 0; i--)
        {
            IModifier modifier = Modifiers[i];
            modifier.OnStart(Author);
        }
    }

    public void StopAllModifiers()
    {
        for (int i = Modifiers.Count - 1; i >= 0; i--)
        {
            IModifier modifier = Modifiers[i];
            modifier.OnEnd(Author);
        }
    }

    public void Call(ModifierEventType modifierType)
    {
        Call(modifierType, DEFAULT_HANDLERARGS);
    }

    public void Call(ModifierEventType modifierType, ModifierHandlerArgs args)
    {
        args.AuthorModifierSystem = this; 
        // A type with no entry or a null entry is ignored.
        if (OptimizationTool.IsKeyExist(eventsHandler, modifierType) && eventsHandler[modifierType] != null)
        {
            eventsHandler[modifierType](Author, args);
        }
    }

    public float UpdateValue(ModifierStatType modifierType, float value)
    {
        return UpdateValue(modifierType, value, DEFAULT_HANDLERARGS);
    }


    public float UpdateValue(ModifierStatType modifierType, float value, ModifierHandlerArgs args)
    {
        args.AuthorModifierSystem = this;
        if (statsHandler.ContainsKey(modifierType) && statsHandler[modifierType] != null)
        {
            // The stat delegate edits value in place; with no handler, UpdateValue(type, 100)
            // returns 100.
            statsHandler[modifierType](ref value, Author, args);
        }
        return value;
    }

    public IModifier GetModifierByName(string modifierName)
    {
        foreach (IModifier modifier in Modifiers)
        {
            if (modifier.Name.ToLower().Equals(modifierName.ToLower()))
            {
                return modifier;
            }
        }
        return null;
    }
}
