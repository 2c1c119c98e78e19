using System;
using System.IO;
using AlleTro;
using Purchases;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host for the tests: the player started afresh on Android, the main scene loaded, frames of 0.1 s.
/// </summary>
public static class Game
{
	public static StringWriter Log;

	/// <summary>Starts with a new player's data, changed by setup, and plays one frame.</summary>
	public static void Start(Action setup = null) {
		PlayerLoop.Reload(typeof(MainScene).Assembly);
		Application.platform = RuntimePlatform.Android;
		PlayerPrefs.DeleteAll();
		Log = new StringWriter();
		Console.SetOut(Log);
		if (setup != null) {
			setup();
		}
		MainScene.Load();
		PlayerLoop.Frame(0.1f);
	}

	public static void Play(float seconds) {
		for (int i = (int)Math.Round(seconds * 10); i > 0; i--) {
			PlayerLoop.Frame(0.1f);
		}
	}

	public static int Count(string text) {
		return Log.ToString().Split(text).Length - 1;
	}

	/// <summary>Tutorial done; with offersBought, the store holds every one-time pack as bought, so no carousel shows.</summary>
	public static void Played(bool offersBought) {
		GameData.SaveTutorial(false);
		foreach (Pack p in PurchasesManager.Instance.Packs) {
			if (offersBought && p.GameDataId != null) {
				Bridge.Purchased.Add(p.Id);
			}
		}
	}

	public static void InRun(GUIController.Panel panel) {
		GameAttribute.gameAttribute.isPlaying = true;
		GUIController.instance.panel = panel;
	}
}
