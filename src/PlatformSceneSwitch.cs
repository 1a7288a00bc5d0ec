/*
 * On start, immediately loads the scene named by the serialized main-scene field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlatformSceneSwitch : MonoBehaviour
{
    [SerializeField]
    private string m_webGLScene;

    [SerializeField]
    private string m_mainScene;

    void Start()
    {
        SceneManager.LoadScene(m_mainScene);
    }
}
