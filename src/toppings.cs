/*
 * Gives this mesh's material a random toppingColors entry at start; the int Random.Range excludes
 * Length.
 */
using UnityEngine;

public class toppings : MonoBehaviour
{

    public Color[] toppingColors;
    // Use this for initialization
    void Start()
    {
        GetComponent<MeshRenderer>().material.color = toppingColors[Random.Range(0, toppingColors.Length)];

    }
}
