using UnityEngine;

/// <summary>
/// What the game's buttons do.
/// </summary>
public class GUICallbacks : MonoBehaviour
{
	public static GUICallbacks instance;

	void Awake() {
		instance = this;
	}

	public void OnClickGPPause() {
		if (GameAttribute.gameAttribute.isPlaying) {
			GameAttribute.gameAttribute.pause = true;
			GUIController.instance.panel = GUIController.Panel.Pause;
		}
	}

	/// <summary>The app was left mid-run: the run is suspended and paused.</summary>
	public void OnClickGPSuspend() {
		if (GameAttribute.gameAttribute.isPlaying) {
			GameAttribute.gameAttribute.suspended = true;
			OnClickGPPause();
		}
	}

	/// <summary>Back in the app: no longer suspended, the run stays paused.</summary>
	public void OnClickGPResumeSuspend() {
		GameAttribute.gameAttribute.suspended = false;
	}

	/// <summary>The player is revived and the run goes on.</summary>
	public void OnGPSaveMeVideoComplete() {
		GameAttribute.gameAttribute.life = 1;
		GameAttribute.gameAttribute.pause = false;
		GUIController.instance.panel = GUIController.Panel.None;
	}
}
