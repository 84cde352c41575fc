/*
 * Tracks hit points and how much lost health each author dealt, so a killer can be credited. Hit
 * and Kill add credit through AddHitScore. Heal takes credit first from the healer's own share and
 * spreads the rest over the others, and negative amounts swap hit and heal. Update raises onDead
 * once, and wipes all credit whenever health is exactly full.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Events;

public class Health : MonoBehaviour
{
    public float current;

    public int maximum = 100;

    public bool Invincible { get; set; }

    public Dictionary<GameObject, float> HitAuthors { get; private set; }

    public GameObject LastHitAuthor { get; private set; }

    public bool IsDead { get; private set; }

    public HealtOnDeadEvent onDead;

    public UnityEvent onHeal;

    void Awake()
    {
        Invincible = false;
        HitAuthors = new Dictionary<GameObject, float>();
        LastHitAuthor = null;
    }

    // Use this for initialization
    void Start()
    {
        current = maximum;
    }

    // Update is called once per frame
    void Update()
    {
        // Death is checked here, not in Hit, so onDead fires on the frame after health reaches
        // zero; Invincible holds it off while set.
        if (current <= 0 && !Invincible && !IsDead)
        {
            Dead();
        }
        if (current == maximum)
        {
            HitAuthors.Clear();
            LastHitAuthor = null;
        }
    }

    public float GetRatio()
    {
        return current / maximum;
    }

    public float Hit(GameObject author, float value)
    {
        if (Invincible)
        {
            return 0;
        }

        if (value < 0)
        {
            Heal(author, -1 * value);
            return value;
        }

        current -= value;

        // Only damage actually absorbed is credited: current 10 hit by 30 leaves -20 and credits
        // 10, and a hit while already below zero credits 0.
        var hitScore = current < 0 ? Mathf.Max(0, value + current) : value;

        AddHitScore(author, hitScore);

        return hitScore;
    }

    public float Kill(GameObject author, bool force)
    {
        if (Invincible && !force)
        {
            return 0;
        }

        // The author gets the credit that maximum still lacks: maximum 100 with 60 credited in
        // total adds 40. Kill only zeroes health; Dead follows in Update unless invincible, while
        // ForceKillAndDead calls it at once.
        AddHitScore(author, maximum - HitAuthors.Values.Sum());

        float destroyed = current;
        current = 0;

        return destroyed;
    }

    public void ForceKillAndDead(GameObject author)
    {
        Kill(author, true);
        Dead();
    }

    private void Dead()
    {
        if (IsDead)
        {
            return;
        }

        IsDead = true;

        if (onDead != null)
        {
            if (LastHitAuthor)
            {
                onDead.Invoke(LastHitAuthor);
            }
            else if (HitAuthors.Count > 0)
            {
                // Used when LastHitAuthor is null or destroyed: it picks the author whose credit
                // is within 0.001 of the highest, the first in dictionary order on a tie.
                var author = HitAuthors.Where(ha => Mathf.Abs(ha.Value - HitAuthors.Max(ha2 => ha2.Value)) < 0.001f).Select(ha => ha.Key).FirstOrDefault();

                onDead.Invoke(author);
            }
            else
            {
                onDead.Invoke(null);
            }
        }
    }

    public void Heal(GameObject author, float value)
    {
        if (value < 0)
        {
            Hit(author, -1 * value);
            return;
        }

        var toHeal = value > 0 && current < maximum;

        float healScore = value;

        current += value;
        // Overheal is not counted: current 90, maximum 100 and a heal of 25 restore 15, and only
        // 15 is taken back from the credits.
        if (current > maximum)
        {
            healScore -= (current - maximum);
            current = maximum;
        }

        RecalculateHitScoreAfterHeal(author, healScore);

        if (toHeal && onHeal != null)
        {
            onHeal.Invoke();
        }
    }

    public void FullHeal()
    {
        current = maximum;
    }

    /// <summary>
    /// Removes one author's credit and shares it equally among the rest: A 30, B 10 and C 20 split
    /// on A give B 25 and C 35. With nobody left, the credit is lost.
    /// </summary>
    public void SplitHitScore(GameObject hitAuthor)
    {
        if (hitAuthor == null || !HitAuthors.ContainsKey(hitAuthor))
        {
            return;
        }

        float hitScore = HitAuthors[hitAuthor];

        HitAuthors.Remove(hitAuthor);

        int count = HitAuthors.Keys.Count();

        if (count > 0)
        {
            var hitScoreBefore = hitScore / count;

            //Create a copy for iteration, this prevent exception while I modify the HitAuthors field 

            List<GameObject> expHitAuthors = new List<GameObject>(HitAuthors.Keys);

            foreach (GameObject ha in expHitAuthors)
            {
                HitAuthors[ha] += hitScoreBefore;
            }

        }
    }

    /// <summary>
    /// Recalculate hit score after heal.
    /// </summary>
    /// <param name="healAuthor">Heal author.</param>
    /// <param name="healScore">Heal value.</param>
    private void RecalculateHitScoreAfterHeal(GameObject healAuthor, float healScore)
    {
        float toRecalculate = healScore;

        if (healAuthor != null && HitAuthors.ContainsKey(healAuthor))
        {
            HitAuthors[healAuthor] -= toRecalculate;
            toRecalculate = 0;
            if (HitAuthors[healAuthor] < 0)
            {
                toRecalculate = HitAuthors[healAuthor] * -1;
                HitAuthors.Remove(healAuthor);
            }
        }

        if (toRecalculate <= 0)
        {
            return;
        }

        int count = HitAuthors.Keys.Count();

        if (count > 0)
        {
            var healScoreBefore = toRecalculate / count;

            //Create a copy for iteration, this prevent exception while I modify the HitAuthors field 

            List<GameObject> expHitAuthors = HitAuthors.OrderBy(ha => ha.Value).Select(ha => ha.Key).ToList();

            foreach (GameObject ha in expHitAuthors)
            {
                HitAuthors[ha] -= healScoreBefore;

                //Than the healing is more powerfull that damaging, we need to redistribute the heal score 
                if (HitAuthors[ha] <= 0)
                {
                    float val = HitAuthors[ha] * -1;

                    --count;

                    if (count > 0)
                    {
                        healScoreBefore += val / count;
                    }

                    HitAuthors.Remove(ha);
                }
            }
        }
    }

    private void AddHitScore(GameObject hitAuthor, float hitScore)
    {
        // A null author is neither credited nor recorded as the last hitter.
        if (hitAuthor != null)
        {
            if (!HitAuthors.ContainsKey(hitAuthor))
            {
                HitAuthors.Add(hitAuthor, 0);
            }

            HitAuthors[hitAuthor] += hitScore;

            LastHitAuthor = hitAuthor;
        }
    }
}

[System.Serializable]
public class HealtOnDeadEvent : UnityEvent<GameObject>
{

}
