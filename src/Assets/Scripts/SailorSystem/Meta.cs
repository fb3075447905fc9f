/*
 * Base asset for collectibles, with runtime id, index and persisted state, and a sort key used to
 * order lists.
 */
using UnityEngine;

public class Meta : ScriptableObject
{

	[System.NonSerialized]
	public int id;
	[System.NonSerialized]
	public PrefInt state;
	[System.NonSerialized]
	public int index;
    public Sprite sprite;
	[System.NonSerialized]
	public float orderPriority = -1;

    public float GetOrder(){

        // An item with no state has no order and returns 0.
        if (state == null)
            return 0;

        float valueReturn = orderPriority;

        // A non-negative state adds 10000, so with the default priority of -1 it sorts at 9999
        // against -1 for a negative state.
        if (state.content >= 0)
            valueReturn += 10000;

        return valueReturn;
    }
}
