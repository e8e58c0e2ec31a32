// Stand-in for the Unity engine: SceneManager (the scenes are the builders that the host registers with Host.AddScene).
using System;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    internal Scene(string name, int buildIndex)
    {
        this.name = name;
        this.buildIndex = buildIndex;
    }

    public string name { get; }
    public int buildIndex { get; }
}

public enum LoadSceneMode
{
    Single
}

public static class SceneManager
{
    public static event Action<Scene, LoadSceneMode> sceneLoaded;

    // At the end of the frame.
    public static void LoadScene(int sceneBuildIndex) => Runtime.RequestLoad(sceneBuildIndex);
    public static void LoadScene(string sceneName) => Runtime.RequestLoad(Runtime.scenes.FindIndex(s => s.name == sceneName));

    internal static void Loaded(Scene scene)
    {
        foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
        {
            try
            {
                handler(scene, LoadSceneMode.Single);
            }
            catch (Exception e)
            {
                Runtime.Report(e);
            }
        }
    }
}
