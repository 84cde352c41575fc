/*
 * Skill that, on each update, drops an ice path under its author about once per timer period. The
 * strength is doubled when the super value is active.
 */
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class Skill_IcePath : DTCModifierEvent
{
    private GameTimer timer;

    public Skill_IcePath(string name, string description) : base(ModifierEventType.ON_UPDATE, (author, me, mha) => {	})
    {
        Name = name;
        Description = description;

        timer = new GameTimer(1.0f, false);
        action = (author, me, mha) =>
        {
            if (!timer.IsPlaying())
            {
                timer.Start();
            }

            if (timer.IsDone())
            {
                // Returning before Reset leaves the timer done, so a path is laid on the first
                // update after the author becomes visible again.
                if (author.GetComponent<Gladiator>().IsInvisible())
                    return;

                timer.Reset();
                    
                var wallLayer = GameObject.FindGameObjectWithTag("WallLayer");
                // The position is built from the author's position and the wall layer's z, then
                // nudged 0.001 along Vector3.forward.
                var icePathPosition = (author.transform.position.Duplicate(wallLayer.transform.position.z) + Vector3.forward * 0.001f);
                var icePathGO =
                    Object.Instantiate(Resources.Load("Prefabs/MapContent/IcePath"), icePathPosition, Quaternion.identity) as GameObject;
                icePathGO.GetComponent<IcePath>().Author = author;
                    
                var icePath = icePathGO.GetComponent<IcePath>();
                // A power of 3, or 6 with the super value.
                icePath.power = 3.0f * (UseSuperValue ? 2.0f : 1.0f);
                    
                NetworkServer.Spawn(icePathGO);
            }
        };

    }
}
