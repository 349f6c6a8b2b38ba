/*
 * Deactivates its GameObject delay seconds after each time it is enabled.
 */
using UnityEngine;

public class timedDisabler : MonoBehaviour
{

    public float delay;

    void OnEnable()
    {

        Invoke("disable", delay);
    }

    void disable()
    {
        gameObject.SetActive(false);
    }
}
