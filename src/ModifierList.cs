/*
 * Bundles event and stat modifiers so they behave as one IModifier. Each member is kept in its
 * typed list and also in the public List of IModifier. Attach, Detach, OnStart and OnEnd forward
 * to every event first, then to every stat. Setting Level copies the value onto all current
 * members. Subclasses add members after construction through AddEvent and AddStats, which keep
 * both lists in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ModifierList : IModifier
{
    /// <summary>
    /// Assigning this field directly skips the Level setter, so members keep their own levels.
    /// </summary>
    public int _level = 0;
    private List<ModifierEvent> _eventsList;
    private List<ModifierStat> _statsList;

    /// <summary>
    /// Only stats are params; events must be passed as an array or null.
    /// </summary>
    public ModifierList(string name, string description, ModifierEvent[] events, params ModifierStat[] stats) : this(name, description, 1, events, stats)
    { }

    public ModifierList(string name, string description, int level, ModifierEvent[] events, ModifierStat[] stats)
        : this(name, description, level, -1, events, stats)
    { }

    public ModifierList(string name, string description, int level, float delay, ModifierEvent[] events, ModifierStat[] stats)
    {
        // Both lists must exist before Level is assigned below, because the Level setter iterates
        // them and would throw on null.
        _eventsList = new List<ModifierEvent>();
        _statsList = new List<ModifierStat>();

        Name = name;
        Description = description;
        // This runs before the arrays are added, so members passed to the constructor keep their
        // own Level until Level is set again.
        Level = level;
        Delay = delay;
        Group = string.Empty;
        List = new List<IModifier>();

        // Null arrays are accepted and simply leave that kind of member empty.
        if (events != null)
        {
            _eventsList.AddRange(events);
            List.AddRange(events);
        }
        if (stats != null)
        {
            _statsList.AddRange(stats);
            List.AddRange(stats);
        }
        TimeStarted = Time.realtimeSinceStartup;
    }

    public string Name { get; private set; }
    public string Description { get; private set; }
    public string Group { get; protected set; }
    public int Level
    {
        get
        {
            return _level;
        }
        set
        {
            _level = value;
            foreach (ModifierEvent e in _eventsList)
            {
                e.Level = value;
            }
            foreach (ModifierStat e in _statsList)
            {
                e.Level = value;
            }
        }
    }
    public float Delay { get; set; }
    public float TimeStarted { get; set; }
    public List<IModifier> List { get; private set; }

    /// <summary>
    /// A member added here is not given the list's current Level; it keeps its own until Level is
    /// next set.
    /// </summary>
    protected void AddEvent(ModifierEvent e)
    {
        _eventsList.Add(e);
        List.Add(e);
    }
    protected void AddStats(ModifierStat e)
    {
        _statsList.Add(e);
        List.Add(e);
    }

    /// <summary>
    /// Forwards the same handler dictionaries to each member, so a stat and an event can both
    /// register there.
    /// </summary>
    public void Attach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        foreach (ModifierEvent e in _eventsList)
        {
            e.Attach(eventsHandler, statsHandler);
        }
        foreach (ModifierStat e in _statsList)
        {
            e.Attach(eventsHandler, statsHandler);
        }
    }
    public void Detach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler)
    {
        foreach (ModifierEvent e in _eventsList)
        {
            e.Detach(eventsHandler, statsHandler);
        }
        foreach (ModifierStat e in _statsList)
        {
            e.Detach(eventsHandler, statsHandler);
        }
    }

    /// <summary>
    /// Events start before stats; OnEnd keeps the same order.
    /// </summary>
    public void OnStart(GameObject author)
    {
        foreach (ModifierEvent e in _eventsList)
        {
            e.OnStart(author);
        }
        foreach (ModifierStat e in _statsList)
        {
            e.OnStart(author);
        }
    }
    public void OnEnd(GameObject author)
    {
        foreach (ModifierEvent e in _eventsList)
        {
            e.OnEnd(author);
        }
        foreach (ModifierStat e in _statsList)
        {
            e.OnEnd(author);
        }
    }
}
