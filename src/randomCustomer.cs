/*
 * Activates one child as the customer, chosen from the saved level (default 1), so each level
 * always shows the same one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class randomCustomer : MonoBehaviour
{
    gameManager gameManagerScript;
    int seed = 220397;
    void Start()
    {
        gameManagerScript = GameObject.FindWithTag("manager").GetComponent<gameManager>();
        int level = ES2.Exists("level") ? ES2.Load<int>("level") : 1;
        // The global Random state is saved and restored so this seeding doesn't change other
        // random draws.
        Random.State tempState = Random.state;
        Random.InitState(level * seed);
        int random = Random.Range(0, transform.childCount);
        Random.state = tempState;       

        transform.GetChild(random).gameObject.SetActive(true);
        StartCoroutine(setCustomerSprite());
    }

    IEnumerator setCustomerSprite()
    {
        yield return new WaitForEndOfFrame();
    }
}
