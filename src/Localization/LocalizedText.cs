/*
 * Fills a UI Text from Localization using index and id, optionally capitalized or uppercased, with
 * a suffix appended. If Localization has not loaded yet, the component queues itself there and is
 * filled later. Each localized instance also joins a static list, so RefreshAll and RefreshOptions
 * can reapply text after a language change. For right-to-left, rich-text tags are swapped for '|'
 * markers and restored afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

public class LocalizedText : MonoBehaviour 
{
	public bool upperCase;
	public bool capitalized;
	public bool capitalizedSP;
	
	public bool adapted;
	
	public bool		special;
	[HideInInspector] public bool options;
	
	public int id = -1;
	public string index = string.Empty;
	public string suffix = string.Empty;
	
	public int capitalizedSize = 130;
	
	private string rText = string.Empty;
	
	private bool setup = false;
	
	public static List<LocalizedText> all;
	
	private Text m_text;
	private bool bestFit;
	
	/// <summary>
	/// The first access caches the label's original best-fit setting, which Set uses to decide
	/// whether best fit may stay on.
	/// </summary>
	public Text text
	{
		get 
		{
			if (m_text == null)
			{
				m_text = GetComponent<Text>();
				bestFit = m_text.resizeTextForBestFit;
			}
			return m_text;
		}
	}
	
	private List<string> markTags;
	
	private void Start()
	{
		Initialize();
	}
	
	public void Initialize()
	{
		// A negative id leaves the label untouched and unregistered, but the component is still
		// disabled below.
		if (id >= 0)
		{
			Refresh();
			
			if (!setup)
			{
				if (all == null) all = new List<LocalizedText>();
				all.Add(this);
				setup = true;
			}
		}
		// Runs once; afterwards text changes come only from Refresh calls.
		this.enabled = false;
	}
	
	public void Refresh()
	{
	    if (!Localization.initialized)
	    {
	        Localization.SubscribeInitialization(this);
	    }
	    else
	    {
    		if (id >= 0)
    		{
    			string t = string.Empty;
    			if (capitalized) t = Localization.GetCapitalized(id, capitalizedSize, capitalizedSP, index);
				else t = Localization.GetText(index, id);
    			
    			if (upperCase) t = t.ToUpper();
    			
    			t += suffix;
    			Set(t);
    		}
    	}
	}
	
	public void Set(string _text)
	{
		// rText holds the last text applied, so repeating the same text does no work.
		if (_text != rText)
		{
		    // Best fit stays on only if it was on originally, and under right-to-left only when
		    // adapted is set.
		    text.resizeTextForBestFit = ((bestFit ? (!Localization.rtl || adapted) : false));
		    
			rText = _text;
			
			if (Localization.rtl)
			{
				bool hasTag = false;
				
				if (text.supportRichText && _text.Contains("</"))
				{
				    hasTag = true;
				    _text = Tags(_text);
				}
				
				GUIStyle style = new GUIStyle();
				style.font		= text.font;
				style.fontSize	= text.fontSize;
				style.fontStyle	= text.fontStyle;
	
				if (hasTag) _text = RestoreTags(_text);
			}
			
			// Languages 7 and 8 need rich text because GetText inserts size tags for spaces.
			if (Options.language.content == 7 || Options.language.content == 8) // Make sure the labels support rich text
			{
				if (!text.supportRichText) text.supportRichText = true;
			}
			
			if (text.text != _text) text.text = _text;
		}
	}
	
	public void Append(string _text, string _separator)
	{
	    if (Localization.rtl)
	    {
	        this.text.text = _text + _separator + this.text.text;
	    }
	    else
	    {
	        this.text.text = this.text.text + _separator + _text;
	    }
	    // Storing the combined text means a later Set with the pre-append text is not skipped.
	    this.rText = this.text.text;
	}
	
	/// <summary>
	/// Scans from the end, replacing each "&lt;...&gt;" with '|' and recording tags from last to
	/// first. For example, "a&lt;b&gt;c&lt;/b&gt;" becomes "a|c|" with the list "&lt;/b&gt;",
	/// "&lt;b&gt;".
	/// </summary>
	private string Tags(string _original)
	{
		if (markTags == null) markTags = new List<string>(10);
		else markTags.Clear();
		
		bool opened = false;
		int lastClose = -1;
		
		StringBuilder sb = new StringBuilder(_original);
		
		string text = _original;
		for (int i = text.Length - 1; i >= 0; i--)
		{
			if (!opened)
			{
				if (text[i] == '>')
				{
					lastClose = i;
					opened = true;
				}
			}
			else
			{
				if (text[i] == '<')
				{
					markTags.Add(text.Substring(i, lastClose - i + 1));
					
					sb.Remove(i, lastClose - i + 1);
					sb.Insert(i, '|');
					
					opened = false;
				}
			}
		}
		
		return sb.ToString();
	}
	
	private string RestoreTags(string _original)
	{
		int tagIter = 0;
		
		StringBuilder sb = new StringBuilder(_original);
		
		string text = _original;
		// Also scans from the end, so the first '|' found receives the first recorded tag,
		// reversing Tags exactly.
		for (int i = text.Length - 1; i >= 0; i--)
		{
			if (text[i] == '|')
			{
				sb.Remove(i, 1);
				sb.Insert(i, markTags[tagIter]);
				tagIter++;
			}
		}
		
		return sb.ToString();
	}
	
	public static void RefreshAll()
	{
	    // Runs backwards so removing destroyed entries does not skip any; it expects at least one
	    // text to have registered, since all starts null.
	    for (int i = all.Count - 1; i >= 0; i--)
	    {
	        if (all[i] != null) all[i].Refresh();
	        else all.RemoveAt(i);
	    }
	}
	
	public static void RefreshOptions()
	{
		if (all != null)
		{
			for (int i = all.Count - 1; i >= 0; i--)
			{
				// Only texts flagged as options are refreshed, but destroyed entries are still
				// pruned.
				if (all[i] != null && all[i].options)
				{
					all[i].Refresh();
				}
				else if (all[i] == null) all.RemoveAt(i);
			}
		}
	}
}
