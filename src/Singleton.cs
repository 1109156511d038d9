/*
 * Generic component base whose static Get finds a scene object of type T and caches it.
 */
using UnityEngine;
using System;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour{
	private static T instance;
    public static GameObject singletonPrefab;
	
	public static T Get(){
		// Check if instance already exists
		if (instance == null) {
			// Unity's overloaded null check treats a destroyed object as null, so the search runs
			// again after the cached instance is destroyed.
			instance = FindObjectOfType(typeof(T)) as T;		
            Debug.Log("Type ********************* " + typeof(T).Name);
		} 
        return instance;
	}
    
}
