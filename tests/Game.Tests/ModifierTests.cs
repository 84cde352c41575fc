/*
 * Each test builds one ModifierSystem on a reset engine and checks it against modifiers added by
 * hand. Stat modifiers of one stat type combine in the order they were added, each scaled by its
 * level, and other stat types are left alone. A modifier given a duration drops out once that much
 * engine time has passed. Call reaches only the handlers for the matching event type that are
 * still attached.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>The modifier engine: how stat modifiers combine, when a timed one ends, and events reaching their handlers.</summary>
public class ModifierTests
{
	/// <summary>A live object with a ModifierSystem whose Start has run (before it, adding throws).</summary>
	static ModifierSystem NewSystem()
	{
		// Shutting down networking and resetting the engine keeps objects from earlier tests out
		// of this one.
		NetworkManager.Shutdown();
		Engine.Reset();
		ModifierSystem skills = new GameObject("Skills").AddComponent<ModifierSystem>();
		// One frame runs Start on the new component; AddModifier throws if it is called before
		// Start has run.
		Engine.Frame();
		return skills;
	}

	[Fact]
	public void StatModifiersChainInAttachOrderScaledByLevel()
	{
		ModifierSystem skills = NewSystem();
		skills.AddModifier(new BasicModifierStat("add", "", ModifierStatType.BULLET_DAMAGE, BasicModifierStat_UpdateType.ADD, 1f, 2));
		skills.AddModifier(new BasicModifierStat("pourc", "", ModifierStatType.BULLET_DAMAGE, BasicModifierStat_UpdateType.POURC, 0.25f, 2));
		skills.AddModifier(new BasicModifierStat("mult", "", ModifierStatType.BULLET_DAMAGE, BasicModifierStat_UpdateType.MULT, 2f, 1));
		skills.AddModifier(new BasicModifierStat("less", "", ModifierStatType.ENDURANCE, BasicModifierStat_UpdateType.POURC, -0.5f, 1));

		// (10 + 1*2) * (1 + 0.25*2) * 2
		Assert.Equal(36f, skills.UpdateValue(ModifierStatType.BULLET_DAMAGE, 10f), 4);
		// A negative percentage divides: 3 / 1.5.
		Assert.Equal(2f, skills.UpdateValue(ModifierStatType.ENDURANCE, 3f), 4);
		// A stat type with no modifiers attached comes back unchanged: 10 stays 10.
		Assert.Equal(10f, skills.UpdateValue(ModifierStatType.BULLET_SPEED, 10f));
	}

	[Fact]
	public void TimedModifierEndsAfterItsDelay()
	{
		ModifierSystem skills = NewSystem();
		// The last argument gives this modifier a 1 s lifetime; the other modifier has none and
		// stays attached.
		skills.AddModifier(new BasicModifierStat("timed", "", ModifierStatType.MOVEMENT_SPEED, BasicModifierStat_UpdateType.ADD, 1f, 1, 1f));
		skills.AddModifier(new BasicModifierStat("kept", "", ModifierStatType.MOVEMENT_SPEED, BasicModifierStat_UpdateType.ADD, 10f, 1));

		// After 0.9 s both modifiers still apply: 1 + 1 + 10 = 12. After another 0.2 s (1.1 s in
		// all), the timed one is gone and the result is 1 + 10 = 11.
		Engine.Run(0.9f);
		Assert.Equal(12f, skills.UpdateValue(ModifierStatType.MOVEMENT_SPEED, 1f));
		Engine.Run(0.2f);
		Assert.Equal(11f, skills.UpdateValue(ModifierStatType.MOVEMENT_SPEED, 1f));
		Assert.Null(skills.GetModifierByName("timed"));
	}

	[Fact]
	public void CallReachesTheAttachedEventOnlyWhileAttached()
	{
		ModifierSystem skills = NewSystem();
		int calls = 0;
		GameObject author = null, target = null;
		ModifierSystem from = null;
		// The handler records what it receives: its first argument is the system's game object,
		// and the args carry the target and the calling system.
		BasicModifierEvent onKill = new BasicModifierEvent("kill", "", 1, ModifierEventType.ON_KILL, (a, m, args) =>
		{
			calls++;
			author = a;
			target = args.TargetGameObject;
			from = args.AuthorModifierSystem;
		});
		skills.AddModifier(onKill);
		ModifierHandlerArgs killArgs = new ModifierHandlerArgs();
		killArgs.TargetGameObject = new GameObject("Victim");

		// No ON_DEAD event is attached, so this call reaches no handler and the count stays at 0.
		skills.Call(ModifierEventType.ON_DEAD, killArgs);
		Assert.Equal(0, calls);
		skills.Call(ModifierEventType.ON_KILL, killArgs);
		Assert.Equal(1, calls);
		Assert.Same(skills.gameObject, author);
		Assert.Same(killArgs.TargetGameObject, target);
		Assert.Same(skills, from);

		// Once the event is removed, the same ON_KILL call reaches no handler, so the count stays
		// at 1.
		skills.RemoveModifier(onKill);
		skills.Call(ModifierEventType.ON_KILL, killArgs);
		Assert.Equal(1, calls);
	}
}
