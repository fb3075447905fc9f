/*
 * Adds no members of its own; its behaviour comes from Pref.
 */
using UnityEngine;

public class WorldPref : Pref {
}
