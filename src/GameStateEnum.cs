/*
 * Four game states, CREATING through FINISH, numbered 0 to 3 in order.
 */
using UnityEngine;

public enum GameStateEnum
{
	CREATING,
	WARMUP,
	PLAYING,
	FINISH
}
