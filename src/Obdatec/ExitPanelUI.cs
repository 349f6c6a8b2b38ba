using UnityEngine;
using UnityEngine.UI;

namespace Wb.Extend
{
    /// <summary>
    /// The game's own exit dialog (the ExitPanel resource). The static flags keep one dialog at a
    /// time: isExistExitPanel for this panel, isGameExit and isExistExit for the channel's dialog.
    /// </summary>
    public class ExitPanelUI : MonoBehaviour
    {
        public static bool isGameExit;
        public static bool isExistExit;
        public static bool isExistExitPanel;

        void Awake()
        {
            transform.Find("exitBtn").GetComponent<Button>().onClick.AddListener(exitGame);
            transform.Find("cancelBtn").GetComponent<Button>().onClick.AddListener(cancel);
        }

        public void exitGame()
        {
            Application.Quit();
        }

        public void cancel()
        {
            isExistExitPanel = false;
            Destroy(gameObject);
        }

        void OnDestroy()
        {
            isExistExitPanel = false;
        }
    }
}
