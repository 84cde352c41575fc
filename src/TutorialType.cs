/*
 * Tutorial bit flags: each member is a distinct power of two, so several steps can be combined in
 * one value with bitwise OR.
 */
using UnityEngine;

[System.Flags]
public enum TutorialType
{
  NONE = 0,

  // Commands
  COMMANDS_ZQSD = 1,
  COMMANDS_DASH = 2,
  COMMANDS_AIMSHOOT = 4,

  // Objectives
  OBJECTIVE_MAIN = 8,
  OBJECTIVE_RADAR1 = 16,
  OBJECTIVE_RADAR2 = 32,
  OBJECTIVE_ULTIMATE = 64,
  OBJECTIVE_POWERUP = 128,
  OBJECTIVE_SECONDARYSHOOT = 256,

  // Skill Selection
  SKILL_AFTERDEAD1 = 512,
  SKILL_AFTERDEAD2 = 1024,

  // Unique
  WEAPON_BURN = 2048,
  IN_BUSH = 4096
}
