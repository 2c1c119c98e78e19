using UnityEngine;

/// <summary>
/// The state of the current run.
/// </summary>
public class GameAttribute : MonoBehaviour
{
	public static GameAttribute gameAttribute;

	public bool isPlaying;
	public bool pause;
	/// <summary>The app was left mid-run.</summary>
	public bool suspended;
	public int life = 1;

	void Awake() {
		gameAttribute = this;
	}
}
