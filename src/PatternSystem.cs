using UnityEngine;

/// <summary>
/// Loads the level's patterns; loading is complete once its Start has run.
/// </summary>
public class PatternSystem : MonoBehaviour
{
	public static PatternSystem instance;
	public static PatternSystem Instance { get { return instance; } }

	private bool loadingComplete;

	void Awake() {
		instance = this;
	}

	void Start() {
		loadingComplete = true;
	}

	public bool GetLoadingComplete() {
		return loadingComplete;
	}
}
