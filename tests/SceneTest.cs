using System;
using System.IO;
using System.Net;
using System.Net.Http;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// The engine is one scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene with the player settings set. One stub server serves a copy
/// of example/data and is the HTTP proxy, so the hosts the code names reach it.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected static readonly StubServer Server = new StubServer(Path.Combine(AppContext.BaseDirectory, "data"));

    static SceneTest()
    {
        HttpClient.DefaultProxy = new WebProxy(Server.Url);
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Server.Dispose();
    }

    protected SceneTest()
    {
        Engine.Clear();
        Application.identifier = "com.example.tests";
        Application.version = "2.0";
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public void Dispose() => Engine.Clear();

    protected static string Data(string name) => Path.Combine(Server.Root, name);

    /// <summary>Enters the action as the state of a PlayMakerFSM on owner, or on a new object.</summary>
    protected static T Enter<T>(T action, GameObject owner = null) where T : FsmStateAction
    {
        action.Fsm = (owner ?? new GameObject("fsm")).AddComponent<PlayMakerFSM>().Fsm;
        action.OnEnter();
        return action;
    }
}
