using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the simple ice cream making process.
/// </summary>
public class CreamMachine : MonoBehaviour
{
    /// <summary>
    /// Reference to the Dispenser to control.
    /// </summary>
    [Tooltip("Reference to the Dispenser to control.")]
    public CreamDispenser dispenser;

    /// <summary>
    /// Contains the radius of each step of the Cream Stack.
    /// </summary>
    [Tooltip("Contains the radius of each step of the Cream Stack.")]
    public List<float> stackRadii;

    /// <summary>
    /// Is the machine business at the moment?
    /// </summary>
    public bool _isExecuting;
    public bool iceCreamCompleted;

    // Update is called once per frame
    void Update()
    {
        if(!_isExecuting)
            return;

        int currentLayer = dispenser.dispenserRotations;
        // The last radius only serves as the outer target of the previous layer. N radii give N-1
        // layers, and the level ends when that count is reached.
        if(currentLayer >= (stackRadii.Count - 1)) {
            iceCreamCompleted = true;
            dispenser.StopPouring();

            // The coroutine runs on the game manager, so it outlives this machine being stopped.
            dispenser.gameManagerScript.StartCoroutine(dispenser.gameManagerScript.levelCompleted());

            return;
        }

        float currentRadius = stackRadii[currentLayer];
        float nextRadius = stackRadii[currentLayer + 1];
        
        float deltaRadius = nextRadius - currentRadius;
        // The arm moves linearly from one radius to the next over one full turn. For example,
        // going from 2 to 1.5 at 90 deg/s shrinks the arm by 0.5 over 4 seconds.
        dispenser.armRadius += (((dispenser.rotationSpeed * Time.deltaTime) / 360) * deltaRadius);
    }

    public void Run() {
        if(_isExecuting)
            return;
        _isExecuting = true;
    }
    public void Stop() {
        _isExecuting = false;
    }
}
