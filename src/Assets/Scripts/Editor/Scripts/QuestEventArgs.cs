/*
 * Event payload pairing a quest type with a triggered quantity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestEventArgs: EventArgs
{
    public QuestType QuestEventType { get; set; }
    public int TriggeredQuantity { get; set; }
}
