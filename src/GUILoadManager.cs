/*
 * Shows loading progress while a scene loads in the background, then fades the loading screen out.
 * The parent object is kept across the scene change, its label shows percent loaded, and once the
 * load finishes every image and the label lose alpha each frame until all are transparent, after
 * which the parent is deactivated.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GUILoadManager : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI loadBar;
	[SerializeField]
	private Animator animator;
	[SerializeField]
	private Image[] images;

	private IEnumerator AsynchronousLoad(int sceneIndex)
	{
		// Keeps the whole loading screen alive through the scene change, so it can still fade out
		// over the new scene.
		DontDestroyOnLoad(base.transform.parent.gameObject);

		AsyncOperation load = SceneManager.LoadSceneAsync(sceneIndex);
		while (!load.isDone)
		{
			// Unity reports load progress up to 0.9 before scene activation, so dividing by 0.9
			// maps that phase to 0–100%; for example, 0.45 becomes 0.5, which shows as "Loading
			// 50%".
			float progress = Mathf.Clamp01(load.progress / 0.9f);
			int progressPercentage = (int)(progress * 100f);
			loadBar.text = "Loading " + progressPercentage + "%";
			yield return null;
		}
		yield return null;

		// The animator is stopped before the alpha is lowered by hand below.
		animator.enabled = false;
		bool fadeIsDone = true;
		do
		{
			fadeIsDone = true;
			for (int i = 0; i < images.Length; i++)
			{
				Color color4 = images[i].color;
				if (color4.a > 0f)
				{
					fadeIsDone = false;
					// Alpha drops by 1 per second of frame time, so a fully opaque image takes
					// about one second to fade; Clamp01 keeps it from going below 0.
					images[i].color = new Color(color4.r, color4.g, color4.b, Mathf.Clamp01(color4.a - 1f * Time.deltaTime));
				}
			}
			if (loadBar.color.a > 0f)
			{
				fadeIsDone = false;
				loadBar.color = new Color(loadBar.color.r, loadBar.color.g, loadBar.color.b, Mathf.Clamp01(loadBar.color.a - 1f * Time.deltaTime));
			}
			yield return null;
		} while (!fadeIsDone);
		base.transform.parent.gameObject.SetActive(false);
		yield break;
	}
}
