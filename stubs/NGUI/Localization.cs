// Stand-in for NGUI 3 (Tasharen Entertainment): Localization in its legacy form (one TextAsset of `KEY = value` lines
// per language) and UILocalize, which gives its label the text of its key.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class Localization
{
	static Localization mInstance;

	public string startingLanguage = "English";
	public TextAsset[] languages;

	string mLanguage;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new Localization();
			}
			return mInstance;
		}
	}

	// Selects a language: its TextAsset among languages, else Resources "Localization/<language>".
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value)
			{
				return;
			}
			mLanguage = value;
			mDictionary.Clear();
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			TextAsset asset = null;
			if (languages != null)
			{
				foreach (TextAsset language in languages)
				{
					if (language != null && language.name == value)
					{
						asset = language;
					}
				}
			}
			if (asset == null)
			{
				asset = Resources.Load("Localization/" + value, typeof(TextAsset)) as TextAsset;
			}
			if (asset != null)
			{
				Load(asset.text);
			}
		}
	}

	// NGUI's dictionary format: `KEY = value` lines, `//` comments, `\n` for a new line.
	void Load(string text)
	{
		using (StringReader reader = new StringReader(text))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line.StartsWith("//"))
				{
					continue;
				}
				string[] split = line.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
				if (split.Length == 2)
				{
					mDictionary[split[0].Trim()] = split[1].Trim().Replace("\\n", "\n");
				}
			}
		}
	}

	// The text of the key in the current language (the starting language until one is chosen); the key itself if none.
	public string Get(string key)
	{
		if (mLanguage == null)
		{
			currentLanguage = startingLanguage;
		}
		string value;
		if (key != null && mDictionary.TryGetValue(key, out value))
		{
			return value;
		}
		return key;
	}

	public static string Localize(string key)
	{
		return instance.Get(key);
	}
}

public partial class UILocalize : MonoBehaviour
{
	public string key;

	bool mStarted;

	void OnEnable()
	{
		if (mStarted)
		{
			OnLocalize();
		}
	}

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	// The label's own text is the key when none was given.
	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(key))
		{
			key = label.text;
		}
		if (!string.IsNullOrEmpty(key))
		{
			label.text = Localization.Localize(key);
		}
	}
}
