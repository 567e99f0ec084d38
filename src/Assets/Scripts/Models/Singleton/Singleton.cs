using UnityEngine;

/// <summary>
/// Base of the game's managers: one instance of T, found in the scene or created once on its own
/// game object, and kept across scene loads. Subclasses have protected constructors.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T) FindObjectOfType(typeof(T));

				if (instance == null)
				{
					GameObject singleton = new GameObject("(singleton) " + typeof(T).ToString());
					instance = singleton.AddComponent<T>();
					DontDestroyOnLoad(singleton);
				}
			}

			return instance;
		}
	}
}
