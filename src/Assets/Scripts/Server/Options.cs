/*
 * Holds the game's settings as static prefs registered with SaveCentral, and backs the options
 * screen's toggle and language buttons, which change a pref and then refresh audio and the options
 * board. Initialize is called during SaveCentral.Initialize, after the pref registry exists. The
 * component also builds, in the editor, hidden text copies of the option labels for several
 * languages from the localization resource files, and produces the version and ID strings the
 * board shows.
 */
using System;
using System.Collections.Generic;

using Firebase;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement ;
using UnityEngine.Events ;



using Firebase.Analytics;

using Firebase.Auth;


using GooglePlayGames;

using Newtonsoft.Json;
using Firebase.Database ;

using SecPlayerPrefs ;

[ExecuteInEditMode]
public class Options : MonoBehaviour {
	public static PrefBool sfx ;
	public static PrefBool music ;
	public static PrefBool connected ;
	public static PrefBool notificationsEnabled ;
	public static PrefBool firstTimeConnect ;
	static PrefInt m_language ;

	/// <summary>
	/// Created on first access, with the current localization language as its default, and
	/// preloaded so content is read from storage at once.
	/// </summary>
	public static PrefInt language {
		get {
			if (m_language == null) m_language = new PrefInt("options_language", Pref.MergeType.Local, Localization.GetLang (), true) ;
			return m_language ;
		}
      }

	public static ServerString hopUrl ;

	public OptionsBoard board ;

	public LocalizedText[] localizedOptionsTexts ;
	public Transform localizedOptionsTextsContainer ;

	public bool refresh ;

	/// <summary>
	/// For languages 5 through 9, clears the container and fills it with stripped, fully
	/// transparent copies of each localized option text, showing that language's string.
	/// </summary>
	void RefreshLocalizedOptionsText() {
		for (int i = localizedOptionsTextsContainer.childCount - 1 ; i >= 0 ; i--) DestroyImmediate(localizedOptionsTextsContainer.GetChild (i).gameObject) ;
		for (int lang = 5 ; lang < 10 ; lang++) {
			string fileName = Localization.FileName (lang) ;

			TextAsset t = Resources.Load ("Localization/" + fileName) as TextAsset ;
			string text = t.text ;

			string[] lines = text.Split ('\n') ;

			Dictionary<string,int> indexs = new Dictionary<string, int> () ;
			for (int l = 0 ; l < lines.Length ; l++) {
				lines [l] = lines [l].Replace ("\\n", "\n") ;
				lines [l] = lines [l].TrimEnd (new char[0]) ;
				if (lines [l].StartsWith ("##")) {
					indexs.Add (lines [l].Substring (3).TrimEnd(new char[0]), l + 2) ;
				}
			}
			for (int i = 0 ; i < localizedOptionsTexts.Length ; i++) {
				GameObject g = GameObject.Instantiate(localizedOptionsTexts[i].gameObject) as GameObject ;
				// The copy loses its children and its LocalizedText component, so only a plain
				// Text with the assigned string remains.
				for (int c = g.transform.childCount - 1 ; c >= 0 ; c--) DestroyImmediate (g.transform.GetChild(c).gameObject) ;
				DestroyImmediate (g.GetComponent<LocalizedText> ()) ;
				Text t2 = g.GetComponent<Text> () ;
				g.transform.SetParent (localizedOptionsTextsContainer) ;
				g.transform.localScale = Vector3.one ;
				g.transform.localPosition = Vector3.zero ;
				t2.color = new Color (1, 1, 1, 0) ;

				int index = indexs [localizedOptionsTexts [i].index] ;
				text = lines [index + localizedOptionsTexts [i].id - 1];
				// For languages 7 and 8, every space is replaced with a sized rich-text space.
				if (lang == 8 || lang == 7) text = text.Replace (" ", "<Size=4> </Size>") ;
				t2.text = text ;

			}
		}
	}

	/// <summary>
	/// The PrefBools are preloaded and all default to true; language is registered through its
	/// property, so it is created here if it does not exist yet.
	/// </summary>
	public static void Initialize() {
		sfx = new PrefBool ("options_sfx", Pref.MergeType.Local, true, true) ;
		music = new PrefBool ("options_music", Pref.MergeType.Local, true, true) ;
		connected = new PrefBool ("options_connected", Pref.MergeType.Local, true, true) ;
		notificationsEnabled = new PrefBool("options_notifications", Pref.MergeType.Local, true, true) ;
		firstTimeConnect = new PrefBool ("options_firstTimeConnect", Pref.MergeType.Local, true, true) ;

		SaveCentral.AddPref (sfx) ;
		SaveCentral.AddPref (music) ;
		SaveCentral.AddPref (connected) ;
		SaveCentral.AddPref (firstTimeConnect) ;
		SaveCentral.AddPref (notificationsEnabled) ;
		SaveCentral.AddPref (language) ;

		// The stored sfx setting is applied before any UI refresh, so audio starts muted or
		// unmuted correctly.
		MelvovexAudio.sfxVolume = sfx.content ? 1 : 0 ;

		hopUrl = new ServerString ("platonicStore", "https://play.google.com/store/apps/developer?id=Example+Studio", ServerConfigs.ProviderType.Any) ;
	}

	public static Options instance = null ;


	void Awake() {
		instance = this ;
	}

	public void ToggleSFXVolume() {
		TogglePrefBool (sfx) ;
	}

	public void ToggleMusicVolume() {
		TogglePrefBool (music) ;
	}

  

	public void ToggleNotifications() {
		TogglePrefBool (notificationsEnabled) ;
  
        NotificationsManager.Remake ();
    }

	/// <summary>
	/// Stores the opposite of the current login state before toggling it, so the pref matches the
	/// state Toggle moves to.
	/// </summary>
	public void ToggleGPALog() {
		connected.SetValue (!GCenter.logged) ;
		GCenter.Toggle () ;
		RefreshOptions () ;
	}

	/// <summary>
	/// The change is written immediately and then applied through RefreshOptions.
	/// </summary>
	public void TogglePrefBool(PrefBool prefBool) {
		prefBool.SetValue (prefBool.content ? false : true) ;
		RefreshOptions () ;
	}

	public void NextLanguage() {
		// Languages run from 0 to 9; the modulo wraps 9 forward to 0, and PreviousLanguage wraps 0
		// back to 9.
		language.SetValue ((language.content + 1)%10) ;
		Localization.Initialize () ;
		RefreshOptions () ;
	}

	public void PreviousLanguage() {
		int i = language.content - 1 ;
		if (i < 0) i = 9 ;
		language.SetValue (i) ;
		Localization.Initialize () ;
		RefreshOptions () ;
	}

	public static void RefreshOptionsStatic() {
		MelvovexAudio.sfxVolume = sfx.content ? 1 : 0 ;
	}

	public void RefreshOptions() {
		RefreshOptionsStatic () ;
		board.UpdateOptionsBoard () ;
	}

	public static void OpenMoreGamesURL() {
        Application.OpenURL (hopUrl.content);
	}

	public static void ShowRankings() {
		GCenter.ShowAchievements () ;
	}

	static bool onVersion = false ;
	/// <summary>
	/// Each click lowers Testling.active by one; once it reaches -10 it jumps to 10, so ten clicks
	/// from 0 give 10.
	/// </summary>
	public void ClickVersion() {
		onVersion = true ;
		board.UpdateOptionsBoard () ;
		Testling.active-- ;
		if (Testling.active == 0) {
		}
		if (Testling.active <= -10) Testling.active = 10 ;
	}

	public static string ApplicationVersion() {
		// After a version click the label switches to upper case.
		string aux = onVersion == false ? "Version " : "VERSION " ;
		return aux + Application.version + " - Android" ;
	}

	public static string Gcen() {
		string aux = Localization.GetText ("options_menu", 7) ;
		return aux ;
	}

    /// <summary>
    /// Builds three lines: the Octahedron id, or a localized placeholder when it is empty;
    /// Identifier.unique; and the GCenter id. A "*" marks a line whose stored value differs from
    /// the live one, and the third line shows the stored gc_id when GCenter.id is longer than four
    /// characters.
    /// </summary>
    public static string ControlString() {
		string aux = "Id: " ;
		if (string.IsNullOrEmpty(Octahedron.id.content)) aux += Localization.GetText("cloud_messages", 0) + "\n" ;
		else aux += Octahedron.id.content + "\n" ;

		aux += (Octahedron.rd_id.content != Identifier.unique ? "*" : "") + Identifier.unique + "\n" ;
		aux += (Octahedron.gc_id.content != GCenter.id ? "*" : "") + (!string.IsNullOrEmpty(GCenter.id) && GCenter.id.Length > 4 ? Octahedron.gc_id.content : GCenter.id) ;
		return aux ;
	}
}
