using UnityEngine;

/// <summary>
/// Base of the scene singletons. Instance is looked up in the scene the first time it is asked for
/// and never created, so callers can tell by a null Instance that the object is not in this scene.
/// Subclasses clear _instance in OnDestroy.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (T)FindObjectOfType(typeof(T));
			}
			return _instance;
		}
	}
}
