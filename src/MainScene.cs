/*
 * Builds the scene's objects in one call; Unity runs each component's Awake inside AddComponent,
 * so the static instances are set in the order listed, while every Start waits for the first
 * frame.
 */
using UnityEngine;

/// <summary>
/// Stands for the main scene file: creates the scene's objects.
/// </summary>
public static class MainScene
{
	public static void Load() {
		GameObject app = new GameObject("AppEventHandler");
		app.AddComponent<GoogleAnalyticsV3>();
		app.AddComponent<OneAudienceUnity>();
		app.AddComponent<AppEventHandler>();
		new GameObject("GameController").AddComponent<GameController>();
		new GameObject("GameAttribute").AddComponent<GameAttribute>();
		GameObject gui = new GameObject("GUI");
		gui.AddComponent<GUIController>();
		gui.AddComponent<GUICallbacks>();
		new GameObject("ShopCharacter").AddComponent<ShopCharacter>();
		// GUIController.Update waits for this object's Start to mark loading complete before
		// raising OnLoadScreenDisappeared.
		new GameObject("PatternSystem").AddComponent<PatternSystem>();
		new GameObject("MainMenuSceneController").AddComponent<MainMenuSceneController>();
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("Missions").AddComponent<Missions>();
		new GameObject("CarouselPromotionsViewController").AddComponent<CarouselPromotionsViewController>();
		new GameObject("Train").AddComponent<TrainWheels>();
	}
}
