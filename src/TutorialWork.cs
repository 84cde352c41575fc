/*
 * Holds one tutorial step: its text, a condition on PlayerData, and an action run with the
 * TutorialSystem and PlayerData.
 */
using UnityEngine;
using System;

public class TutorialWork
{
  public string Text { get; private set; }
  public Func<PlayerData, bool> Condition { get; private set; }
  public Func<TutorialSystem, PlayerData, bool> Action { get; private set; }

  public TutorialWork(string text, Func<PlayerData, bool> condition, Func<TutorialSystem, PlayerData, bool> action)
  {
    this.Text = text;
    this.Condition = condition;
    Action = action;

    // When no action is given, the default sets TUTORIAL_DELAY on the system's shared timer on
    // every call and starts the timer if it is idle. Once the timer is done it stops it and
    // returns true; until then it returns false.
    if (Action == null)
    {
      Action = (system, data) =>
      {
        // Change this value if we want to wait longer :
        system.Timer.SetDelay(TutorialSystem.TUTORIAL_DELAY);

        if (!system.Timer.IsPlaying())
          system.Timer.Start();

        if (system.Timer.IsDone())
        {
          system.Timer.Stop();

          return true;
        }

        return false;
      };
    }
  }
}
