/*
 * Drives a gladiator's layered sprite body once per frame. Update turns the parent Gladiator's aim
 * into an angle and pushes back-facing, right-facing and speed values into each layer's Animator.
 * It also keeps the weapon sprite, holstered weapon icon, smoke, bubble, trail, shadow, dash and
 * ultimate effects in step. Start, through SetProperties, must run before Update, because Update
 * uses the cached layer animators without null checks. Event methods such as Rotate, OnShoot,
 * SimulateOnShoot, OnDash, Flash and OnHurt only set flips, timers, lerp targets or triggers;
 * Update and the coroutines then animate them.
 */
using UnityEngine;
using System.Collections;

public class GladiatorSpriteManager : MonoBehaviour
{
    /// <summary>
    /// RefreshBrasWeaponPosition negates both offsets, so the defaults place the arm and the weapon
    /// at local (-0.165, 0.105). Rotate also uses xPositionDecal as the size of the arm's sliding
    /// target.
    /// </summary>
    public float yPositionDecal = -0.105f;
    public float xPositionDecal = 0.165f;
    /// <summary>
    /// Peak intensity given to bulletOut's Light on each shot; LightShoot then fades it to 0.
    /// </summary>
    public float shootLightIntensity = 4f;

    /// <summary>
    /// Recoil distance along +x that is added to the arm and the weapon when a shot starts, then
    /// eased back to 0.
    /// </summary>
    public float shootWeaponDecal = 0.3f;


    [Header("Corp")]
    public SpriteTileset tete;
    public SpriteTileset firetete;
    public SpriteTileset torse;
    public SpriteTileset bras;
    public SpriteTileset epaule;
    public SpriteTileset tshirt;
    public SpriteTileset chemise;
    public SpriteTileset bandana;
    public SpriteTileset pantalon;

    [Header("Bras, Armes et effets")]
    public Animator bulleAnimator;
    public Transform brasMouvement;
    public SpriteRenderer weaponSprite;
    public Transform bulletOut;
    public ParticleSystem bulletShot;
    public ParticleSystem fumeeParticles;
    public TrailRenderer trailRenderer;
    public SpriteRenderer ombreSprite;
    public PlayerInterfaceDashColor effetDashSprite;
    public SpriteRenderer secondaryWeaponHolderSprite;
    public Animator ultimateAnimator;
    public ParticleSystem healParticles;

    [Header("Modele et Parametres")]
    public GladiatorAvatarEnum avatar = GladiatorAvatarEnum.ROLLO;
    public int color = 1;

    /// <summary>
    /// Hold the avatar and colour last applied to the tilesets; Start fills them before the first
    /// apply.
    /// </summary>
    private GladiatorAvatarEnum? memoAvatar;
    private int? memoColor;

    /// <summary>
    /// Set by OnShoot; it picks which holder's holding sprite is shown in hand and which weapon is
    /// shown holstered.
    /// </summary>
    public bool usingSecondaryWeapon = false;

    /// <summary>
    /// Armed by OnDash; its time left sets the trail width and the legs' dash flag.
    /// </summary>
    private GameTimer trailRendererTimer;

	/// <summary>
	/// When set, the trail is at least 0.375 wide and lasts 0.5 s instead of 0.2 s.
	/// </summary>
	public bool rogueMode = false;
	public bool shadowMask = false;

    private Gladiator gladiator;
    private WeaponHolder weaponHolder;
    private MovementMotor2DOrtho movementMothor;

    private Animator teteAnimator, fireteteAnimator, jambeAnimator, epauleAnimator, bandanaAnimator,
                     torseAnimator, tshirtAnimator, chemiseAnimator;
    /// <summary>
    /// FlashGladiator switches child renderers to the text shader to tint them with a solid colour,
    /// then back to the diffuse shader.
    /// </summary>
    private Shader shaderGUItext, shaderGUIclassic;
    /// <summary>
    /// A value of 0 in any of these three targets also means "no lerp pending", so a target of
    /// exactly 0 cannot be requested.
    /// </summary>
    private float targetRotArmeSecondaire = 0f;
    private float targetYArmeSecondaire = 0f;
    private float targetXBrasMouvement = 0f;

    /// <summary>
    /// SimulateOnShoot checks these timers to rate-limit the primary and secondary shots; they
    /// start with a 0.1 s delay.
    /// </summary>
    private GameTimer shootPrimarySimulationTimer;
    private GameTimer shootSecondarySimulationTimer;
    
    /// <summary>
    /// Number of 0.035 s steps left in the running flash; a value above 0 means FlashGladiator is
    /// active.
    /// </summary>
    private int flashCounter = 0;

    /// <summary>
    /// Reads back the isdroite flag that Update writes to the head animator. Returns false until
    /// that animator is initialized.
    /// </summary>
    public bool IsDroite
    {
        get
        {
            if (!teteAnimator.isInitialized)
            {
                return false;
            }
            return teteAnimator.GetBool("isdroite");
        }
    }

    // Use this for initialization
    void Start()
    {
        this.shootPrimarySimulationTimer = new GameTimer(0.1f, true);
        this.shootSecondarySimulationTimer = new GameTimer(0.1f, true);

        this.trailRendererTimer = new GameTimer(0.1f, true);

        this.shaderGUIclassic = Shader.Find("Sprites/Diffuse");
        this.shaderGUItext = Shader.Find("GUI/Text Shader");

        // Setting the memo fields before the first tileset apply stops Update from applying the
        // same skin again on its first frame.
        this.memoAvatar = this.avatar;
        this.memoColor = this.color;
        this.avatar.UpdateSpriteTileset(this, this.shadowMask);
        this.SetProperties();


        RefreshBrasWeaponPosition();
    }

    /// <summary>
    /// Puts the arm and the weapon back at their rest offset and keeps z. LightShoot calls this
    /// before adding recoil each frame, so offsets never pile up.
    /// </summary>
    void RefreshBrasWeaponPosition()
    {
        if (this.bras != null)
        {
            this.bras.transform.localPosition = new Vector3(-1 * this.xPositionDecal, -1 * this.yPositionDecal,
                this.bras.transform.localPosition.z);
        }

        if (this.weaponSprite != null)
        {
            this.weaponSprite.transform.localPosition = new Vector3(-1 * this.xPositionDecal, -1 * this.yPositionDecal,
                this.weaponSprite.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Requires a parent transform and all eight layer fields to be assigned. If the parent has no
    /// Gladiator, weaponHolder and movementMothor stay null, and Update then skips the parts that
    /// need them.
    /// </summary>
    public void SetProperties()
    {
        this.gladiator = this.transform.parent.GetComponent<Gladiator>();
        if (this.gladiator != null)
        {
            this.weaponHolder = this.gladiator.WeaponPrimary;
            this.movementMothor = this.gladiator.GetComponent<MovementMotor2DOrtho>();
        }

        this.teteAnimator = this.tete.GetComponent<Animator>();
        this.fireteteAnimator = this.firetete.GetComponent<Animator>();
        // The legs animator comes from the trousers layer.
        this.jambeAnimator = this.pantalon.GetComponent<Animator>();
        this.epauleAnimator = this.epaule.GetComponent<Animator>();
        this.bandanaAnimator = this.bandana.GetComponent<Animator>();
        this.torseAnimator = this.torse.GetComponent<Animator>();
        this.tshirtAnimator = this.tshirt.GetComponent<Animator>();
        this.chemiseAnimator = this.chemise.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Fraction of the remaining distance that each lerp covers per frame. At 60 fps this is
        // about 0.25.
        float animSpeedForMovementLerp = Time.deltaTime * 15f;

        if (!this.avatar.Equals(this.memoAvatar) || this.color != this.memoColor)
        {
            this.memoAvatar = this.avatar;
            this.memoColor = this.color;
            this.avatar.UpdateSpriteTileset(this, this.shadowMask);
        }

        if (this.weaponSprite != null)
        {
            // The secondary holder is used only while it is selected and holds a weapon; otherwise
            // the primary is used. If no holding sprite is found, the last sprite stays.
            WeaponHolder weaponHolder = (this.usingSecondaryWeapon && this.gladiator.WeaponSecondary.CurrentWeaponData != null ? this.gladiator.WeaponSecondary : this.weaponHolder);
            if (weaponHolder != null && weaponHolder.CurrentWeaponData != null &&
                weaponHolder.CurrentWeaponData.WeaponType.GetWeaponGameData().holding != null)
            {
                this.weaponSprite.sprite = weaponHolder.CurrentWeaponData.WeaponType.GetWeaponGameData().holding;
            }
        }


        // Falls back to aiming left when there is no Gladiator or PlayerData.
        Vector2 aim = (this.gladiator != null && this.gladiator.PlayerData != null) ? this.gladiator.PlayerData.CurrentAim : Vector2.left;
        float angle;
        float pixaletedAngle;
        bool back;
        bool droite;
        float mirroredAngle;
        float pixaletedMirroredAngle;
        float currentMagnitude;

        int dirAngleX;

        // getZAngle shifts atan2 by 180°, so: aim right (1,0) gives 180, up (0,1) gives 270, down
        // (0,-1) gives 90 and left (-1,0) gives 360.
        angle = getZAngle(aim);
        pixaletedAngle = this.pixaletedAngle(angle);

        // back is true for aims around straight up (200–340), and droite is true for the right
        // half (90–270). For example, aim up (0,1) gives 270: back is true and droite is false,
        // because the 270 bound is excluded.
        back = angle > 200 && angle < 340;
        droite = angle > 90 && angle < 270;

        // Adding 180 may push the angle above 360; Euler rotation accepts that.
        mirroredAngle = 180 + angle;
        pixaletedMirroredAngle = this.pixaletedAngle(mirroredAngle);

        if (this.brasMouvement != null)
        {
            // Rotate sets scale.x to exactly 1 or -1. When the arm is mirrored, the angle turned
            // by 180° keeps it pointing along the aim.
            this.brasMouvement.transform.rotation = Quaternion.Euler(new Vector3(0, 0, (this.brasMouvement.transform.localScale.x == 1f ? pixaletedAngle : pixaletedMirroredAngle)));
            // Sign(z)*z equals |z|, so the arm keeps its depth distance. It moves to +z when
            // facing back and to -z otherwise.
            this.brasMouvement.localPosition = new Vector3(this.brasMouvement.localPosition.x, this.brasMouvement.localPosition.y,
				Mathf.Sign(this.brasMouvement.localPosition.z) * this.brasMouvement.localPosition.z * (back ? 1 : -1));

            // Slides the arm's x toward the target set by Rotate, and clears the target once it is
            // within 0.01.
            if (this.targetXBrasMouvement != 0)
            {
                Vector3 targetPos = new Vector3(this.targetXBrasMouvement, this.brasMouvement.localPosition.y, this.brasMouvement.localPosition.z);
                this.brasMouvement.localPosition = Vector3.Lerp(
                    this.brasMouvement.localPosition,
                    targetPos,
                    animSpeedForMovementLerp);
                if (Vector3.Distance(this.brasMouvement.localPosition, targetPos) < 0.01f)
                {
                    this.targetXBrasMouvement = 0;
                }
            }
        }

        if (this.bras != null && this.weaponSprite != null && this.weaponHolder != null)
        {
            WeaponBase weapon = (WeaponBase)this.weaponHolder.CurrentWeaponData;
            if (this.bras.GetComponent<GestionBras>() != null && weapon != null)
            {
                // Tells the arm component whether the current primary weapon is two-handed.
                this.bras.GetComponent<GestionBras>().ChangeMains(weapon.DeuxMains);
            }
        }


        // Without a movement motor, speed stays 1 and currentSpeed stays 0, so the legs, bubble
        // and playback speed act as if the gladiator were standing still.
        float speed = 1;
        float currentSpeed = 0;
        if (this.movementMothor != null)
        {
            // Uses the larger axis of the speed ratio, so diagonal motion counts no faster than
            // straight motion.
            currentSpeed = Mathf.Max(Mathf.Abs(this.gladiator.vectorSpeedRatio.x), Mathf.Abs(this.gladiator.vectorSpeedRatio.y));
            // Gives -1 when horizontal motion above 0.1 runs against the aim's x sign. For
            // example, aim (1,0) with speed x -0.5 gives movingspeed -0.5, so the legs animate
            // backwards.
            dirAngleX = (aim != Vector2.zero && Mathf.Abs(this.gladiator.vectorSpeedRatio.x) > 0.1f && Mathf.Sign(aim.x) != Mathf.Sign(this.gladiator.vectorSpeedRatio.x) ? -1 : 1);
            this.jambeAnimator.SetFloat("movingspeed", currentSpeed * dirAngleX);
            this.jambeAnimator.SetBool("moving", (Mathf.Abs(currentSpeed) > 0.1f));
            // The dash pose holds only while more than 0.1 s of the dash timer remains.
            this.jambeAnimator.SetBool("dash", (this.trailRendererTimer.GetTimeleft() > 0.1f));

            // Playback stays at 1 up to a speed of 0.8, and above that scales by 1.25. A speed of
            // 1.0 gives 1.25, and 0.81 gives about 1.01.
            speed *= (currentSpeed <= 0.8f ? 1 : currentSpeed * 1.25f);
        }

        

        // Only the head gets isdroite and the legs get no isback; the other layers get isback and
        // speed.
        this.teteAnimator.SetBool("isback", back);
		this.teteAnimator.SetBool("isdroite", droite);
		this.teteAnimator.SetFloat("speed", speed);

        this.fireteteAnimator.SetBool("isback", back);
        this.torseAnimator.SetBool("isback", back);
        this.epauleAnimator.SetBool("isback", back);
        this.tshirtAnimator.SetBool("isback", back);
        this.bandanaAnimator.SetBool("isback", back);
        this.chemiseAnimator.SetBool("isback", back);
		if (this.ultimateAnimator != null)
		{
			this.ultimateAnimator.SetBool("isback", back);
		}

        this.torseAnimator.SetFloat("speed", speed);
        this.epauleAnimator.SetFloat("speed", speed);
        this.tshirtAnimator.SetFloat("speed", speed);
        this.bandanaAnimator.SetFloat("speed", speed);
        this.chemiseAnimator.SetFloat("speed", speed);

        

        // Smoke needs high quality and a primary weapon. It grows with the burn value: a burn of
        // 0.75 gives a 1.5 s lifetime and 7.5 particles per second.
        if (GameOptions.IsGraphicHighQuality &&
            this.weaponHolder != null && this.weaponHolder.CurrentWeaponData != null)
        {
            if (this.gladiator.currentBurnPourc > 0.5f ||
                this.gladiator.weaponIsBurning)
            {
                if (!fumeeParticles.isPlaying)
                    fumeeParticles.Play();
                fumeeParticles.startLifetime = 2f * gladiator.currentBurnPourc;
                var em = fumeeParticles.emission;
                em.enabled = true;
                em.rate = new ParticleSystem.MinMaxCurve(10 * gladiator.currentBurnPourc);

            }
            else if (fumeeParticles.isPlaying)
                fumeeParticles.Stop();

        }

        #region ARME SECONDAIRE DANS MAIN


        if (this.gladiator != null && this.gladiator.WeaponSecondary != null)
        {
            Vector3 params_armure_secondaire = secondaryWeaponHolderSprite.transform.localPosition;
            // Shows the weapon that is not in hand: the primary while the secondary is in use, and
            // the secondary otherwise.
            WeaponHolder armureSecondaire = (this.gladiator.WeaponSecondary.CurrentWeaponData != null && usingSecondaryWeapon
                ? this.weaponHolder : this.gladiator.WeaponSecondary);
            this.secondaryWeaponHolderSprite.sprite = (armureSecondaire.CurrentWeaponData != null ? armureSecondaire.CurrentWeaponData.WeaponType.GetWeaponGameData().icon : null);
            
            // Forces the icon's z negative when facing back and positive otherwise, which is the
            // opposite side to the arm. The size of z stays the same.
            this.secondaryWeaponHolderSprite.transform.localPosition = new Vector3(params_armure_secondaire.x, params_armure_secondaire.y,
				params_armure_secondaire.z * (back && params_armure_secondaire.z > 0 ? -1 : (!back && params_armure_secondaire.z < 0 ? -1 : 1)));
            // eulerAngles.z is read in the 0–360 range, which matches the 236 and 304 targets.
            float currRotZArmureSecondaire = secondaryWeaponHolderSprite.transform.eulerAngles.z;

            // Eases the y scale and the z rotation toward their targets. Both targets are cleared
            // once the rotation is within 0.01°.
            if (this.targetRotArmeSecondaire != 0f && this.targetYArmeSecondaire != 0f)
            {
                Vector3 lerpTargetY = new Vector3(this.secondaryWeaponHolderSprite.transform.localScale.x, this.targetYArmeSecondaire, this.secondaryWeaponHolderSprite.transform.localScale.z);
                this.secondaryWeaponHolderSprite.transform.localScale = Vector3.Lerp(this.secondaryWeaponHolderSprite.transform.localScale, lerpTargetY,
                    animSpeedForMovementLerp);
                this.secondaryWeaponHolderSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 
                    Mathf.Lerp(currRotZArmureSecondaire, this.targetRotArmeSecondaire, animSpeedForMovementLerp))
                    );
                if ((Mathf.Abs(currRotZArmureSecondaire - this.targetRotArmeSecondaire) < 0.01f))
                {
                    this.targetYArmeSecondaire = 0f;
                    this.targetRotArmeSecondaire = 0f;
                }
            }

            // add is 1 when exactly one of back and droite holds. Aiming right but not back gives
            // 304°; aiming left, or up-right (both flags), gives 236°.
            int add = ((back ? 1 : 0) + (droite ? 1 : 0)) % 2;
            if (add == 1 && Mathf.Abs(currRotZArmureSecondaire - 304f) > 0.01f)
            {
                this.targetRotArmeSecondaire = 304;
                // The target y scale is the negative of the x scale. These targets are set after
                // the lerp block, so easing starts on the following frame.
                this.targetYArmeSecondaire = -1 * this.secondaryWeaponHolderSprite.transform.localScale.x;
            }
            else if (add == 0 && Mathf.Abs(currRotZArmureSecondaire - 236f) > 0.01f)
            {
                this.targetRotArmeSecondaire = 236;
                this.targetYArmeSecondaire = -1 * this.secondaryWeaponHolderSprite.transform.localScale.x;
            }
        }
        #endregion


        #region BULLES

        if (this.bulleAnimator != null)
        {
            bool active = (this.gladiator != null && this.gladiator.isInvincible);
            // The update trigger fires only on a change of invincibility, before the new state is
            // written.
            if (active != this.bulleAnimator.GetBool("active"))
            {
                this.bulleAnimator.SetTrigger("update");
            }
            this.bulleAnimator.SetBool("active", active);
            this.bulleAnimator.SetBool("moving", (Mathf.Abs(currentSpeed) > 0.1f));
        }

        #endregion

        #region TRAIL RENDERER

        
        if (this.trailRenderer != null)
        {
            bool lastActiveStatusTrail = trailRenderer.enabled;
            // The trail is hidden while the gladiator is invisible. It is cleared when shown
            // again, so no streak is drawn from where it was hidden.
            trailRenderer.enabled = (this.gladiator == null || !this.gladiator.IsInvisible() ? true : false);
            if (lastActiveStatusTrail != trailRenderer.enabled && trailRenderer.enabled)
            {
                this.trailRenderer.Clear();
            }

            GladiatorAvatarColorEnum colorEnum = (GladiatorAvatarColorEnum)this.color;
            Color colorValue = colorEnum.GetAvatarColor(0.75f);

            // The width follows the dash time left, capped at 0.375. For example, 0.2 s left gives
            // a width of 0.2, so the trail narrows as the dash ends.
            if (this.trailRendererTimer.GetTimeleft() >= 0.375f)
            {
                this.trailRenderer.startWidth = 0.375f;
            }
            else
            {
                this.trailRenderer.startWidth = this.trailRendererTimer.GetTimeleft();
            }

            if (this.rogueMode)
                this.trailRenderer.startWidth = Mathf.Max(this.trailRenderer.startWidth, 0.375f);

            // Negative widths become 0; the end of the trail is always half as wide as its start.
            this.trailRenderer.startWidth = (this.trailRenderer.startWidth <= 0 ? 0f : this.trailRenderer.startWidth);
            this.trailRenderer.endWidth = this.trailRenderer.startWidth / 2f;
            this.trailRenderer.time = (this.rogueMode ? 0.5f : 0.2f);

            this.trailRenderer.material.color = colorValue;
        }


        #endregion

        #region OMBRE

        if (this.ombreSprite != null && this.gladiator != null)
        {
            // The shadow is black normally and white while invincible; its alpha is kept.
            this.ombreSprite.color = (!this.gladiator.isInvincible ?
                new Color(0f, 0f, 0f, this.ombreSprite.color.a) :
                new Color(1f, 1f, 1f, this.ombreSprite.color.a)
                );
        }


        #endregion

        #region DASH

        if (this.effetDashSprite != null && this.gladiator != null)
        {
            this.effetDashSprite.gladiator = this.gladiator;
            this.effetDashSprite.CurrentDash = this.gladiator.clientCurrentDashCount;
        }

        #endregion

        #region ULTIMATE

        if (this.ultimateAnimator != null && this.gladiator != null)
        {
            // The update trigger fires only when the ultimate id changes.
            int currentUltimateId = this.ultimateAnimator.GetInteger("type");
            if (currentUltimateId != this.gladiator.currentUltimateId)
            {
                this.ultimateAnimator.SetInteger("type", this.gladiator.currentUltimateId);
                this.ultimateAnimator.SetTrigger("update");
            }
            // Passes the fractional part of the torso and head layer-0 times, so a normalized time
            // of 3.4 becomes 0.4. This keeps the ultimate overlay in phase with the body.
            this.ultimateAnimator.SetFloat("torsetime", this.torseAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1f);
            this.ultimateAnimator.SetFloat("tetetime", this.teteAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1f);
        }

        #endregion

        #region BUSH Invisible

        if (this.gladiator != null)
        {
            if (this.pantalon != null)
            {
                // The legs and the shadow are hidden while currentBushInvisibleId is 0 or more.
                this.pantalon.GetComponent<SpriteRenderer>().enabled = this.gladiator.currentBushInvisibleId < 0;
            }
            if (this.ombreSprite != null)
            {
                this.ombreSprite.GetComponent<SpriteRenderer>().enabled = this.gladiator.currentBushInvisibleId < 0;
            }
        }

        #endregion
    }
    
    /// <summary>
    /// Returns the aim direction in degrees shifted by 180. A zero aim gives atan2(0,0) = 0, and so
    /// 180.
    /// </summary>
    float getZAngle(Vector2 aim)
    {
        return 180 + Mathf.Atan2(aim.y, aim.x) * (180 / Mathf.PI);
    }

    /// <summary>
    /// Returns the angle unchanged; both arm rotations pass through it.
    /// </summary>
    float pixaletedAngle(float angle)
    {
        return angle;
    }

    /// <summary>
    /// droite true mirrors the arm (scale.x -1) and sets its slide target to -xPositionDecal; false
    /// gives +1 and +xPositionDecal.
    /// </summary>
    public void Rotate(bool droite)
    {
        if (this.brasMouvement != null)
        {
            Vector3 lastScale = this.brasMouvement.transform.localScale;
            this.brasMouvement.transform.localScale = new Vector3(
                (!droite ? 1 : -1),
                lastScale.y,
                lastScale.z
            );

            this.targetXBrasMouvement = (!droite ? 1 : -1) * this.xPositionDecal;
        }


        Vector3 lscale = this.pantalon.transform.localScale;
        this.pantalon.transform.localScale = new Vector3(
            lscale.x * (droite && lscale.x > 0 ? -1 : (!droite && lscale.x < 0 ? -1 : 1)),
            lscale.y,
            lscale.z);

        lscale = this.teteAnimator.transform.localScale;
        this.teteAnimator.transform.localScale = new Vector3(
            lscale.x * (droite && lscale.x > 0 ? -1 : (!droite && lscale.x < 0 ? -1 : 1)),
            lscale.y,
            lscale.z);

        lscale = this.fireteteAnimator.transform.localScale;
        this.fireteteAnimator.transform.localScale = new Vector3(
            lscale.x * (droite && lscale.x > 0 ? -1 : (!droite && lscale.x < 0 ? -1 : 1)),
            lscale.y,
            lscale.z);

        lscale = this.epauleAnimator.transform.localScale;
        this.epauleAnimator.transform.localScale = new Vector3(
            lscale.x * (droite && lscale.x > 0 ? -1 : (!droite && lscale.x < 0 ? -1 : 1)),
            lscale.y,
            lscale.z);

        lscale = this.bandanaAnimator.transform.localScale;
        this.bandanaAnimator.transform.localScale = new Vector3(
            lscale.x * (droite && lscale.x > 0 ? -1 : (!droite && lscale.x < 0 ? -1 : 1)),
            lscale.y,
            lscale.z);

        lscale = this.torseAnimator.transform.localScale;
        this.torseAnimator.transform.localScale = new Vector3(
            lscale.x * (droite && lscale.x > 0 ? -1 : (!droite && lscale.x < 0 ? -1 : 1)),
            lscale.y,
            lscale.z);

        lscale = this.tshirtAnimator.transform.localScale;
        this.tshirtAnimator.transform.localScale = new Vector3(
            lscale.x * (droite && lscale.x > 0 ? -1 : (!droite && lscale.x < 0 ? -1 : 1)),
            lscale.y,
            lscale.z);

        lscale = this.chemiseAnimator.transform.localScale;
        this.chemiseAnimator.transform.localScale = new Vector3(
            lscale.x * (droite && lscale.x > 0 ? -1 : (!droite && lscale.x < 0 ? -1 : 1)),
            lscale.y,
            lscale.z);

        if (this.ultimateAnimator != null)
        {
            lscale = this.ultimateAnimator.transform.localScale;
            this.ultimateAnimator.transform.localScale = new Vector3(
                lscale.x * (droite && lscale.x > 0 ? -1 : (!droite && lscale.x < 0 ? -1 : 1)),
                lscale.y,
                lscale.z);
        }

        // The smoke is flipped only in high quality.
        if (GameOptions.IsGraphicHighQuality && this.fumeeParticles != null)
        {
            lscale = this.fumeeParticles.transform.localScale;
            this.fumeeParticles.transform.localScale = new Vector3(
                lscale.x * (droite && lscale.x > 0 ? -1 : (!droite && lscale.x < 0 ? -1 : 1)),
                lscale.y,
                lscale.z);
        }

        // Runs Update at once so the new flip shows on the animators this frame. Update then also
        // runs as normal, so the lerps advance twice.
        Update();
    }

    public void OnHurt()
    {
        // Random.Range over ints excludes 100, so values 0–99 are possible and the hurt animation
        // plays on about 75% of calls. The legs get no hurt trigger.
        if (Random.Range(0, 100) >= 75)
            return;

		teteAnimator.SetTrigger ("hurt");
		epauleAnimator.SetTrigger ("hurt");
		bandanaAnimator.SetTrigger ("hurt");
		torseAnimator.SetTrigger ("hurt");
		tshirtAnimator.SetTrigger ("hurt");
		chemiseAnimator.SetTrigger ("hurt");
        if (this.ultimateAnimator != null)
        {
            ultimateAnimator.SetTrigger("hurt");
        }
	}


    public void Flash(int attackerPlayerId, int victimePlayerId)
    {
        // Only hits involving the local player flash: red when the local player is the victim, and
        // white when it is the attacker.
        if (attackerPlayerId == PlayerData.LOCAL_PLAYERDATA.playerId ||
            victimePlayerId == PlayerData.LOCAL_PLAYERDATA.playerId)
        {
            // A running flash is lengthened by one 0.035 s step per extra hit. A new flash starts
            // with 2 steps, about 0.07 s.
            if (flashCounter > 0)
            {
                flashCounter++;
            }
            else
            {
                this.flashCounter = 2;
                this.StartCoroutine(this.FlashGladiator((victimePlayerId != PlayerData.LOCAL_PLAYERDATA.playerId ? Color.white : Color.red)));
            }
        }
    }

    IEnumerator FlashGladiator(Color color)
    {
        // The renderer list is taken once, so renderers added during the flash are not tinted or
        // restored.
        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in renderers)
        {
            sr.material.shader = this.shaderGUItext;
            sr.material.color = color;
        }
        while (flashCounter > 0)
        {
            this.flashCounter--;
            yield return new WaitForSeconds(0.035f);
        }

        // Every collected renderer ends with the diffuse shader and a white colour.
        foreach (SpriteRenderer sr in renderers)
        {
            sr.material.shader = this.shaderGUIclassic;
            sr.material.color = Color.white;
        }
    }

    public void SimulateOnShoot(bool secondary)
    {
        // The secondary timer is used only when the secondary is requested and holds a weapon.
        // Otherwise the primary timer is used and secondary is forced false.
        GameTimer timer = (!secondary || this.gladiator.WeaponSecondary.CurrentWeaponData == null ? this.shootPrimarySimulationTimer : this.shootSecondarySimulationTimer);
        if (this.gladiator.WeaponSecondary.CurrentWeaponData == null)
            secondary = false;
        IWeaponData<WeaponEnum> currentWeaponData = (secondary ? this.gladiator.WeaponSecondary.CurrentWeaponData : this.gladiator.WeaponPrimary.CurrentWeaponData);
        if (!timer.IsDone()) return;
        // The primary cannot fire while the weapon is burning.
        if (!secondary && this.gladiator.weaponIsBurning)
            return;

        timer.SetDelay(currentWeaponData.ShootDelay);
        timer.Reset();

        // Firing one weapon pushes the other's cooldown up to at least 0.25 s. For example, a
        // primary shot while the secondary has 0.1 s left resets the secondary to 0.25 s.
        if (secondary)
        {
            if (this.shootPrimarySimulationTimer.GetTimeleft() < 0.25f)
            {
                this.shootPrimarySimulationTimer.SetDelay(0.25f);
                this.shootPrimarySimulationTimer.Reset();
            }
        }
        else
        {
            if (this.shootSecondarySimulationTimer.GetTimeleft() < 0.25f)
            {
                this.shootSecondarySimulationTimer.SetDelay(0.25f);
                this.shootSecondarySimulationTimer.Reset();
            }
        }

        this.OnShoot(currentWeaponData.ShootDelay, secondary);
    }

    public void OnShoot(float shootDelay, bool secondary)
    {
        this.usingSecondaryWeapon = secondary;

        teteAnimator.SetTrigger("fire");
        fireteteAnimator.SetTrigger("fire");

        if (GameOptions.IsGraphicHighQuality && this.bulletShot != null)
        {
            bulletShot.Play();
        }

        if (this.bulletOut != null)
        {
            // A new shot stops the previous recoil coroutine, turns the light off and snaps the
            // arm back before restarting.
            if (this.LightShootCurrent != null)
            {
                StopCoroutine(this.LightShootCurrent);
                this.bulletOut.GetComponent<Light>().intensity = 0;
                RefreshBrasWeaponPosition();
            }
            // The light lasts 75% of the shoot delay, with ±5% jitter. A delay of 0.4 gives
            // 0.285–0.315 s.
            this.LightShootCurrent = this.LightShoot( (shootDelay * 0.75f) * Random.Range(0.95f, 1.05f) );
            StartCoroutine(this.LightShootCurrent);
            this.bulletOut.GetComponent<Light>().intensity = shootLightIntensity;
        }
    }

    public void OnDash(float delay)
    {
        this.trailRendererTimer.SetDelay(delay);
        // Update reads this timer each frame for the trail width and the legs' dash flag.
        this.trailRendererTimer.Reset();
    }

    public void OnDead ()
  {
		// Every layer gets the dead trigger except the fire head; the ultimate overlay is switched
		// off.
		teteAnimator.SetTrigger ("dead");
		torseAnimator.SetTrigger ("dead");
		epauleAnimator.SetTrigger ("dead");
		jambeAnimator.SetTrigger ("dead");
		tshirtAnimator.SetTrigger ("dead");
		bandanaAnimator.SetTrigger ("dead");
		chemiseAnimator.SetTrigger ("dead");
        if (this.ultimateAnimator != null)
        {
            this.ultimateAnimator.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Handle of the last recoil coroutine, so that OnShoot can stop it.
    /// </summary>
    private IEnumerator LightShootCurrent;
    /// <summary>
    /// lightPower is a duration in seconds, since t reaches 1 after that time. The light uses t*2
    /// and so is dark halfway through, while the recoil eases over the whole duration. With 0.3,
    /// the light is out at 0.15 s and the arm is back at 0.3 s.
    /// </summary>
    IEnumerator LightShoot(float lightPower)
    {
        Light shootLight = this.bulletOut.GetComponent<Light>();
        shootLight.intensity = shootLightIntensity;

        RefreshBrasWeaponPosition();
        if (this.bras != null)
            this.bras.transform.localPosition += (Vector3.right * this.shootWeaponDecal);
        if (this.weaponSprite != null)
            this.weaponSprite.transform.localPosition += (Vector3.right * this.shootWeaponDecal);

        // The first frame shows the full recoil offset before easing begins.
        yield return new WaitForEndOfFrame();

        float t = 0;
        while (t < 1f)
        {
            t += Time.deltaTime * (1f/lightPower);
            shootLight.intensity = Mathf.Lerp(shootLightIntensity, 0, Mathf.SmoothStep(0f, 1f, t*2f));

            float currentBrasWeaponMovementX = Mathf.Lerp(this.shootWeaponDecal, 0f, Mathf.SmoothStep(0f, 1f, t));
            RefreshBrasWeaponPosition();
            if (this.bras != null)
                this.bras.transform.localPosition += (Vector3.right * currentBrasWeaponMovementX);
            if (this.weaponSprite != null)
                this.weaponSprite.transform.localPosition += (Vector3.right * currentBrasWeaponMovementX);

            yield return new WaitForEndOfFrame();
        }
        shootLight.intensity = 0;

        RefreshBrasWeaponPosition();
    }

    public void PlayHeal()
    {
        // IsAlive(false) checks only this system, so a heal that is still playing is not
        // restarted.
        if (GameOptions.IsGraphicHighQuality && !healParticles.IsAlive(false))
        {
            healParticles.Play();
        }
    }

    private void OnDestroy()
    {
        
    }
}
