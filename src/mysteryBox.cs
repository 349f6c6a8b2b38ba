/*
 * Plays a gem reward burst. spawnGems picks an amount, shows a floating "+N" label, and spawns
 * that many gem objects under parent. Each gem flies out to a random nearby spot, then to
 * destinationT, and credits one gem to the manager found by the "manager" tag when it arrives. The
 * amount is remembered, so calling it again repeats the same reward.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class mysteryBox : MonoBehaviour
{
    public int minGems;
    public int maxGems;

    public Transform gemPrefab;
    public Transform amountPrefab;

    public Transform destinationT;
    public Transform parent;

    gameManager gameManagerScript;
    /// <summary>
    /// -1 means no amount has been chosen yet; after the first call the same amount is reused.
    /// </summary>
    int reward = -1;

    public void spawnGems()
    {
        iOSHapticController.instance.TriggerNotificationSuccess();
        GetComponent<DOTweenAnimation>().DOKill();
        transform.DOScale(15, 0.2f);
        gameManagerScript = GameObject.FindWithTag("manager").GetComponent<gameManager>();
        // Int Random.Range excludes maxGems, so minGems 3 and maxGems 6 give 3, 4 or 5.
        int gemAmount = reward == -1 ? Random.Range(minGems, maxGems) : reward;
        reward = gemAmount;
        TextMeshProUGUI txt = Instantiate(amountPrefab, new Vector3(0, 250f, 0), Quaternion.identity).GetComponent<TextMeshProUGUI>();
        txt.transform.SetParent(parent);
        txt.transform.localPosition = new Vector3(0, 250f, 0);
        txt.transform.localScale = new Vector3(1, 1, 1);
        txt.text = "+" + gemAmount;

        Sequence s = DOTween.Sequence();
        s.Append(txt.transform.DOLocalMoveY(txt.transform.localPosition.y + 100f, 1f));
        s.Append(txt.DOFade(0f, 1f));
        s.OnComplete(delegate ()
        {
            Destroy(txt.gameObject);
        });

        for (int i = 0; i < gemAmount; i++)
        {
            Transform t = Instantiate(gemPrefab, transform.position, Quaternion.identity, parent);
            t.transform.localPosition = new Vector3(0, 250f, 0);
            t.transform.localScale = new Vector3(1, 1, 1);
            // Scatter point within 200 units of the spawn point on each axis, e.g. x in -200..200
            // and y in 50..450.
            Vector3 dest = new Vector3(Random.Range(t.localPosition.x - 200f, t.localPosition.x + 200f), Random.Range(t.localPosition.y - 200f, t.localPosition.y + 200f), 0);
            Sequence seq = DOTween.Sequence();
            seq.Append(t.DOLocalMove(dest, Random.Range(0.3f, 0.6f)).SetEase(Ease.OutBack));
            seq.Append(t.DOMove(destinationT.position, Random.Range(0.25f, 0.5f)).SetEase(Ease.Linear));
            seq.OnComplete(delegate ()
            {
                gameManagerScript.addGem(1);
                Destroy(t.gameObject);
            });
        }

    }
}
