/*
 * Input bit flags: each member is a distinct power of two, so several combine with bitwise OR.
 */
using UnityEngine;

[System.Flags]
public enum InputStateEnum
{
    NONE = 0,
    // Movement
    Moving_Left = 1,
    Moving_Right = 2,
    Moving_Up = 4,
    Moving_Down = 8,
    Moving_Jump = 16,
    // Aiming and shoot
    Shoot_Primary = 32,
    Shoot_Secondary = 64,
    // Skill Selection
    SkillSelection_Left = 128,
    SkillSelection_Right = 256,
    SkillSelection_None = 512,

	// Suicide
	Suicide = 1024
}
