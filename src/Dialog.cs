using System;
using UnityEngine;

/// <summary>
/// A dialog with a title, a message and its buttons; there is no screen, so its texts are logged.
/// </summary>
public class Dialog : MonoBehaviour
{
	public string title, message, yes, no;

	public event Action<bool> OnComplete = delegate { };

	public static Dialog Create(string title, string message) {
		return Create(title, message, "OK", null);
	}

	public static Dialog Create(string title, string message, string yes, string no) {
		Dialog d = new GameObject("Dialog").AddComponent<Dialog>();
		d.title = title;
		d.message = message;
		d.yes = yes;
		d.no = no;
		Debug.Log("Dialog: " + title + " - " + message + " [" + yes + (no != null ? " | " + no : "") + "]");
		return d;
	}

	/// <summary>A button was pressed: yes (true) or no (false). The dialog closes.</summary>
	public void OnClickButton(bool result) {
		Destroy(gameObject);
		OnComplete(result);
	}
}
