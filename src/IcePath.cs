/*
 * Spawns a short-lived ice patch that plays one of three random animation variants and destroys
 * itself once its timer finishes. Any gladiator other than its author that enters the trigger gets
 * a one-second movement-speed penalty equal to power, which repeated contact keeps topped up.
 */
using UnityEngine;

public class IcePath : MonoBehaviour {
    private GameTimer timer;

    public float delay = 4f;
    public float power = 1f;

    public GameObject Author { get; set; }

    void Start() {
        this.timer = new GameTimer(delay, true);
        this.GetComponent<Animator>().SetInteger("id", Random.Range(0, 3));
        // The animation speed is the inverse of delay, so with delay 4 the speed parameter is
        // 0.25.
        this.GetComponent<Animator>().SetFloat("speed", 1/delay);

        if (GameOptions.IsGraphicHighQuality == false) {
            this.transform.FindChild("Particles").gameObject.SetActive(false);
        }
    }

    void Update() {
        if (this.timer.IsDone()) {
            Destroy(this.gameObject);
        }
    }

    public void OnTriggerEnter2D(Collider2D other) {
        Gladiator targetGladiator = null;
        if ((targetGladiator = other.gameObject.GetComponent<Gladiator>()) == null) {
            return;
        }

        if (other.gameObject == this.Author) {
            return;
        }

        IModifier modifier = targetGladiator.SkillSystem.GetModifierByName("SlowingIcePath");
        float       modifier_delay = 1f;
        if (modifier == null) {
            targetGladiator.SkillSystem.AddModifier(new SkillStat_Temporary("SlowingIcePath", ModifierStatType.MOVEMENT_SPEED, (-1f * this.power), modifier_delay));
        } else if ((modifier.Delay + modifier.TimeStarted - Time.realtimeSinceStartup) < modifier_delay) {
            modifier.Delay = modifier_delay;
            modifier.TimeStarted = Time.realtimeSinceStartup;
        }
    }
}
