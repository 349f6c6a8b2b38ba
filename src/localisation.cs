/*
 * Copies the Inspector string into the attached TextMeshProUGUI once, at Start.
 */
using UnityEngine;
using TMPro;
public class localisation : MonoBehaviour
{
    public string localisedText;
    void Start()
    {        
        GetComponent<TextMeshProUGUI>().text = localisedText;
    }
}
