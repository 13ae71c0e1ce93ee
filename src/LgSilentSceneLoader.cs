using System;

using UnityEngine;
using EvbeNia;


//This script will silently load a scene moving forward in the loaded scene order.
//This script is persistent through the start of the loaded scene, and so will begin
//running in the loaded scene.  
public class LgSilentSceneLoader : MonoBehaviour
{
    /// <summary>
    /// When set, the loader stops loading and instead clears the scene and shows the crash screen.
    /// </summary>
    public static bool Crash;

    // This is the scene the loader will attempt to load.  The scene loaded will be the 
    //next scene in the scenes to load list.  If no next scene, this won't do anything
    public static string SceneToLoad = string.Empty;

    /// <summary>
    /// -1 means no index was requested. It is only used when SceneToLoad is empty.
    /// </summary>
    public static int SceneToLoadByIndex = -1;

    private float deltaTime;

    void Start()
    {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        if (Crash)
        {
            // Destroys everything except this object, so only the crash GUI remains.
            GameObject[] allObjects = FindSceneObjectsOfType(typeof(GameObject)) as GameObject[];
            for (int i = 0; i < allObjects.Length; ++i)
            {
                if (allObjects[i] != null && allObjects[i] != gameObject)
                    Destroy(allObjects[i]);
            }
        }

        if (!Crash && SceneToLoad.Length == 0 && SceneToLoadByIndex == -1)
        {
            Debug.LogError("You need to set a scene to load!");
        }
        deltaTime = 0.0f;
    }

    void OnGUI()
    {
        if (Crash)
        {


            GUILayout.BeginArea(new Rect(50, 50, Screen.width - 100, Screen.height - 100), "OOPS!", "box");

            GUILayout.BeginVertical();
            GUILayout.Space(100);

            GUILayout.Label("The application has crashed. Details have been reported to our server.");
            GUILayout.Space(20);
            GUILayout.Label("Please quit and start again, and we will attempt to restore your last saved game.");
            GUILayout.Space(100);

            GUILayout.BeginHorizontal();

            GUILayout.EndHorizontal();

            GUILayout.EndVertical();

            GUILayout.EndArea();
        }
    }

    void Update()
    {
        deltaTime += Time.deltaTime;
        // Waits a little over a second before loading. This gives the cleanup and unloading a
        // chance to run first.
        if (deltaTime > 1.0f && !Crash)
        {
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            LgBaseClass.DebugLog("Loaded textures : " + Resources.FindObjectsOfTypeAll(typeof(Texture)).Length);
            LgBaseClass.DebugLog("Loaded meshes : " + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length);
            LgBaseClass.DebugLog("Loaded sounds : " + Resources.FindObjectsOfTypeAll(typeof(AudioClip)).Length);
            LgBaseClass.DebugLog("Loaded animation : " + Resources.FindObjectsOfTypeAll(typeof(Animation)).Length);


            LgBaseClass.DebugLog("Silent loading level: " + SceneToLoad);
            if (SceneToLoad.Length > 0)
            {
                string tmpLev = SceneToLoad;
                // Cleared before loading, so the next use of the loader does not repeat this
                // scene.
                SceneToLoad = string.Empty;
                Application.LoadLevel(tmpLev);
            }
            else
            {
                int tmpLev = SceneToLoadByIndex;
                SceneToLoadByIndex = -1;
                Application.LoadLevel(tmpLev);
            }
        }
    }
}
