/*
 * Loops a shine sweep: it snaps shineT to -offset on local X, slides to +offset over speed seconds
 * after a random delay, and repeats.
 */
using DG.Tweening;
using UnityEngine;

public class shine : MonoBehaviour
{
    public Transform shineT;
    public float offset;
    public float speed;
    public float minDelay;
    public float maxDelay;

    void Start()
    {
        animate();
    }

    void animate()
    {
        shineT.DOLocalMoveX(-offset, 0);
        shineT.DOLocalMoveX(offset, speed).SetDelay(Random.Range(minDelay, maxDelay)).SetEase(Ease.Linear).OnComplete(delegate ()
        {
            animate();
        });
    }
}
