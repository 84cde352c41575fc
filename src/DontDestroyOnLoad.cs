/*
 * Keeps its object's root alive across scene loads after removing name duplicates. When IsUnique
 * is set, other unique instances with the same GameObject name are destroyed if DestroyOlderObject
 * is set. Otherwise this object destroys itself and returns before anything is made persistent.
 */
using UnityEngine;
using System.Linq;

public class DontDestroyOnLoad : MonoBehaviour
{
    public bool DestroyOlderObject = false;

    public bool IsUnique = true;

    void Start()
    {
        if (IsUnique)
        {
            var duplicates = FindObjectsOfType<DontDestroyOnLoad>().Where(other => other.gameObject.name.Equals(gameObject.name) && other.IsUnique && other.gameObject != gameObject).ToList();

            if (duplicates.Count > 0)
            {
                if (DestroyOlderObject)
                {
                    for (int c = duplicates.Count - 1; c >= 0; c--)
                    {
                        Destroy(duplicates[c].gameObject);
                    }
                }
                else
                {
                    Destroy(gameObject);
                    return;
                }
            }
        }

        // Unity persists only root objects, so the loop climbs to the topmost parent and keeps the
        // whole hierarchy.
        GameObject toParent = gameObject;

        while (toParent.transform.parent != null)
        {
            toParent = toParent.transform.parent.gameObject;
        }

        DontDestroyOnLoad(toParent);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
}
