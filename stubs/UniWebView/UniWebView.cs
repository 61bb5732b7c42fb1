// Stand-in for the UniWebView plug-in's UniWebView (v2 API): a web view component that loads
// nothing. Load remembers the url as currentUrl and reports the load as complete on the next frame,
// so the app's load flow goes on; messages from pages never arrive (there are no pages).

using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

    private string m_PendingUrl;

    public event LoadCompleteDelegate OnLoadComplete;

    public event ReceivedMessageDelegate OnReceivedMessage;

    public UniWebViewEdgeInsets insets { get; set; } = new UniWebViewEdgeInsets(0, 0, 0, 0);

    public float alpha { get; set; } = 1f;

    public bool backButtonEnable { get; set; } = true;

    public bool zoomEnable { get; set; }

    /// <summary>The url last passed to Load.</summary>
    public string currentUrl { get; private set; }

    /// <summary>
    /// Remembers the url; OnLoadComplete reports it as loaded on the next frame.
    /// </summary>
    public void Load(string url)
    {
        currentUrl = url;
        m_PendingUrl = url;
    }

    /// <summary>
    /// Cancels a load not yet reported.
    /// </summary>
    public void Stop()
    {
        m_PendingUrl = null;
    }

    public void Show()
    {
    }

    public void Hide()
    {
    }

    public void AddJavaScript(string javaScript)
    {
    }

    public void EvaluatingJavaScript(string javaScript)
    {
    }

    public void SetShowSpinnerWhenLoading(bool show)
    {
    }

    public void ShowToolBar(bool animate)
    {
    }

    private void Update()
    {
        if (m_PendingUrl == null)
        {
            return;
        }
        m_PendingUrl = null;
        if (OnLoadComplete != null)
        {
            OnLoadComplete(this, true, null);
        }
    }
}
