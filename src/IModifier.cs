/*
 * Declares the stats and events a modifier can hook, a delegate shape for each kind of hook, and
 * the modifier contract itself. Attach and Detach both take the caller's two handler dictionaries,
 * one keyed by event type and one keyed by stat type. OnStart and OnEnd each receive the author
 * GameObject, and the contract also carries Level, Delay and TimeStarted.
 */
using UnityEngine;
using System.Collections.Generic;

public enum ModifierStatType
{
	BULLET_DAMAGE,
	BULLET_SIZE,
	BULLET_COUNT,
    BULLET_BURN,
    BULLET_SPEED,
    BULLET_DELAY,
	INACCURACY,
    MULTIPLE_BULLET_INACCURACY,
	BURN_REMOVE,
	ENDURANCE,
	REGENERATION_DELAY,
	REGENERATION_GAIN,
	ASSURANCE,
	MOVEMENT_SPEED,
    DASH_DELAY,
    HITSLOW_RESISTANCE,
    HITSLOW_DELAY,
    DASH_MAXIMUM,
    DASH_FORCE,
    DASH_INVINCIBILITY,
    DASH_DAMAGE,
    RESPAWN_INVINCIBILITY,
    KNOCKBACK
}

[System.Serializable]
public enum ModifierEventType
{
	/// <summary>
	/// NONE is 0, so it is the value a new or unset field of this type holds.
	/// </summary>
	NONE,
	ON_UPDATE,
	AFTER_SHOOT,
	BEFORE_SHOOT,
    ON_BULLET,
	ON_ATTACKER_HIT,
	ON_VICTIM_HIT,
    ON_VICTIM_HURT,
    ON_KILL,
	ON_SPAWN,
    BEFORE_DYING,
	ON_DEAD,
    ON_DASH,
    ON_COLLISION
}

public delegate void ModifierEventHandler(GameObject author, ModifierHandlerArgs args);
/// <summary>
/// The value is passed by ref, so a stat handler changes the caller's float in place instead of
/// returning a new one.
/// </summary>
public delegate void ModifierStatHandler<T>(ref T value, GameObject author, ModifierHandlerArgs args);

public interface IModifier
{
	string Name { get; }
	string Description { get; }
    string Group { get; }
    int Level { get; set; }
    float Delay { get; set; }
    float TimeStarted { get; set; }

	void Attach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler);
	void Detach(Dictionary<ModifierEventType, ModifierEventHandler> eventsHandler, Dictionary<ModifierStatType, ModifierStatHandler<float>> statsHandler);

	void OnStart(GameObject author);
	void OnEnd(GameObject author);
}
