/*
 * Shows one promoted item from XyxManager's list for pushKey as an image or an mp4 video,
 * downloading its icon once and caching it under persistentDataPath. Start creates the cache
 * folders and calls OnClick to show the first item. Each later OnClick reports a click on the
 * current item, hands its index back and fetches the next enabled index. bindObj is shrunk to zero
 * scale while an item loads, then restored to the scale saved in Awake once it is ready, when an
 * exposure is reported.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Obdatec;
using Obdatec.Extend;
using System.IO;
using System;

public class PushItem : MonoBehaviour
{
    public string pushKey = "adlist";
    private delegate void HandleFinishDownload(WWW www);
    private int dataIndex = -1;
    private Vector3 showScaleV3 = Vector3.one;
    public GameObject bindObj;
    private VideoPlayer videoPlayer;
    private RawImage rawImage;
    private XYXItem xyxItem;

    public string videoCachePath
    {
        get { return Application.persistentDataPath + "/VideoCache/"; }
    }

    public string imageCachePath
    {
        get { return Application.persistentDataPath + "/ImageCache/"; }
    }

    void Awake()
    {
        Debug.Log("aaaAwake");
        showScaleV3 = bindObj.transform.localScale;
    }

    void Start()
    {
        Debug.Log("aaaStart");
        videoPlayer = GetComponent<VideoPlayer>();
        rawImage = GetComponent<RawImage>();
        Debug.Log("aaaStart1111");

        if (!Directory.Exists(videoCachePath))
            Directory.CreateDirectory(videoCachePath);

        if (!Directory.Exists(imageCachePath))
            Directory.CreateDirectory(imageCachePath);
        Debug.Log("aaaStart22222222");
        OnClick();
    }

    private bool IsVideoLink(string url)
    {
        Debug.Log("aaaIsVideoLink");
        // Only URLs ending in mp4 count as video: ".../a.mp4" does, while ".../a.mp4?v=2" doesn't
        // and is treated as an image.
        if (url.EndsWith("mp4"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// finishFun runs only when the request has no error, and www is disposed right after, so the
    /// callback must take its bytes and texture before returning. On error, bindObj stays at zero
    /// scale.
    /// </summary>
    IEnumerator DownLoad(string url, HandleFinishDownload finishFun)
    {
        Debug.Log("aaaDownLoad");
        WWW www = new WWW(url);
        yield return www;
        if (finishFun != null && www.error == null)
        {
            finishFun(www);
        }
        else
        {
            Debug.Log("www error  =>   " + www.error);
        }
        www.Dispose();
    }

    string SaveImageCache(string url, byte[] data)
    {
        // File names come from the URL's string hash, the same expression OnClick uses to look the
        // file up, so the two must stay in step.
        string fileName = imageCachePath + url.GetHashCode() + ".png";
        File.WriteAllBytes(fileName, data);
        return fileName;
    }

    string SaveVideoCache(string url, byte[] data)
    {
        string fileName = videoCachePath + url.GetHashCode() + ".mp4";
        File.WriteAllBytes(fileName, data);
        return fileName;
    }

    public void OnClick()
    {
        Debug.Log("aaaOnClick1111");
        // An item is already held, so its click is reported and its index returned before the next
        // one is requested. On the first call from Start, dataIndex is -1 and this step is
        // skipped.
        if (dataIndex >= 0)
        {
            handleClick();
            MonoSingleton<XyxManager, XyxBase>.Instance.PushToEnablePushData(dataIndex, pushKey);
        }
        int index = MonoSingleton<XyxManager, XyxBase>.Instance.GetEnablePushIndex(pushKey);
        Debug.Log("aaaOnClick2222222");
        // A negative index means nothing is available, so the object is hidden.
        if (index < 0)
        {
            bindObj.SetActive(false);
            return;
        }
        Debug.Log("aaaOnClick3333");
        dataIndex = index;
        xyxItem = MonoSingleton<XyxManager, XyxBase>.Instance.GetPushData(dataIndex, pushKey);
        Debug.Log("aaaOnClick4444");
        bindObj.transform.localScale = Vector3.zero;
        Debug.Log("aaaOnClick5555");
        if (IsVideoLink(xyxItem.icon))
        {
            Debug.Log("aaaOnClic6666");
            string videoFileName = videoCachePath + xyxItem.icon.GetHashCode() + ".mp4";

            if (File.Exists(videoFileName))
            {
                Debug.Log("PushItem OnClick : " + videoFileName);
                videoPlayer.enabled = true;
                // A cached video plays from disk without a download, and Update copies its frames
                // to rawImage.
                videoPlayer.url = videoFileName;
                MonoSingleton<XyxManager, XyxBase>.Instance.Exposure(xyxItem.adShowUrl, xyxItem.icon);
                bindObj.transform.localScale = showScaleV3;
                return;
            }
        }
        else
        {
            Debug.Log("aaaOnClick77777");
            string imageFileName = imageCachePath + xyxItem.icon.GetHashCode() + ".png";

            if (File.Exists(imageFileName))
            {
                Debug.Log("PushItem OnClick : " + imageFileName);
                // A cached image still goes through DownLoad, using a file URL so that WWW decodes
                // it into a texture.
                StartCoroutine(DownLoad("file:///" + imageFileName, delegate (WWW w)
                {
                    rawImage.texture = w.texture;
                    videoPlayer.enabled = false;
                    MonoSingleton<XyxManager, XyxBase>.Instance.Exposure(xyxItem.adShowUrl, xyxItem.icon);
                    bindObj.transform.localScale = showScaleV3;
                }));
                return;
            }
        }
        // Reached on a cache miss of either kind. The download is saved, so the next showing of
        // this URL finds it on disk.
        StartCoroutine(DownLoad(xyxItem.icon, delegate (WWW w)
        {
            Debug.Log("PushItem OnClick22 : " + xyxItem.icon);
            if (IsVideoLink(xyxItem.icon))
            {
                videoPlayer.url = SaveVideoCache(xyxItem.icon, w.bytes);
                videoPlayer.enabled = true;
            }
            else
            {
                rawImage.texture = w.texture;
                videoPlayer.enabled = false;
                SaveImageCache(xyxItem.icon, w.bytes);
            }
            MonoSingleton<XyxManager, XyxBase>.Instance.Exposure(xyxItem.adShowUrl, xyxItem.icon);
            bindObj.transform.localScale = showScaleV3;
        }));
    }

    private void handleClick()
    {
        Debug.Log("handleClick : " + dataIndex);
        MonoSingleton<XyxManager, XyxBase>.Instance.handleClick(xyxItem);
    }

    void Update()
    {
        if (videoPlayer.enabled && videoPlayer.texture != null)
        {
            rawImage.texture = videoPlayer.texture;
            return;
        }
    }

    void OnDestroy()
    {
        // Instance is tested before use. OnApplicationQuit sets dataIndex to -1, so quitting skips
        // the hand-back.
        if (dataIndex >= 0 && MonoSingleton<XyxManager, XyxBase>.Instance)
        {
            MonoSingleton<XyxManager, XyxBase>.Instance.PushToEnablePushData(dataIndex, pushKey);
        }
    }

    void OnApplicationQuit()
    {
        dataIndex = -1;
    }
}
