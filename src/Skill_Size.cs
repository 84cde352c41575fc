/*
 * Skill that scales its author's x and y while active and undoes the change when it ends. A signed
 * size value becomes a multiplier that grows the author for positive input and shrinks it for
 * negative input.
 */
using UnityEngine;

[System.Serializable]
public class Skill_Size : ModifierStartEnd, IDTCModifier
{
    private float baseValue, superValue;
    private float modifiedScaleX, modifiedScaleY;

    public Skill_Size(float baseValue, float superValue) : base("skillsize", string.Empty)
    {
        // A positive v gives 1+v, and a negative v gives 1/(1+|v|). So 0.5 gives 1.5 and -0.5
        // gives about 0.667, which are mirror-image changes.
        this.baseValue  = baseValue < 0 ? 1f / (1f + (-1f * baseValue)) : 1f + baseValue;
        this.superValue = superValue < 0 ? 1f / (1f + (-1f * superValue)) : 1f + superValue;
    }

    public bool UseSuperValue { get; set; }

    public override void OnStart(GameObject author)
    {
        Vector2 scale = new Vector3(author.transform.localScale.x, author.transform.localScale.y);

        author.transform.localScale = new Vector3(author.transform.localScale.x * (UseSuperValue ? superValue : baseValue),
            author.transform.localScale.y * (UseSuperValue ? superValue : baseValue), author.transform.localScale.z);

        // The change is stored as an absolute difference. For example, a scale of 2 at a
        // multiplier of 1.5 becomes 3, so 1 is recorded.
        modifiedScaleX = author.transform.localScale.x - scale.x;
        modifiedScaleY = author.transform.localScale.y - scale.y;
    }

    public override void OnEnd(GameObject author)
    {
        // The stored difference is subtracted rather than divided out, so 3 returns to 2. Any
        // scaling applied by other code in between keeps its effect, and z is never touched.
        author.transform.localScale = new Vector3(author.transform.localScale.x - modifiedScaleX,
            author.transform.localScale.y - modifiedScaleY, author.transform.localScale.z);
    }
}
