/*
 * Asset listing levels, each with flavor and flavor-target int arrays and an ice cream type index.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "levelConfig", menuName = "Variables/levelConfig", order = 1)]
public class levelConfig : ScriptableObject
{
	public List<levelData> levelData;

}

[System.Serializable]
public class levelData
{
	public int[] flavors;
	public int[] flavorTargets;
	public int iceCreamType;
}
