/*
 * Stores Inspector references to a toggle object and a play button with its colors.
 */
using UnityEngine;
using static Obdatec.AppsPrivacyHelper;
using UnityEngine.UI;

public class gdpr : MonoBehaviour
{
	public GameObject toggle;
	public Button playBtn;
	public Color[] playBtnColor;	
	gameManager gameManagerScript;

	bool canDeactivatePlayBtn;

}
