/*
 * Moves the camera each LateUpdate to the target's position plus four eased offsets: direction,
 * velocity, shake and mouse. Each public setter only sets a new goal. It builds a CameraLerpData
 * that starts from the offset shown now, so a new goal never makes the camera jump. LateUpdate
 * advances each segment by Time.deltaTime and sums their positions, and it feeds the mouse goal
 * itself from the cursor. The sum is kept inside cameraBounds by SyncBounds, and an optional
 * orthographic size goal is eased in the same pass.
 */
using UnityEngine;

public class CameraPlayer : MonoBehaviour
{
    public GameObject target;

    [Header("Lerp camera")]
    public bool lerpToCamera;
    public float lerpToCameraPower = 1.0f;

    [Header("Boundaries")]
    public bool useBounds;
    public Bounds cameraBounds;
    private CameraLerpData directionLerpData;
    private CameraLerpData velocityLerpData;
    private CameraLerpData shakeLerpData;
    private CameraLerpData mouseLerpData;

    [Header("Target camera")]
    public float directionPower = 0.5f;
    public float directionLerp = 2.0f;
    public float velocityPower = 0.5f;
    public float velocityLerp = 2.0f;
    public float shakePower = 1.0f;
    public float shakeLerp = 4.0f;

    [Header("Mouse camera")]
    public float mouseDistancePower = 5.0f;
    public float mouseLerp = 4.0f;
    public bool softBounds = true;

    [Header("Orthographic Size")]
    public float orthographicSizeLerp = 1.0f;
    public float? orthographicSizeTarget { get; set; }

    public Vector2 CurrentDirection
    {
        set
        {
            // Goals within 0.01 of the current end are ignored, so assigning the same value every
            // frame does not restart the easing. The first assignment starts at the goal, so it
            // applies at once.
            if (directionLerpData == null || Vector2.Distance(directionLerpData.endPosition, value * directionPower) > 0.01f)
            {
                directionLerpData = new CameraLerpData(directionLerpData != null ? directionLerpData.CurrentPosition() : value * directionPower, value * directionPower, directionLerp);
            }
        }
    }

    public Vector2 CurrentVelocity
    {
        set
        {
            if (velocityLerpData == null || Vector2.Distance(velocityLerpData.endPosition, value * velocityPower) > 0.01f)
            {
                velocityLerpData = new CameraLerpData(velocityLerpData != null ? velocityLerpData.CurrentPosition() : value * velocityPower, value * velocityPower, velocityLerp);
            }
        }
    }

    public Vector2 CurrentShake
    {
        set
        {
            // A shake is an impulse: its scaled value is added to the offset shown now, which then
            // eases back to zero. With shakePower 1, a value of (0.5, 0) from rest jumps to 0.5
            // and settles at 0. Magnitudes of 0.01 or less are dropped once a segment exists.
            if (shakeLerpData == null || value.magnitude > 0.01f)
            {
                shakeLerpData = new CameraLerpData((shakeLerpData != null ? shakeLerpData.CurrentPosition() : Vector2.zero) + value * shakePower, Vector2.zero, shakeLerp);
            }
        }
    }

    public Vector2 CurrentMousePosition
    {
        set
        {
            if (mouseLerpData == null || Vector2.Distance(mouseLerpData.endPosition, value) > 0.01f)
            {
                mouseLerpData = new CameraLerpData(mouseLerpData != null ? mouseLerpData.CurrentPosition() : value, value, mouseLerp);
            }
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void LateUpdate()
    {
        if (target != null)
        {
            Vector2 target = this.target.transform.position.ToVector2();

            if (directionLerpData != null)
            {
                directionLerpData.Update(Time.deltaTime);
                target += directionLerpData.CurrentPosition();
            }

            if (velocityLerpData != null)
            {
                velocityLerpData.Update(Time.deltaTime);
                target += velocityLerpData.CurrentPosition();
            }

            if (shakeLerpData != null)
            {
                shakeLerpData.Update(Time.deltaTime);
                target += shakeLerpData.CurrentPosition();
            }

            // The clamped cursor's distance from the screen centre is scaled so a screen edge
            // gives mouseDistancePower / 2. On an 800 px wide screen with power 5, x = 800 gives 5
            // / 800 * 400 = 2.5. With power near zero no goal is set, but the last mouse segment
            // still applies.
            if (Mathf.Abs(mouseDistancePower) > 0.001f)
            {
                float mouseX = Input.mousePosition.x > Screen.width ? Screen.width : (Input.mousePosition.x < 0 ? 0 : Input.mousePosition.x);
                float mouseY = Input.mousePosition.y > Screen.height ? Screen.height : (Input.mousePosition.y < 0 ? 0 : Input.mousePosition.y);

                float x = mouseDistancePower / Screen.width * Mathf.Abs(mouseX - Screen.width / 2.0f);
                float y = mouseDistancePower / Screen.height * Mathf.Abs(mouseY - Screen.height / 2.0f);

                CurrentMousePosition = new Vector2(x * Mathf.Sign(mouseX - Screen.width / 2.0f), y * Mathf.Sign(mouseY - Screen.height / 2.0f));
            }

            if (mouseLerpData != null)
            {
                mouseLerpData.Update(Time.deltaTime);
                target += mouseLerpData.CurrentPosition();
            }

            Vector3 targetPos = target.ToVector3(transform.position.z);

            // With softBounds the goal is clamped before smoothing. Otherwise the clamp runs on
            // the real position afterwards, even when there is no target.
            if (softBounds)
            {
                targetPos = SyncBounds(targetPos);
            }

            if (lerpToCamera)
            {
                transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * lerpToCameraPower);
            }
            else
            {
                transform.position = targetPos;
            }

        }

        if (!softBounds)
        {
            transform.position = SyncBounds(transform.position);
        }

        if (orthographicSizeTarget.HasValue)
        {
            if (Mathf.Abs(GetComponent<Camera>().orthographicSize - orthographicSizeTarget.Value) > 0.001f)
            {
                GetComponent<Camera>().orthographicSize = Mathf.Lerp(GetComponent<Camera>().orthographicSize, orthographicSizeTarget.Value, orthographicSizeLerp * Time.deltaTime);
            }
            else
            {
                orthographicSizeTarget = null;
            }
        }
    }

    /// <summary>
    /// Shifts x and y so the viewport measured at position lies inside cameraBounds. Both shifts
    /// use the same corners, so a viewport larger than the bounds ends centred on them: bounds
    /// centre 0 with extent 5 and a viewport of -2..10 get +3 and -5, net -2, giving -4..8.
    /// </summary>
    public Vector3 SyncBounds(Vector3 position)
    {
        if (!useBounds)
        {
            return position;
        }

        var pos = transform.position.Duplicate();

        // The transform is moved only to read the viewport corners from Camera.main at the
        // candidate position, then restored.
        transform.position = position;
        var min = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
        var max = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));
        transform.position = pos;

        if (min.x < cameraBounds.center.x - cameraBounds.extents.x)
        {
            position.x += cameraBounds.center.x - cameraBounds.extents.x - min.x;
        }

        if (min.y < cameraBounds.center.y - cameraBounds.extents.y)
        {
            position.y += cameraBounds.center.y - cameraBounds.extents.y - min.y;
        }

        if (max.x > cameraBounds.center.x + cameraBounds.extents.x)
        {
            position.x -= max.x - (cameraBounds.center.x + cameraBounds.extents.x);
        }

        if (max.y > cameraBounds.center.y + cameraBounds.extents.y)
        {
            position.y -= max.y - (cameraBounds.center.y + cameraBounds.extents.y);
        }

        return position;
    }

    public void ForceCameraOnTarget()
    {
        transform.position = target.transform.position.Duplicate(transform.position.z);
    }

    /// <summary>
    /// Eases an offset with t growing by lerpPower per second up to 1, mapped through 1 - (t -
    /// 1)^2: t = 0.5 gives 0.75 of the way. With lerpPower 2 a segment ends after 0.5 s.
    /// </summary>
    class CameraLerpData
    {
        public Vector2 startPosition;
        public Vector2 endPosition;

        public float lerpCurrent;
        public float lerpPower;

        public CameraLerpData(Vector2 startPosition, Vector2 endPosition, float lerpPower)
        {
            this.startPosition = startPosition;
            this.endPosition = endPosition;
            this.lerpPower = lerpPower;
            lerpCurrent = 0;
        }

        public void Update(float time)
        {
            lerpCurrent += lerpPower * time;
            lerpCurrent = lerpCurrent > 1 ? 1 : lerpCurrent;
        }

        public Vector2 CurrentPosition()
        {
            return Vector2.Lerp(startPosition, endPosition, 1 - ((lerpCurrent - 1) * (lerpCurrent - 1)));
        }


    }
}
