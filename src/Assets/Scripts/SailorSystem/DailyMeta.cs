/*
 * A daily quest definition that returns localized title and description text. Its target can be
 * scaled by DailySystem.startingSlots when npcMultiplication is set.
 */
using UnityEngine;

public class DailyMeta : ScriptableObject
{

    public QuestType quest;
    public bool npcMultiplication;
    public int targetQuantity = 1;

	public int titleID;
	public int descriptionID;

    public string GetTitle(){

        return Localization.GetText("questtitle", titleID);
    }

    public string GetDescription(){

        // The plural form is requested when the final target exceeds 1, and that number fills {0}.
        return Localization.GetText("questdescription", descriptionID, targetQuantityFinal > 1).Replace("{0}", targetQuantityFinal.ToString());
    }

    public int targetQuantityFinal
    {
        // For example, targetQuantity 3 with multiplication on and startingSlots 4 gives 12.
        get { return targetQuantity * (npcMultiplication ? DailySystem.startingSlots.content: 1 ); }
    }
}
