/*
 * A category asset that gathers the metas of several lists and sorts them by GetOrder, highest
 * first. It then writes the sorted order back into the same lists' arrays. InitCurrentMetaList
 * must run before OrderMeta.
 */
using System.Collections.Generic;
using UnityEngine;

public class MetaCategory : ScriptableObject
{

    public enum Collection
    {

        Hats = 0,
        Kigurumis = 1,
        Jobs = 3,
        Food = 2,
        Civilizations = 4,
        Special = 5,
        /// <summary>
        /// Aliases: Sweaters shares value 3 with Jobs, and SpecialEdition shares 4 with
        /// Civilizations.
        /// </summary>
        Sweaters = Jobs,
        SpecialEdition = Civilizations
    }


    public int ID;
	public MetaList[] allMetaLists;
	private List<Meta> currentCategoryMeta = new List<Meta>();
	private int currentCategoryMetaIndex;
	public Collection collection;

	public void InitCurrentMetaList(){

		// Clearing first means repeated calls do not duplicate entries.
		currentCategoryMeta.Clear();

		for (int i = 0; i < allMetaLists.Length; i++){

			currentCategoryMeta.AddRange(allMetaLists[i].allMetas);
		}
	}

	public void OrderMeta(){
        
		// An insertion sort in descending order. Element i is removed and inserted before the
		// first earlier element with a strictly lower order; otherwise it returns to index i, so
		// equal orders keep their relative order.
		for (int i = 0; i < currentCategoryMeta.Count; i ++){
            
			int j = 0;
			bool flag = false;
			Meta rvMeta = currentCategoryMeta[i];

			currentCategoryMeta.RemoveAt(i);

			while(j < i && !flag)
			{

				if (rvMeta.GetOrder() > currentCategoryMeta[j].GetOrder())
				{
					
					flag = true;
					currentCategoryMeta.Insert(j, rvMeta);

				}
				j ++;
			}

			if (!flag)
				currentCategoryMeta.Insert(i, rvMeta);
		}

		currentCategoryMetaIndex = 0;

		// The sorted items are written back slot by slot. For example, lists of 2 and 3 receive
		// the first two items and the next three. The combined count must match the sum of the
		// lengths.
		for (int i = 0; i < allMetaLists.Length; i++)
			for (int j = 0; j < allMetaLists[i].allMetas.Length; j ++){

				allMetaLists[i].allMetas[j] = currentCategoryMeta[currentCategoryMetaIndex];

				currentCategoryMetaIndex ++;
			}
	}
}
