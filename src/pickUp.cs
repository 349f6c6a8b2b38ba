/*
 * Forwards pickup calls to the manager found by the "manager" tag at Start.
 */
using UnityEngine;

public class pickUp : MonoBehaviour
{

    gameManager gameManagerScript;

    void Start()
    {
        gameManagerScript = GameObject.FindWithTag("manager").GetComponent<gameManager>();
    }
    public void pickup()
    {
        gameManagerScript.pickup();
    }
}
