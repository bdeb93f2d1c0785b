// Stand-in for the UniWebView component (its enums are in src/UniWebView.cs): no page is rendered; Load, Show and Hide log the call.
using UnityEngine;

public struct UniWebViewMessage
{
    public string path { get; }
}

public class UniWebView : MonoBehaviour
{
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

    public event ReceivedMessageDelegate OnReceivedMessage;

    public string url { get; set; }
    public bool openLinksInExternalBrowser { get; set; }
    public bool toolBarShow { get; set; }
    public bool autoShowWhenLoadComplete { get; set; }

    public void Load()
    {
        Debug.Log("[UniWebView stand-in] Load " + url);
        if (autoShowWhenLoadComplete)
        {
            Show();
        }
    }

    public void Show() => Debug.Log("[UniWebView stand-in] Show");

    public void Hide() => Debug.Log("[UniWebView stand-in] Hide");
}
