/*
 * Switches scenes through one named Blank: LoadScene stores the target in a static field, frees
 * memory and loads Blank, and Start loads the stored name.
 */
using UnityEngine;

public class SceneRedirector : MonoBehaviour 
{
	static string SceneToLoad;

	void Start() 
	{
		Application.LoadLevel(SceneToLoad);
	}

	public static void LoadScene(string sceneName)
	{
		SceneToLoad = sceneName;

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		Resources.UnloadUnusedAssets();

		Application.LoadLevel("Blank");
	}

	public static void LoadSceneDelayed(float seconds, string sceneName)
	{
		UIHelper.Delay(seconds, () =>
			{
		        LoadScene(sceneName);
			}
		);
	}
}
