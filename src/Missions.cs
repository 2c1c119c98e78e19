using UnityEngine;

/// <summary>
/// The missions: their progress, loaded in Awake and saved by GameData, and the game's translations.
/// </summary>
public class Missions : MonoBehaviour
{
	public static Missions instance;

	public int[] progress = new int[3];

	void Awake() {
		instance = this;
		for (int i = 0; i < progress.Length; i++) {
			progress[i] = GameData.LoadMissionProgress(i);
		}
	}

	public TranslationsManager GetLanguageSource() {
		return TranslationsManager.Instance;
	}
}
