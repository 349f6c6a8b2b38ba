using UnityEngine;

/// <summary>
/// Turns on the assigned object once, when this component starts.
/// </summary>
public class starFx : MonoBehaviour
{

    public GameObject activeT;
    // Use this for initialization
    void Start()
    {
        activeT.SetActive(true);
    }
}
