using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, one line a term in Resources/Translations.txt: the term, a tab, its text.
/// </summary>
public class TranslationsManager
{
	private static TranslationsManager instance;
	public static TranslationsManager Instance { get { return instance ?? (instance = new TranslationsManager()); } }

	private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

	private TranslationsManager() {
		foreach (string line in Resources.Load<TextAsset>("Translations").text.Split('\n', StringSplitOptions.RemoveEmptyEntries)) {
			string[] parts = line.TrimEnd('\r').Split('\t');
			texts[parts[0]] = parts[1];
		}
	}

	/// <summary>The term's text; the term itself when it has none.</summary>
	public string GetTranslationWithFullId(string id) {
		string text;
		return texts.TryGetValue(id, out text) ? text : id;
	}

	public string GetTermTranslation(string term) {
		return GetTranslationWithFullId(term);
	}
}
