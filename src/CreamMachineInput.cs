using UnityEngine;

/// <summary>
/// Drives input for a cream machine.
/// </summary>
public class CreamMachineInput : MonoBehaviour
{

    /// <summary>
    /// Reference to the cream machine.
    /// </summary>
    [Tooltip("Reference to the cream machine.")]
    public CreamMachine machine;


    [Header("Inputs")]
    public string startMachineAxis = "startMachine";

    // Update is called once per frame
    void Update()
    {
        // The result is discarded, so this button currently has no effect.
        Input.GetButtonDown(startMachineAxis);
    }
}
