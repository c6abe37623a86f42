using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host as the example does, once, and gives each test a freshly installed game.</summary>
public abstract class GameTest
{
    protected static HouseAdServer Ads;

    protected GameTest()
    {
        if (Ads == null)
        {
            PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt");
            Ads = Program.StartHost(0);
        }
        Engine.Reset();
    }

    /// <summary>Loads a scene and runs its first frame (Start).</summary>
    protected static void Load(string scene)
    {
        Engine.LoadScene(scene);
        Engine.Step();
    }

    protected static T Find<T>() where T : Object
    {
        return (T)Object.FindObjectOfType(typeof(T));
    }
}
