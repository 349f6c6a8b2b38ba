using UnityEngine;

public class cone : MonoBehaviour
{
    /// <summary>
    /// How far along x the cone moves when the customer's hand takes it.
    /// </summary>
    public float holdingOffset;
}
