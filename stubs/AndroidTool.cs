// Stand-in for the store's ad and services bridge: no ads, store or web pages here. Each call says on
// the console what it would show; a rewarded video ends at once, as a watched one does; exit quits.
using System;
using UnityEngine;

public enum AndroidToolEnum
{
    VideoClick
}

public class AndroidTool
{
    public static AndroidTool single = new AndroidTool();

    public void IniVersion() => Debug.Log("AndroidTool: store bridge set up");

    // The bridge shows the store buttons that its store allows: here all three.
    public void UpdateVersion(GameObject connect, GameObject more, GameObject privacy)
    {
        Debug.Log("AndroidTool: contact, more games and privacy buttons handed over");
        connect.SetActive(true);
        more.SetActive(true);
        privacy.SetActive(true);
    }

    public void Ad2Func() => Debug.Log("AndroidTool: interstitial ad");

    public void CallAdEvent(AndroidToolEnum adEvent, Action onFinished)
    {
        Debug.Log("AndroidTool: rewarded video " + adEvent + " played");
        onFinished();
    }

    public void ExitCallBack()
    {
        Debug.Log("AndroidTool: exit");
        Application.Quit();
    }

    public void MoreGame() => Debug.Log("AndroidTool: more games page");
    public void Yinsi() => Debug.Log("AndroidTool: privacy policy page");
    public void KeFu() => Debug.Log("AndroidTool: customer service page");
}
