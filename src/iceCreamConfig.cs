/*
 * Asset listing ice cream types, each with a list of stack radii and an array of decoration
 * transforms.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "iceCreamConfig", menuName = "Variables/iceCreamConfig", order = 1)]
public class iceCreamConfig : ScriptableObject
{
	public List<iceCreamData> iceCreamData;
}

[System.Serializable]
public class iceCreamData
{
	public List<float> stackRadii;
	public Transform[] decorations;
}
