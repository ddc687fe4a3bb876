using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a reset engine with the example's scene builders registered.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        Scenes.RegisterAll();
    }

    protected static T Load<T>(string scene) where T : SceneDef
    {
        SceneManager.LoadScene(scene);
        return (T)Scenes.All[scene];
    }

    protected static void Frames(int n = 1)
    {
        for (int i = 0; i < n; i++) Engine.Tick(1f / 60f);
    }
}
