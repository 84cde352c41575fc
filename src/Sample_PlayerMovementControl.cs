/*
 * Each frame, copies Unity's Vertical and Horizontal axes into the inputs of the attached
 * MovementMotor2DOrtho.
 */
using UnityEngine;

[RequireComponent(typeof(MovementMotor2DOrtho))]
public class Sample_PlayerMovementControl : MonoBehaviour
{
	void Start ()
    {
	}

	void Update ()
    {
        MovementMotor2DOrtho mm = gameObject.GetComponent<MovementMotor2DOrtho>();
        mm.InputVertical = Input.GetAxis("Vertical");
        mm.InputHorizontal = Input.GetAxis("Horizontal");
    }
}
