/*
 * Scatters copies of prefab onto surfaces below it: each pass picks a random point within
 * scatterRadius around the object, casts straight down, and on a hit spawns a randomly rotated and
 * scaled copy under parent.
 */
using UnityEngine;

public class scatterScript : MonoBehaviour
{
    public float scatterRadius;
    public Transform prefab;
    public Transform parent;
    public float minScale;
    public float maxScale;
    public float minRot;
    public float maxRot;
    public float iteration;

    public void spawnObjs()
    {
        for (int i = 0; i < iteration; i++)
        {
            Vector2 r = Random.insideUnitCircle * scatterRadius;

            RaycastHit hit;

            // A miss spawns nothing, so fewer than iteration objects may appear.
            if (Physics.Raycast(transform.position + new Vector3(r.x, 0, r.y), Vector3.down, out hit))
            {
                Transform t = Instantiate(prefab, hit.point, Quaternion.Euler(Random.Range(minRot, maxRot), Random.Range(minRot, maxRot), Random.Range(minRot, maxRot)), parent);
                t.localScale *= Random.Range(minScale, maxScale);
            }
        }
    }
}
