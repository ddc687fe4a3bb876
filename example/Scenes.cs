// The host's part: every scene builder of the example, found by its type.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A scene the example builds in code: what the game's scene file would hold.</summary>
public abstract class SceneDef
{
    /// <summary>The scene names it builds; by default its class name less "Scene".</summary>
    public virtual string[] Names { get { return new[] { GetType().Name.Replace("Scene", "") }; } }
    public abstract void Build(string name);
    /// <summary>One line of the figures the game keeps.</summary>
    public abstract string Status();
    /// <summary>The built-in script that shows the game's main path.</summary>
    public abstract string Script { get; }
}

public static class Scenes
{
    public static readonly Dictionary<string, SceneDef> All = typeof(SceneDef).Assembly.GetTypes()
        .Where(t => t.IsSubclassOf(typeof(SceneDef)) && !t.IsAbstract)
        .Select(t => (SceneDef)Activator.CreateInstance(t))
        .SelectMany(d => d.Names.Select(n => (n, d))).ToDictionary(p => p.n, p => p.d);

    /// <summary>Gives the engine every builder, for SceneManager.LoadScene.</summary>
    public static void RegisterAll()
    {
        foreach (var p in All) Engine.RegisterScene(p.Key, () => p.Value.Build(p.Key));
    }

    /// <summary>An object with its components, under a parent, at a local position.</summary>
    public static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3), params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }
}
