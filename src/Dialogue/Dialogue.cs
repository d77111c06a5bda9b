using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dialogue packages by name: loaded from Resources, kept until unloaded.
/// </summary>
public static class Dialogue
{
    private static Dictionary<string, DialoguePackage> _packages = new Dictionary<string, DialoguePackage>();

    /// <summary>
    /// Loads the package and its lines in the system language; Resources answer at once, async
    /// or not.
    /// </summary>
    public static IEnumerator LoadPackage(string name, bool async)
    {
        DialoguePackage package = FindPackage(name);
        if (package == null)
        {
            Debug.LogError("Dialogue package '" + name + "' could not be found.");
            yield break;
        }
        foreach (DialogueLine line in package.lines)
            line.Load(Application.systemLanguage, !async);
    }

    public static IEnumerator UnloadPackage(string name, bool async)
    {
        _packages.Remove(name);
        yield break;
    }

    /// <summary>
    /// Null when the package or the line does not exist. A package not loaded before is found
    /// here, but its lines are not loaded.
    /// </summary>
    public static DialogueLine GetLine(string package, string key)
    {
        DialoguePackage p = FindPackage(package);
        return p == null ? null : p[key];
    }

    private static DialoguePackage FindPackage(string name)
    {
        DialoguePackage package;
        if (!_packages.TryGetValue(name, out package) || package == null)
        {
            package = Resources.Load<DialoguePackage>(name);
            if (package != null)
                _packages[name] = package;
        }
        return package;
    }
}
