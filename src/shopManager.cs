using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Obdatec;
using Wb.Extend;

public class shopManager : MonoBehaviour
{
    List<int> lockedCones = new List<int>();
    public Button costBtn;
    public TextMeshProUGUI costLabel;
    public TextMeshProUGUI[] tierLabel;
    public Color[] tierColors;
    public string[] tierNames;
    public string[] tierNamesChinese;
    public Transform[] items;
    public ScrollSnapRect scrollScript;
    public Image unlockFx;
    public Transform unlockConfettiFx;
    public Transform container;
    int tierCost;
    gameManager gameManagerScript;

    bool isChinese;

    void Start()
    {
        #if CHINA
        isChinese = true;        
        #else
        isChinese = false;
        #endif
        gameManagerScript = GameObject.FindWithTag("manager").GetComponent<gameManager>();
        scrollScript.init();
        scrollScript.SetPage(gameManagerScript.equippedCone / 9);

        // setup shop
        setupShop();
        // update shop
        updateShop();
    }

    void setupShop()
    {
        List<int> purchasedList = ES2.Exists("unlockedCones") ? ES2.LoadList<int>("unlockedCones") : new List<int>();
        for (int i = 0; i < purchasedList.Count; i++)
        {
            items[purchasedList[i]].GetChild(1).gameObject.SetActive(false);
            if (gameManagerScript.equippedCone == purchasedList[i])
            {
                items[purchasedList[i]].GetChild(2).gameObject.SetActive(true);
            }
            items[purchasedList[i]].GetChild(3).gameObject.SetActive(true);
        }
    }

    public void updateShop()
    {
        int page = scrollScript._currentPage;
        lockedCones.Clear();
        List<int> purchasedList = ES2.Exists("unlockedCones") ? ES2.LoadList<int>("unlockedCones") : new List<int>();
        for (int i = page * 9; i < ((page + 1) * 9); i++)
        {
            if (!purchasedList.Contains(i))
            {
                lockedCones.Add(i);
            }
        }
        // tier label
        for (var m = 0; m < 2; m++)
        {
            if (m == 1)
            {
                tierLabel[m].color = tierColors[page];
            }
            tierLabel[m].text = isChinese ? tierNamesChinese[page] : tierNames[page];
        }
        if (lockedCones.Count > 0)
        {
            switch (page)
            {
                case 0:
                    tierCost = 100;
                    break;
                case 1:
                    tierCost = 150;
                    break;
                case 2:
                    tierCost = 200;
                    break;
                case 3:
                    tierCost = 250;
                    break;
            }

            costLabel.text = "" + tierCost;

            if (gameManagerScript.gem < tierCost)
            {
                costBtn.interactable = false;
            }
            else
            {
                costBtn.interactable = true;
            }

            costBtn.gameObject.SetActive(true);
        }
        else
        {
            costBtn.gameObject.SetActive(false);
        }
    }

    public void unlockCone()
    {
        iOSHapticController.instance.TriggerImpactLight();
        // disable btn
        gameManagerScript.addGem(-tierCost);
        costBtn.interactable = false;
        int page = scrollScript._currentPage;
        // get id
        System.Random rnd = new System.Random();
        List<int> sortedList = lockedCones.OrderBy(x => rnd.Next()).ToList();
        int prize = sortedList[sortedList.Count - 1];
        // save
        List<int> purchasedList = ES2.Exists("unlockedCones") ? ES2.LoadList<int>("unlockedCones") : new List<int>();
        purchasedList.Add(prize);
        ES2.Save<int>(purchasedList, "unlockedCones");
        Sequence s = DOTween.Sequence();
        s.Join(unlockFx.transform.DOMove(items[sortedList[0]].position, 0));
        s.Append(unlockFx.DOFade(1f, 0));
        for (var i = 0; i < sortedList.Count; i++)
        {
            s.Append(unlockFx.transform.DOMove(items[sortedList[i]].position, 0).SetDelay(0.1f));
        }
        s.SetLoops(sortedList.Count < 5 ? 2 : 1);
        s.OnComplete(delegate ()
        {
            iOSHapticController.instance.TriggerNotificationSuccess();
            unlockFx.DOFade(0f, 0.2f);
            ES2.Save<int>(prize, "equippedCone");
            items[prize].GetChild(1).gameObject.SetActive(false);
            foreach (var item in items)
            {
                item.GetChild(2).gameObject.SetActive(false);
            }
            items[prize].GetChild(2).gameObject.SetActive(true);
            items[prize].GetChild(3).gameObject.SetActive(true);
            unlockConfettiFx.position = items[prize].position;
            unlockConfettiFx.gameObject.SetActive(true);

            updateShop();
        });
    }

    public void equipCone(int id)
    {
        if (!items[id].GetChild(1).gameObject.activeSelf)
        {
            iOSHapticController.instance.TriggerImpactMedium();
            ES2.Save<int>(id, "equippedCone");
            // reset all
            foreach (var item in items)
            {
                item.GetChild(2).gameObject.SetActive(false);
            }
            items[id].GetChild(2).gameObject.SetActive(true);
        }
    }
}
