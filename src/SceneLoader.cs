/*
 * Loads the scene named in loadSceneNameAtStart once ten Update calls have been skipped, and
 * offers LoadScene and QuitApplication as public methods.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    [Header("If set, the scene will be automaticly loaded")]
    public string loadSceneNameAtStart;
    private int updateCount = 10;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down the ten skipped frames before any automatic load is tried.
        if (updateCount > 0)
        {
            updateCount--;
            return;
        }

        if (!string.IsNullOrEmpty(loadSceneNameAtStart))
        {
            SceneManager.LoadScene(loadSceneNameAtStart);
        }
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void QuitApplication()
    {
        Application.Quit();
    }
}
