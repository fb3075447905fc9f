/*
 * Loads one text resource per language and splits it into lines that are addressed by 1-based id.
 * Lines starting with "##" are section headers whose names map to a base id for GetText(string,
 * int). Lookups resolve #singular|plural# segments and, for languages 7 and 8, swap spaces for
 * small rich-text spaces. LocalizedText objects that asked before loading are refreshed once
 * Initialize completes.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Localization 
{
	public static string[] texts;

	public static Dictionary<string, int> indexes;
	
	public const int langCount = 10;

	public static bool	rtl         { get { return (currentLang == 3000); } }

	public static bool Initialize()
	{
		bool refresh = false;
		
		int lang = Options.language?.content ?? Options.language.content;
		
		string filename = FileName(lang);
		
		// A missing language file falls back to the English resource.
		TextAsset asset = (Resources.Load("Localization/" + filename) ?? Resources.Load("Localization/L_EN")) as TextAsset;
		
		string all;
		
		all = asset.text;
		
		// Lines are re-split and re-indexed only when the resource text differs from the last
		// load; the return value tells the caller whether anything changed.
		if (all != current)
		{
			current = all;
			texts = all.Split(new char[] { '\n' });
			Filter();
			refresh = true;
		}
		
		currentLang = lang;
		
		initialized = true;

		// Waiting LocalizedText entries are refreshed once and then forgotten; destroyed ones are
		// skipped.
		if (waitingInitialization != null)
		{
			for (int i = 0; i < waitingInitialization.Count; i++)
			{
				if (waitingInitialization[i] != null) waitingInitialization[i].Refresh();
			}
			waitingInitialization.Clear();
		}
		
		return refresh;
	}
	
	/// <summary>
	/// Any system language not listed maps to 0, which FileName turns into English; all three
	/// Chinese variants share 7.
	/// </summary>
	public static int GetLang()
	{
		int lang = 0;
	    switch (Application.systemLanguage)
		{
		    case SystemLanguage.Spanish: lang = 1; break;
		    case SystemLanguage.French:  lang = 2; break;
		    case SystemLanguage.German:  lang = 3; break;
		    case SystemLanguage.Italian: lang = 4; break;
		    case SystemLanguage.Portuguese: lang = 5; break;
		    case SystemLanguage.Russian:    lang = 6; break;
		    case SystemLanguage.ChineseSimplified:  lang = 7; break;
		    case SystemLanguage.ChineseTraditional:  lang = 7; break;
		    case SystemLanguage.Chinese:  lang = 7; break;
		    case SystemLanguage.Japanese:  lang = 8; break;
		    case SystemLanguage.Korean:  lang = 9; break;
		}
		return lang;
	}

	/// <summary>
	/// Codes outside 0 to 9 keep the English default.
	/// </summary>
	public static string FileName(int _lang)
	{
		string name = "L_EN";
		switch (_lang)
		{
		case 0: name = "L_EN"; break;
		case 1: name = "L_ES"; break;
		case 2: name = "L_FR"; break;
		case 3: name = "L_DE"; break;
		case 4: name = "L_IT"; break;
		case 5: name = "L_BR"; break;
		case 6: name = "L_RU"; break;
		case 7: name = "L_ZH"; break;
		case 8: name = "L_JP"; break;
		case 9: name = "L_KO"; break;
		}
		return name;
	}

	/// <summary>
	/// Unescapes literal "\n" sequences and trims trailing whitespace on every line. A header "##
	/// name" at array index i maps name to i + 2. For example, a header at index 4 gives base 6, so
	/// GetText("name", 1) reads id 7, which is texts[6]. Add throws on a duplicate header name.
	/// </summary>
	private static void Filter()
	{
		indexes = new Dictionary<string, int>();
		for (int i = 0; i < texts.Length; i++)
		{
			int index = i;
			string content = texts[i];
			texts[index] = content.Replace("\\n", "\n").TrimEnd((char[])null);
			if (content.StartsWith("##"))
			{
				indexes.Add(texts[index].Substring(3).TrimEnd((char[])null), index + 2);
			}
		}
	}

	public static string GetText(string _index, int _id, bool _plural=false, bool _avoidSpaceShrink=false)
	{
		if (texts == null) Initialize();
		if (string.IsNullOrEmpty(_index)) return GetText(_id, _plural, _avoidSpaceShrink);
		// The dictionary indexer throws for a section name that no header defines.
		int baseid = indexes[_index];
		
		return GetText(baseid + _id, _plural, _avoidSpaceShrink);
	}
	
	/// <summary>
	/// Ids are 1-based: 0 returns "ERR", and ids past the end return "NOT FOUND".
	/// </summary>
	public static string GetText(int _id, bool _plural=false, bool _avoidSpaceShrink=false)
	{
			if(_id == 0)
            {
                Debug.LogError("!!!");
                return "ERR";
            }

		if (texts == null) Initialize();
		string result = "NOT FOUND";
		if (texts.Length > _id - 1)
		{
			result = texts[_id - 1];
			
			result = FilterPlural(result, _plural);
		}
		
		// These two languages get the space replacement unless the caller opts out; the result
		// needs a rich-text label to render correctly.
		if (currentLang == 8 || currentLang == 7)
		{
		    if (!_avoidSpaceShrink) result = result.Replace(" ", "<Size=4> </Size>");
		}
		
		return result;
	}
	
	public static string GetCapitalized(int _id, int _size, bool _special, string _index="")
	{
		List<char> capitalized = new List<char>();
		List<char> jump = new List<char>();
		capitalized.AddRange(new char[] { 'A', 'B', 'C', 'D', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'X', 'Y', 'Z', 'Ñ', 'Ç', '¡', '!', 'É' });
		jump.AddRange(new char[] { '\n', ' ' });
		
		string text = GetText(_index, _id);
		
		string result = string.Empty;
		
		float size = _size;
		// With _special, size scales with screen height against 747; for example, 130 on a
		// 1494-pixel screen becomes 260.
		if (_special) size = _size * (Screen.height/747f);
		
		string preTag = "<size=" + Mathf.RoundToInt(size).ToString() + ">";
		for (int i = 0; i < text.Length; i++)
		{
			string character = string.Empty;
			// Wraps every character that ToUpper leaves unchanged, which includes digits and
			// punctuation as well as capitals, but never spaces or newlines.
			if (text[i].ToString().ToUpper() == text[i].ToString() && !jump.Contains(text[i]))
			{
				character = preTag + text[i].ToString() + "</size>";
			}
			else
			{
				character = text[i].ToString();
			}
			
			result += character;
		}
		return result;
	}
	
	/// <summary>
	/// Each pair of '#' marks one segment. For example, "3 #apple|apples#" with _plural gives "3
	/// apples". An unpaired trailing '#' is left as is.
	/// </summary>
	private static string FilterPlural(string _s, bool _plural)
	{
		if (!_s.Contains("#")) return _s;
		
		List<string> morceSacada = new List<string>();
		List<string> morceOFrace = new List<string>();
		
		int lastIndex      = -1;
		bool startedMorce  = false;
		for (int i = 0; i < _s.Length; i++)
		{
			if (_s[i] == '#')
			{
				if (!startedMorce)
				{
					lastIndex = i;
					startedMorce = true;
				}
				else
				{
					string morce = _s.Substring(lastIndex, i + 1 - lastIndex);
					morceSacada.Add(morce);
					
					morceOFrace.Add(PickPlural(morce, _plural));
					startedMorce = false;
				}
			}
		}
		
		for (int i = 0; i < morceSacada.Count; i++)
		{
			_s = _s.Replace(morceSacada[i], morceOFrace[i]);
		}
		
		return _s;
	}
	
	/// <summary>
	/// Splits on the last '|'. In "#apple|apples#", pivot is 6, so singular is Substring(1, 5) =
	/// "apple" and plural is Substring(7, 6) = "apples". A segment with no '|' is returned with its
	/// '#' marks intact.
	/// </summary>
	private static string PickPlural(string _morce, bool _plural)
	{
		int pivot = -1;
		for (int i = 1; i < _morce.Length; i++)
		{
			if (_morce[i] == '|') pivot = i;
		}
		
		if (pivot < 0) return _morce;
		
		string result = string.Empty;
		
		if (_plural) result = _morce.Substring(pivot + 1, _morce.Length - (2 + pivot));
		else result = _morce.Substring(1, pivot - 1);
		
		return result;
	}
	
	public static void SubscribeInitialization(LocalizedText _text)
	{
		if (waitingInitialization == null) waitingInitialization = new List<LocalizedText>(100);
		// Duplicates are ignored, so repeated Refresh calls before loading queue the text once.
		if (!waitingInitialization.Contains(_text)) waitingInitialization.Add(_text);
	}

	private static string current = string.Empty;

	public static int currentLang = -1;
	
	private static List<LocalizedText> waitingInitialization;
	public static bool initialized = false;
}
