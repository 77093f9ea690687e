/*
 * Lazy access to one T: it reuses an instance found in the scene, or creates one on a new
 * GameObject named after the type.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	protected	static T	_instance;
	public static T Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(T)) as T;
				if(_instance == null)
				{
					var singletonObject = new GameObject();
					_instance = singletonObject.AddComponent(typeof(T)) as T;
					singletonObject.name = typeof(T).ToString();
				}
			}
			return	_instance;
		}
	}
}
