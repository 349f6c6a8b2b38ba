/*
 * On every enable, sets its Image to a random sprite from emojis.
 */
using UnityEngine;
using UnityEngine.UI;

public class randomEmoji : MonoBehaviour
{
    public Sprite[] emojis;
    Image img;
    void OnEnable()
    {
        img = GetComponent<Image>();
        img.sprite = emojis[Random.Range(0, emojis.Length)];
    }
}
