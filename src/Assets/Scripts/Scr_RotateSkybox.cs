using UnityEngine;
using UnityEngine.SceneManagement;

public class RotateSkybox : MonoBehaviour
{
    // Rotation speed of the skybox in degrees per second
    [SerializeField]
    private float _rotationSpeed = 1f;

    private SceneManager_Scr _sceneLoader;

    // Name of the scene to rotate the skybox in
    private string _overworldSceneName = "YourSceneName";

    [SerializeField]
    private bool _inOverworld;

    // Start is called before the first frame update
    void Start()
    {
        _sceneLoader = SceneManager_Scr.Instance;

        // Resolved through the scene manager so the check matches the real scene name.
        _overworldSceneName = _sceneLoader.ReturnSceneName(SceneName.TheOverworld);
    }

    private bool IsSceneLoaded(string sceneName)
    {
        // Iterate through all loaded scenes
        int sceneCount = SceneManager.sceneCount;
        // Scans every loaded scene each frame, since scenes can be loaded additively.
        for (int i = 0; i < sceneCount; i++)
        {
            // Get the scene at the current index
            Scene scene = SceneManager.GetSceneAt(i);

            // Check if the scene name matches the given scene name
            if (scene.name == sceneName)
            {
                return true; // Scene is loaded
            }
        }

        return false; // Scene is not loaded
    }

    // Update is called once per frame
    void Update()
    {
        // Check if the specific scene is loaded
        bool isSceneLoaded = IsSceneLoaded(_overworldSceneName);
        if (isSceneLoaded)
        {
            _inOverworld = true;
        }
        else
        {
            _inOverworld = false;
        }

        // Only rotate the skybox if the scene is loaded
        if (_inOverworld)
        {
            // Get the current skybox rotation
            float rotation = RenderSettings.skybox.GetFloat("_Rotation");

            // Rotate the skybox
            rotation += _rotationSpeed * Time.deltaTime;

            // Set the new rotation value to the skybox
            RenderSettings.skybox.SetFloat("_Rotation", rotation);
        }
    }
}
