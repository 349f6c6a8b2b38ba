using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles rendering all the Cream Strands on the scene.
/// </summary>
public class CreamRenderer : MonoBehaviour
{
    /// <summary>
    /// The dispenser whose cream strands will be rendered.
    /// </summary>
    [Tooltip("The dispenser whose cream strands will be rendered.")]
    public CreamDispenser dispenser;

    /// <summary>
    /// The set of CreamSkins to update.
    /// </summary>
    [Tooltip("The set of CreamSkins to update.")]
    [HideInInspector]
    public List<CreamSkin> creamSkins = new List<CreamSkin>();

    // Start is called before the first frame update
    void Start()
    {
        // This reset runs at Start. Any skins that the dispenser added earlier would be dropped,
        // so init must run after this.
        creamSkins = new List<CreamSkin>();
    }

    // Update is called once per frame
    void Update()
    {
        int strandIndex = 0;
        // For each skin...
        foreach (var skin in creamSkins) {
            if(skin) {
                // Update it to use the correct strand.
                List<Vector3> vertices = dispenser.strands[strandIndex].Particles.ConvertAll(go => go.GetComponent<Transform>().position);
                skin.particles = vertices;
            }
            strandIndex++;
        }
    }
}
