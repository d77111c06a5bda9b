/*
 * Declares two empty PropertyAttribute markers, limited to fields, for scene and scene-object
 * reference fields.
 */
using UnityEngine;
using System;

[System.AttributeUsage(System.AttributeTargets.Field)]
public class SceneReferenceAttribute : PropertyAttribute {}

[System.AttributeUsage(System.AttributeTargets.Field)]
public class SceneObjectReferenceAttribute : PropertyAttribute {}
