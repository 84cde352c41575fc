/*
 * Skill that extends an invincibility the gladiator gets from elsewhere. It adds its own
 * invincibility level while another one is active, and holds it for a while after that other level
 * ends. The hold is longer the more health the gladiator has lost.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Skill_LongerShield : DTCModifierEvent
{
    private GameTimer timer = new GameTimer(0.5f, false);
    private bool isProtected = false;

    public Skill_LongerShield(string name, string description) : base(ModifierEventType.ON_UPDATE, (author, me, mha) => {	})
    {
        Name = name;
        Description = description;

        action = (author, me, mha) =>
        {
            Gladiator gladiator = author.GetComponent<Gladiator>();
            if (gladiator == null)
                return;

            // The base duration is 1, or 2 with the super value. It is scaled by the missing
            // health fraction, so at a health ratio of 0.75 a super skill holds for 0.5 and at
            // full health for 0.
            float shieldDuration = 0.5f * (UseSuperValue ? 2f : 1f) * 2f;
            shieldDuration = shieldDuration * (1f - gladiator.GetComponent<Health>().GetRatio());
            timer.SetDelay(shieldDuration);

            if (!isProtected)
            {
                timer.Stop();
                // A positive level means some other source granted invincibility, and this skill
                // stacks one level on top of it.
                if (gladiator.InvincibilityLevel > 0)
                {
                    isProtected = true;
                    gladiator.InvincibilityLevel = gladiator.InvincibilityLevel + 1;
                }
            }
            else
            {
                // A level of 1 means only this skill's level remains, so the countdown runs. A
                // higher level means another source is active again, so the timer is stopped.
                if (gladiator.InvincibilityLevel == 1)
                {
                    timer.Start();
                    if (timer.IsDone())
                    {
                        timer.Reset();
                        isProtected = false;
                        gladiator.InvincibilityLevel = gladiator.InvincibilityLevel - 1;
                    }
                }
                else
                {
                    timer.Stop();
                }
            }

        };


    }
}
