// Plays the host, the Unity player: an Android build starts the main scene, runs frames, goes to the
// background and back, and the player presses Escape and answers the quit dialog yes.
using UnityEngine;

Application.platform = RuntimePlatform.Android;
MainScene.Load();
for (int i = 0; i < 50 && !PlayerLoop.HasQuit; i++) {
	PlayerLoop.Frame(0.1f);
}
PlayerLoop.Send("OnApplicationPause", true);
PlayerLoop.Send("OnApplicationFocus", false);
PlayerLoop.Send("OnApplicationPause", false);
PlayerLoop.Send("OnApplicationFocus", true);
PlayerLoop.Frame(0.1f, KeyCode.Escape);
Object.FindObjectOfType<Dialog>().OnClickButton(true);
