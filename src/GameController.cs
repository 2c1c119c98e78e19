using UnityEngine;

public class GameController : MonoBehaviour
{
	public static GameController instace;
	public static GameController Instance { get { return instace; } }

	/// <summary>A run is on and not paused.</summary>
	public bool gameplay { get { return GameAttribute.gameAttribute.isPlaying && !GameAttribute.gameAttribute.pause; } }
	public bool noAds { get { return GameData.LoadNoAds(); } }

	void Awake() {
		instace = this;
	}

	public bool IsPlaying() {
		return GameAttribute.gameAttribute.isPlaying;
	}

	/// <summary>The save-me chance is gone: the run ends and the main menu shows.</summary>
	public void ResetSaveMe() {
		GameAttribute.gameAttribute.isPlaying = false;
		GameAttribute.gameAttribute.pause = false;
		GUIController.instance.panel = GUIController.Panel.Ini;
	}
}
