using UnityEngine;

/// <summary>
/// The main menu's intro, which plays for a set duration after Start.
/// </summary>
public class MainMenuSceneController : MonoBehaviour
{
	private static MainMenuSceneController instance;
	public static MainMenuSceneController Instance { get { return instance; } }

	public float introDuration = 3f;
	private float introEnd;

	void Awake() {
		instance = this;
	}

	void Start() {
		introEnd = Time.time + introDuration;
	}

	public bool IsAnimation() {
		return Time.time < introEnd;
	}
}
