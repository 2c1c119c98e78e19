using UnityEngine;

/// <summary>
/// Turns wheels -10 degrees about local x per frame during gameplay, so spin follows frame rate.
/// </summary>
public class TrainWheels : MonoBehaviour {

	private float t;
	private float updateCount;
	private float tSpeed = 0.07f;

	private float speedFactor = 1f;
	private bool rotate = true;

    // Method to update the rotation of the train wheels
    private void Update () {

		// Check if the game is in the gameplay state
        if(GameController.Instance.gameplay){
			// Rotate the train wheels
			transform.Rotate(new Vector3(-10f, 0, 0));
		}
	}
} // End of TrainWheels class
