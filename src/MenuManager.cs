using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Scene names must match scenes added to the build.
	/// </summary>
	public void PlayHideout() {
		SceneManager.LoadScene("Hideout_contruct_test");
	}

	public void GoToLobby() {
		SceneManager.LoadScene("Lobby");
	}

}
