/*
 * Checks that a direction turned into an angle and back gives its unit vector, and that GameTimer
 * counts time advanced by Engine.Run on a freshly reset engine.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>Angle helpers and the game's timer, on simulated time.</summary>
public class ToolsTests
{
	[Fact]
	public void DirectionFromAngleInvertsToAngle()
	{
		foreach (Vector2 direction in new[] { Vector2.up, Vector2.right, Vector2.down, Vector2.left, new Vector2(0.6f, -0.8f), new Vector2(-3f, 4f) })
		{
			Vector2 back = direction.ToAngle(false).GetVectorDirectionFromAngle();
			// (-3, 4) comes back as (-0.6, 0.8), hence the comparison with the normalized vector.
			Assert.Equal(direction.normalized.x, back.x, 3);
			Assert.Equal(direction.normalized.y, back.y, 3);
		}
	}

	[Fact]
	public void GameTimerCountsSimulatedTime()
	{
		NetworkManager.Shutdown();
		Engine.Reset();
		GameTimer timer = new GameTimer(2f, true);
		GameTimer idle = new GameTimer(1f);

		Engine.Run(0.5f);
		Assert.False(timer.IsDone());
		Assert.Equal(1.5f, timer.GetTimeleft(), 3);
		Engine.Run(1.6f);
		Assert.True(timer.IsDone());
		// After 2.1 s of a 2 s timer, time left stops at 0 rather than going to -0.1.
		Assert.Equal(0f, timer.GetTimeleft());
		Assert.False(idle.IsDone());

		timer.Reset();
		Assert.False(timer.IsDone());
		Assert.Equal(2f, timer.GetTimeleft(), 3);
		timer.SetDone();
		Assert.True(timer.IsDone());
		Engine.Run(0.5f);
		Assert.Equal(0f, timer.GetTimeleft());
	}
}
