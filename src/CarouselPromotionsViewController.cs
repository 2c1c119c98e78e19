using System;
using System.Collections;
using Purchases;
using UnityEngine;

/// <summary>
/// The carousel of pack offers shown at start, with its camera under UI Root/CarouselView.
/// </summary>
public class CarouselPromotionsViewController : MonoBehaviour
{
	void Awake() {
		// --- Stands for the prefab
		GameObject root = new GameObject("UI Root");
		root.transform.parent = transform;
		GameObject view = new GameObject("CarouselView");
		view.transform.parent = root.transform;
		view.AddComponent<Camera>();
	}

	/// <summary>
	/// Shows the offer of a pack not bought yet and calls shown(true), then closes itself after the given seconds
	/// and calls closed; with no such pack it calls shown(false).
	/// </summary>
	public void ShowIfMustShowOnStart(Action<bool> shown, Action closed, float seconds) {
		Pack offer = PurchasesManager.Instance.GetOfferPack();
		if (offer == null) {
			shown(false);
			return;
		}
		Debug.Log("Carousel: offer " + offer.Id);
		shown(true);
		StartCoroutine(CloseAfter(closed, seconds));
	}

	private IEnumerator CloseAfter(Action closed, float seconds) {
		yield return new WaitForSeconds(seconds);
		Debug.Log("Carousel: closed");
		closed();
	}
}
