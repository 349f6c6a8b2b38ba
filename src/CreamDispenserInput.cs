using UnityEngine;

/// <summary>
/// Drives input for a cream dispenser.
/// </summary>
public class CreamDispenserInput : MonoBehaviour
{
    /// <summary>
    /// Reference to the dispenser gameobject.
    /// </summary>
    [Tooltip("Reference to the dispenser gameobject.")]
    public CreamDispenser dispenser;

    /// <summary>
    /// These axis names must exist in the Unity Input Manager if they are ever read.
    /// </summary>
    [Header("Inputs")]
    public string pourStartAxis = "PourStart";
    public  string pourStopAxis = "PourStop";
    public string pourChangeColorAxis = "PourChangeColor";

    // Update is called once per frame
    void Update()
    {
    }
}
