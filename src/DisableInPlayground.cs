/*
 * Deactivates its own GameObject whenever it is enabled while any loaded scene is named
 * ThePlayground.
 */
using UnityEngine.SceneManagement;

public class DisableInPlayground : UnityEngine.MonoBehaviour
{
    private void OnEnable()
    {
        LoopAllScenes(delegate(Scene scene)
        {
            if (scene.name.Equals("ThePlayground"))
            {
                gameObject.SetActive(false);
            }
        });
    }

    private void LoopAllScenes(System.Action<Scene> action)
    {
        // Checks every loaded scene, not just the active one.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            action(SceneManager.GetSceneAt(i));
        }
    }
}
