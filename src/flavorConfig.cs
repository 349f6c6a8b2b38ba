using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "flavorConfig", menuName = "Variables/flavorConfig", order = 1)]
public class flavorConfig : ScriptableObject
{
	/// <summary>
	/// Every flavour the taps can offer, indexed by the levels' flavour ids.
	/// </summary>
	public List<flavorData> flavorData;
}

[System.Serializable]
public class flavorData
{
	public Color tapColor;
	public Color tapBtnColor;
	public Color creamColor;
	public string flavorName;
	public string flavorNameCN;
}
