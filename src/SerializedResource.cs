/*
 * Serializable pair of a resource path and a typed slot for the loaded object, which callers can
 * only read.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SerializedResource<T> where T : UnityEngine.Object{
	private T _loadedObject;
	
	public string resourcePath = string.Empty;
	
	public T loadedObject{
		get{
			return _loadedObject;
		}
	}
}
