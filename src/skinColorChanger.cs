/*
 * Gives every listed renderer the same skin material, picked by seeding Random with the saved
 * level, so each level keeps its skin.
 */
using UnityEngine;

public class skinColorChanger : MonoBehaviour
{
	public Material[] skinMats;
	public SkinnedMeshRenderer[] smr;

	void Start()
	{
		int level = ES2.Exists("level") ? ES2.Load<int>("level") : 1;
		Random.State tempState = Random.state;
		Random.InitState(level);
		int random = Random.Range(0, skinMats.Length);
		Random.state = tempState;
		foreach (SkinnedMeshRenderer r in smr)
		{
			r.material = skinMats[random];
		}
	}
}
