/*
 * ScriptableObject asset holding an array of Meta and one int.
 */
using UnityEngine;

public class MetaList : ScriptableObject
{

    public Meta[] allMetas;
    public int extraInfo;
}
