/*
 * Moves an entity that has a Rigidbody2D in one of several modes chosen by movementType. The input
 * modes (FORCE, WITHOUT_FORCE, POSITION, TRANSFORM_CLASSIC) read InputHorizontal and
 * InputVertical, which another component sets every frame, while LERP moves toward TargetPosition.
 * Update derives the facing direction and state. UpdateMovement then ramps CurrentSpeed up or
 * down, clamps it per axis and applies it through velocity, MovePosition, the transform or the
 * position, depending on the mode. The fixedUpdate flag decides whether UpdateMovement runs from
 * Update or from FixedUpdate, never both.
 */
using UnityEngine;

/// <summary>
/// Mise à jour des déplacements à chaque itérations.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class MovementMotor2DOrtho : MonoBehaviour
{
    /// <summary>
    /// Inputs and speeds whose absolute value is at or below this count as zero, absorbing small
    /// noise from analog axes.
    /// </summary>
    private static readonly float ERROR_MARGIN = 0.001f;

    /// <summary>
    /// Start fills this from the same object if it is left unassigned, and RequireComponent ensures
    /// that component exists.
    /// </summary>
    [SerializeField]
    public Rigidbody2D mainRB;
    [SerializeField]
    public  MovementMotor_Type movementType;
    [SerializeField]
    public float speedMax = 10;
    /// <summary>
    /// Speed gained per second per unit of input, scaled by SpeedMod and the step delta.
    /// </summary>
    [SerializeField]
    public float accelerationMod = 100;
    /// <summary>
    /// Speed lost per second when input stops or points against the current motion.
    /// </summary>
    [SerializeField]
    public float decelerationMod = 100;
    /// <summary>
    /// True runs UpdateMovement from FixedUpdate with fixedDeltaTime; false runs it from Update
    /// with deltaTime.
    /// </summary>
    [SerializeField]
    public bool fixedUpdate = true;

    /// <summary>
    /// Indique si l'entité est en mouvement ou non.
    /// </summary>
    private bool moving;
    private float _inputHorizontal;
    private float _inputVertical;
    /// <summary>
    /// Used only in LERP mode; UpdateMovement sets it back to null once the remaining distance
    /// reaches zero.
    /// </summary>
    private Vector2? _targetPosition;
    /// <summary>
    /// Optional origin for LERP steps; when it is null, the rigidbody position is used instead.
    /// </summary>
    private Vector2? _lerpCurrentPosition;


    public float InputHorizontal
    {
        get
        {
            return _inputHorizontal;
        }
        set
        {
            _inputHorizontal = value;
            // The value is always stored; the log only warns that the current mode ignores axis
            // input.
            if (movementType != MovementMotor_Type.WITHOUT_FORCE &&
                movementType != MovementMotor_Type.FORCE &&
                movementType != MovementMotor_Type.POSITION &&
                movementType != MovementMotor_Type.TRANSFORM_CLASSIC)
            {
                Debug.LogError("Le déplacement par Input ne fonctionnera pas avec le type de mouvement paramétré.");
            }
        }
    }

    public float InputVertical
    {
        get
        {
            return _inputVertical;
        }
        set
        {
            _inputVertical = value;
            if (movementType != MovementMotor_Type.WITHOUT_FORCE &&
                movementType != MovementMotor_Type.FORCE &&
                movementType != MovementMotor_Type.POSITION &&
                movementType != MovementMotor_Type.TRANSFORM_CLASSIC)
            {
                Debug.LogError("Le déplacement par Input ne fonctionnera pas avec le type de mouvement paramétré.");
            }
        }
    }

    public Vector2? TargetPosition
    {
        get
        {
            return _targetPosition;
        }
        set
        {
            _targetPosition = value;
            if (movementType != MovementMotor_Type.LERP)
            {
                Debug.LogError("Le déplacement par Target ne fonctionnera pas avec le type de mouvement paramétré.");
            }
        }
    }

    public Vector2? LerpCurrentPosition
    {
        get
        {
            return _lerpCurrentPosition;
        }
        set
        {
            _lerpCurrentPosition = value;
            if (movementType != MovementMotor_Type.LERP)
            {
                Debug.LogError("Le déplacement par LerpCurrent ne fonctionnera pas avec le type de mouvement paramétré.");
            }
        }
    }

    /// <summary>
    /// Modificateur de vitesse.
    /// </summary>
    public float SpeedMod { get; set; }
    /// <summary>
    /// Vitesse courante.
    /// </summary>
    public Vector2 CurrentSpeed { get; set; }
    /// <summary>
    /// Direction sur laquelle l'entité avance.
    /// </summary>
    public Vector2 CurrentDirection { get; private set; }
    /// <summary>
    /// Etat directionnel courant.
    /// </summary>
    public DirectionState CurrentDirectionState { get; private set; }

    // Use this for initialization
    private void Start()
    {
        // SpeedMod starts at 1, so max speed, acceleration and deceleration apply unscaled until
        // something changes it.
        SpeedMod = 1;
        if (mainRB == null)
            mainRB = GetComponent<Rigidbody2D>();
        CurrentSpeed = new Vector2(0, 0);
    }

    /// <summary>
    /// Modifier les vitesses les axes en fonction des valeurs d'entrée.
    /// </summary>
    private void UpdateMovement(float delta)
    {
        //Vitesses
        float speedMaxTemp = SpeedMod * speedMax;
        // Example: SpeedMod 1, accelerationMod 100 and a step of 0.02 give 2 units of speed per
        // step at full input, so reaching speedMax 10 takes five steps.
        float accelerationModTemp = SpeedMod * accelerationMod * delta;
        float decelerationModTemp = SpeedMod * decelerationMod * delta;
        Vector2 speedTemp = new Vector2(0, 0);

        if (movementType == MovementMotor_Type.FORCE ||
            movementType == MovementMotor_Type.WITHOUT_FORCE ||
            movementType == MovementMotor_Type.POSITION ||
            movementType == MovementMotor_Type.TRANSFORM_CLASSIC)
        {
            //X
            if (Mathf.Abs(InputHorizontal) > ERROR_MARGIN)
            {
                speedTemp.x += InputHorizontal * accelerationModTemp;
            }
            // Braking applies while still moving with either no input or input opposite the
            // current speed; it adds to the acceleration above, so a reversal gets both.
            if (Mathf.Abs(CurrentSpeed.x) > 0 &&
                ( Mathf.Abs(InputHorizontal) <= ERROR_MARGIN ||
                  Mathf.Abs(InputHorizontal) > ERROR_MARGIN && Mathf.Abs(CurrentSpeed.x) > ERROR_MARGIN && Mathf.Sign(InputHorizontal) != Mathf.Sign(CurrentSpeed.x))
                )
            {
                // The brake never overshoots zero. Example: with a deceleration step of 2, a speed
                // of 1.5 gets -1.5 and stops exactly, while a speed of 5 gets -2.
                speedTemp.x += Mathf.Abs(CurrentSpeed.x) < decelerationModTemp ? (-1 * CurrentSpeed.x) : (-1 * Mathf.Sign(CurrentSpeed.x) * decelerationModTemp);
            }

            //Y
            if (Mathf.Abs(InputVertical) > ERROR_MARGIN)
            {
                speedTemp.y += InputVertical * accelerationModTemp;
            }
            if (Mathf.Abs(CurrentSpeed.y) > 0 &&
                (Mathf.Abs(InputVertical) <= ERROR_MARGIN ||
                 Mathf.Abs(InputVertical) > ERROR_MARGIN && Mathf.Abs(CurrentSpeed.y) > ERROR_MARGIN && Mathf.Sign(InputVertical) != Mathf.Sign(CurrentSpeed.y))
                )
            {
                speedTemp.y += Mathf.Abs(CurrentSpeed.y) < decelerationModTemp ? (-1 * CurrentSpeed.y) : (-1 * Mathf.Sign(CurrentSpeed.y) * decelerationModTemp);
            }
        }

        if (movementType == MovementMotor_Type.LERP)
        {
            // With a target, both components grow by the same amount; here speed is a scalar
            // magnitude, not a direction.
            if (TargetPosition != null)
            {
                speedTemp.x = accelerationModTemp;
                speedTemp.y = accelerationModTemp;
            }
            else if (Mathf.Abs(CurrentSpeed.x) > 0)
            {
                speedTemp.x = Mathf.Abs(CurrentSpeed.x) < decelerationModTemp ? (-1 * CurrentSpeed.x) : (-1 * Mathf.Sign(CurrentSpeed.x) * decelerationModTemp);
                speedTemp.y = Mathf.Abs(CurrentSpeed.y) < decelerationModTemp ? (-1 * CurrentSpeed.y) : (-1 * Mathf.Sign(CurrentSpeed.y) * decelerationModTemp);
            }
        }

        CurrentSpeed += speedTemp;

        // Each axis is clamped separately, so a diagonal can hit the cap on both axes, about 1.41
        // times speedMaxTemp in magnitude.
        if (Mathf.Abs(CurrentSpeed.x) > speedMaxTemp)
        {
            CurrentSpeed = new Vector2(Mathf.Sign(CurrentSpeed.x) * speedMaxTemp, CurrentSpeed.y);
        }

        if (Mathf.Abs(CurrentSpeed.y) > speedMaxTemp)
        {
            CurrentSpeed = new Vector2(CurrentSpeed.x, Mathf.Sign(CurrentSpeed.y) * speedMaxTemp);
        }

        // FORCE works on the rigidbody velocity directly and adds only this step's change
        // speedTemp, not CurrentSpeed, so other forces and collisions still affect the body.
        if (movementType == MovementMotor_Type.FORCE)
        {
            // An axis already above the cap, for example after an outside push, is left alone this
            // step.
            if (Mathf.Abs(mainRB.velocity.x) <= speedMaxTemp)
            {
                if (Mathf.Abs(InputHorizontal) > ERROR_MARGIN)
                {
                    moving = true;
                    mainRB.velocity += Vector2.right * speedTemp.x;
                    // Trims any overshoot so the axis lands exactly on the cap.
                    if (Mathf.Abs(mainRB.velocity.x) > speedMaxTemp)
                        mainRB.velocity -= Vector2.right * Mathf.Sign(mainRB.velocity.x) * (Mathf.Abs(mainRB.velocity.x) - speedMaxTemp);
                }
                else if (Mathf.Abs(mainRB.velocity.x) > 0 && moving == true)
                {
                    float speed = Mathf.Abs(mainRB.velocity.x) - decelerationModTemp;
                    speed = speed < 0 ? 0 : speed;
                    float direction = Mathf.Sign(mainRB.velocity.x);
                    // Swaps the x velocity for the reduced magnitude with its old sign and leaves
                    // y untouched. Example: -3 with a deceleration step of 2 becomes -1.
                    mainRB.velocity -= Vector2.right * mainRB.velocity.x;
                    mainRB.velocity += Vector2.right * speed * direction;
                }
            }

            if (Mathf.Abs(mainRB.velocity.y) <= speedMaxTemp)
            {
                if (Mathf.Abs(InputVertical) > ERROR_MARGIN)
                {
                    moving = true;
                    mainRB.velocity += Vector2.up * speedTemp.y;
                    if (Mathf.Abs(mainRB.velocity.y) > speedMaxTemp)
                        mainRB.velocity -= Vector2.up * Mathf.Sign(mainRB.velocity.y) * (Mathf.Abs(mainRB.velocity.y) - speedMaxTemp);
                }
                else if (Mathf.Abs(mainRB.velocity.y) > 0 && moving == true)
                {
                    float speed = Mathf.Abs(mainRB.velocity.y) - decelerationModTemp;
                    speed = speed < 0 ? 0 : speed;
                    float direction = Mathf.Sign(mainRB.velocity.y);
                    mainRB.velocity -= Vector2.up * mainRB.velocity.y;
                    mainRB.velocity += Vector2.up * speed * direction;
                }
            }

            // Once both axes are nearly still, moving is cleared so later outside motion is not
            // braked.
            if (Mathf.Abs(mainRB.velocity.y) <= ERROR_MARGIN && Mathf.Abs(mainRB.velocity.x) <= ERROR_MARGIN)
            {
                moving = false;
            }
        }

        if (movementType == MovementMotor_Type.WITHOUT_FORCE)
        {
            if (Mathf.Abs(CurrentSpeed.x) > ERROR_MARGIN || Mathf.Abs(CurrentSpeed.y) > ERROR_MARGIN)
            {
                // The new position is the current rigidbody position plus speed times delta,
                // applied through MovePosition.
                mainRB.MovePosition(mainRB.position + (CurrentSpeed * delta));
            }
        }

        if (movementType == MovementMotor_Type.TRANSFORM_CLASSIC)
        {
            if (Mathf.Abs(CurrentSpeed.x) > ERROR_MARGIN || Mathf.Abs(CurrentSpeed.y) > ERROR_MARGIN)
            {
                // Bypasses the rigidbody and writes the transform; the cast to Vector3 gives z =
                // 0, so depth is unchanged.
                transform.position += ((Vector3)CurrentSpeed * delta);
            }
        }

        if (movementType == MovementMotor_Type.POSITION)
        {
            if (Mathf.Abs(CurrentSpeed.x) > ERROR_MARGIN || Mathf.Abs(CurrentSpeed.y) > ERROR_MARGIN)
            {
                // Writes the rigidbody position directly each step.
                mainRB.position += (CurrentSpeed * delta);
            }
        }

        if (movementType == MovementMotor_Type.LERP)
        {
            if (TargetPosition == null)
                return;

            Vector2 currentPosition = LerpCurrentPosition == null ? mainRB.position : (Vector2)LerpCurrentPosition;
            float totalDistance = Vector2.Distance(currentPosition, (Vector2)TargetPosition);
            // On arrival the target is cleared; the setter does not log because the mode is LERP.
            if (totalDistance <= 0)
            {
                TargetPosition = null;
                return;
            }            
            // The step is the mean of both speed components times delta. Example: speed (10, 10)
            // and delta 0.02 give 0.2, and with 4 units left distancePercent is 0.05, a move of
            // 0.2 units along the line.
            float frameDistance = (CurrentSpeed.x + CurrentSpeed.y)/2 * delta;
            float distancePercent = frameDistance / totalDistance;
            // Vector2.Lerp clamps the fraction to 1, so a step longer than the remaining distance
            // stops on the target instead of passing it.
            Vector3 lerpValue = Vector2.Lerp(currentPosition, (Vector2)TargetPosition, distancePercent) - currentPosition;
            mainRB.position += (Vector2)lerpValue;
        }
    }

    void Update()
    {
        // Direction and facing change only while there is input or a target, so the last facing is
        // kept once the entity stops.
        if (IsInput())
        {
            Vector2 dir = new Vector2(0, 0);
            if (movementType == MovementMotor_Type.WITHOUT_FORCE ||
                movementType == MovementMotor_Type.FORCE ||
                movementType == MovementMotor_Type.POSITION ||
                movementType == MovementMotor_Type.TRANSFORM_CLASSIC)
            {
                dir.x = Mathf.Abs(InputHorizontal) < ERROR_MARGIN ? 0 : InputHorizontal;
                dir.y = Mathf.Abs(InputVertical) < ERROR_MARGIN ? 0 : InputVertical;
            }
            if (movementType == MovementMotor_Type.LERP)
            {
                if (TargetPosition != null)
                {
                    dir = (Vector2)TargetPosition - mainRB.position;
                }
            }                

            // Vector3.Normalize returns zero for a zero-length vector, so CurrentDirection can be
            // zero, for example when a LERP target equals the current position.
            CurrentDirection = Vector3.Normalize(dir);
            // Facing comes from the direction, so LERP mode faces its target; a tie goes to the
            // vertical state, and a zero vertical direction counts as UP.
            if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
            {                
                CurrentDirectionState = dir.x < 0 ? DirectionState.LEFT : DirectionState.RIGHT;
            }
            else
            {                
                CurrentDirectionState = dir.y < 0 ? DirectionState.DOWN : DirectionState.UP;
            }
        }

        // Movement runs here only when fixedUpdate is off; FixedUpdate covers the other case.
        if (!fixedUpdate)
        {
            UpdateMovement(Time.deltaTime);
        }
    }

    void FixedUpdate()
    {
        if (fixedUpdate)
        {
            UpdateMovement(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Sets the direction from outside without normalizing it and applies the same facing rules as
    /// Update, with ties going to the vertical state.
    /// </summary>
    public void SetDirection(Vector2 direction)
    {
        CurrentDirection = direction;
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
        {
            CurrentDirectionState = direction.x < 0 ? DirectionState.LEFT : DirectionState.RIGHT;
        }
        else
        {
            CurrentDirectionState = direction.y < 0 ? DirectionState.DOWN : DirectionState.UP;
        }

    }

    /// <summary>
    /// True when the current mode has something to act on: an axis above the margin in the input
    /// modes, or a pending target in LERP.
    /// </summary>
    public bool IsInput()
    {
        return ((movementType == MovementMotor_Type.WITHOUT_FORCE ||
                 movementType == MovementMotor_Type.POSITION ||
                 movementType == MovementMotor_Type.FORCE ||
                 movementType == MovementMotor_Type.TRANSFORM_CLASSIC) &&
                 (Mathf.Abs(InputHorizontal) > ERROR_MARGIN ||
                  Mathf.Abs(InputVertical) > ERROR_MARGIN)
                )
                || (
                TargetPosition != null &&
                movementType == MovementMotor_Type.LERP
                );
    }

    /// <summary>
    /// Détecte si l'entité est en mouvement ou non.
    /// </summary>
    public bool IsMoving()
    {
        bool isMoving;
        // A 0.5 threshold is used, coarser than ERROR_MARGIN, so the slow tail of a deceleration
        // counts as stopped; FORCE reads the rigidbody velocity because in that mode the body is
        // moved by velocity, not by CurrentSpeed.
        if (movementType == MovementMotor_Type.WITHOUT_FORCE ||
            movementType == MovementMotor_Type.POSITION ||
            movementType == MovementMotor_Type.LERP ||
            movementType == MovementMotor_Type.TRANSFORM_CLASSIC)
        {
            if (Mathf.Abs(CurrentSpeed.x) < 0.5f && Mathf.Abs(CurrentSpeed.y) < 0.5f)
            {
                isMoving = false;
            }
            else
            {
                isMoving = true;
            }
        }
        else if (movementType == MovementMotor_Type.FORCE)
        {
            isMoving = Mathf.Abs(this.GetComponent<Rigidbody2D>().velocity.x) >= 0.5f || Mathf.Abs(this.GetComponent<Rigidbody2D>().velocity.y) >= 0.5f;
        }
        else
        {
            isMoving = false;
        }

        return isMoving;
    }
}
