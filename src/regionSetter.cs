/*
 * Logs the data path at Start; setRegion passes the isChinese flag on to updateApplovinFiles.
 */
using UnityEngine;
using Obdatec;

public class regionSetter : MonoBehaviour
{
    public bool isChinese;

    private readonly char[] defineSeperators = new[] { ';', ',', ' ' };

    void Start()
    {
        print(Application.dataPath);
    }

    void Update()
    {

    }

    /// <summary>
    /// Both branches call the same method and differ only in the flag they pass.
    /// </summary>
    public void setRegion()
    {
        if (isChinese)
        {
            updateApplovinFiles(true);
        }
        else
        {
            updateApplovinFiles(false);
        }
    }

    void updateApplovinFiles(bool isChinese)
    {
    }

}
