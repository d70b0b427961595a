/*
 * On start, waits one frame, then calls RendererExtensions.UpdateGIMaterials on each listed
 * renderer, yielding a frame after indices 0, 30, 60 and so on.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class LuxGI : MonoBehaviour {

	[Space(4)]
	[Header("GI")]
	[Tooltip("When using dynamic GI you may attach one renderer per GI System in order to make GI being synced automatically to the given amount of snow.")]
	public List<Renderer> GIRenderers;

	void Start () {
		StartCoroutine (UpdateGI ());
	}

	IEnumerator  UpdateGI ()
	{
		if (GIRenderers != null && GIRenderers.Count > 0) {
			
			yield return null;

			for(int i = 0; i < GIRenderers.Count; i++)
			{
				RendererExtensions.UpdateGIMaterials (GIRenderers [i]);

				if (i%30 == 0)
					yield return null;
			}
		}
	}

}
