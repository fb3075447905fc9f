// What the editor set by hand for the options, gift codes and tutorial: the options menu closes as a whole,
// its language label reads the language names, the gifts menu takes a code, the tutorial's texts sit in their panels,
// the ads veil starts hidden.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void OptionsParts()
		{
			OptionsBoard options = mainMenu.optionsMenu.GetComponent<OptionsBoard>();
			options.optionsCanvas = options.gameObject;
			options.languageSelectedLocalizedText.index = "languages";
			options.languageSelectedLocalizedText.options = true;
			Fill(mainMenu.giftsMenu.AddComponent<Code>());
		}

		static void TutorialParts()
		{
			Object.FindObjectOfType<Veil>().veilImage.enabled = false;
			NewTutorial tutorial = Object.FindObjectOfType<NewTutorial>();
			tutorial.bubbleText.transform.SetParent(tutorial.tutorialBubblePanel.transform, false);
			tutorial.panelText.transform.SetParent(tutorial.panel.transform, false);
			tutorial.veilText.transform.SetParent(tutorial.tutorialVeil.transform, false);
			for (int i = 0; i < 3; i++)
			{
				tutorial.baits[i].transform.SetParent(tutorial.tutorialVeil.transform, false);
				tutorial.baitsQty[i].transform.SetParent(tutorial.baits[i].transform, false);
			}
		}
	}
}
