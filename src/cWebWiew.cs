/*
 * Shows a web view over the screen area of RectTarget, where the platform allows it, and injects a
 * small JavaScript bridge. The bridge sends messages back to the callback registered in Start.
 * showWebview loads the page, and then sets margins so the view matches the rect. updateWebview
 * applies those margins again, and hideWebview blanks and hides the view. The last instance to run
 * Awake is the one stored in the static field.
 */
using UnityEngine;

public class cWebWiew : MonoBehaviour
{
    public static cWebWiew instance;
    public WebViewObject webViewObject = null;
    public RectTransform RectTarget;

    public bool isVisible = false;
    private Rect goRect;

    private YoutubeVideo Utube;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Utube = gameObject.AddComponent<YoutubeVideo>();
        // Init must run before the other webViewObject calls; messages sent through the injected
        // Unity.call arrive here and are logged.
        webViewObject.Init((string msg) =>
        {
            Debug.Log(string.Format("CallFromJS[{0}]", msg));
        });
    }

    public void abrirUtube(string url)
    {
        // Only the text after the last '=' in the URL is passed to LoadVideo.
        string[] opciones = url.Split('=');
        webViewObject.Toast("loading...");
        StartCoroutine(Utube.LoadVideo(opciones[opciones.Length - 1]));
    }

    public void showWebview(string Url)
    {
        print("Webview: " + Url);
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                if (!Url.Contains("://"))
                {
                    Url = "http://" + Url;
                }
                webViewObject.LoadURL(Url);
                // This script defines window.Unity.call on page load; call loads a unity: URL in a
                // short-lived iframe, which carries the message back to the native side.
                webViewObject.EvaluateJS(
                     "window.addEventListener('load', function() {"
                     + "\twindow.Unity = {"
                     + "\t\tcall:function(msg) {"
                     + "\t\t\tvar iframe = document.createElement('IFRAME');"
                     + "\t\t\tiframe.setAttribute('src', 'unity:' + msg);"
                     + "\t\t\tdocument.documentElement.appendChild(iframe);"
                     + "\t\t\tiframe.parentNode.removeChild(iframe);"
                     + "\t\t\tiframe = null;"
                     + "\t\t}"
                     + "\t}}, false);");
                // Every click on the page sends "clicked" through that bridge.
                webViewObject.EvaluateJS(
                     "window.addEventListener('load', function() {"
                     + "\twindow.addEventListener('click', function() {"
                     + "\t\tUnity.call('clicked');"
                     + "\t}, false);"
                     + "}, false);");
                break;
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
                webViewObject.LoadURL(Url);
                // In the web player builds, messages go through the parent page's
                // unityWebView.sendMessage instead of an iframe.
                webViewObject.EvaluateJS(
                     "parent.$(function() {"
                     + "\twindow.Unity = {"
                     + "\t\tcall:function(msg) {"
                     + "\t\t\tparent.unityWebView.sendMessage('WebViewObject', msg)"
                     + "\t\t}"
                     + "\t};"
                     + "\tparent.$(window).click(function() {"
                     + "\t\twindow.Unity.call('clicked');"
                     + "\t});" +
                        "});");
                break;
            case RuntimePlatform.WindowsEditor:
                // The Windows editor opens the page in the external browser instead.
                Application.OpenURL(Url);
                break;
        }

        // Platforms not listed load nothing, yet the margins and visibility below are still
        // applied. On a 1080x1920 screen, a rect at x 40, y 200 with size 1000x1500 gives left 40,
        // top 200, right 40 and bottom 220.
        goRect = RectUtil.GetScreenRect(RectTarget);
        int _left = (int)goRect.x;
        int _top = (int)goRect.y;
        int _bottom = Screen.height - (_top + (int)goRect.height);
        int _right = Screen.width - (_left + (int)goRect.width);

        if (webViewObject != null)
        {
            webViewObject.SetMargins(_left, _top, _right, _bottom);
            webViewObject.SetVisibility(true);
            isVisible = true;

            webViewObject.SetTransparent();

            webViewObject.Toast(languages.getTextByID("loading"));
        }
    }

    public void hideWebview()
    {
        if (webViewObject != null)
        {
            // The page is swapped for a blank one before hiding, so its content does not stay
            // loaded.
            webViewObject.LoadURL("about:blank");
            webViewObject.SetVisibility(false);
            isVisible = false;
        }

    }

    /// <summary>
    /// Gives the web view the current screen area of RectTarget again, so it follows the rect after
    /// it moves or resizes.
    /// </summary>
    public void updateWebview()
    {
        if (RectTarget != null)
        {
            goRect = RectUtil.GetScreenRect(RectTarget);
            int _left = (int)goRect.x;
            int _top = (int)goRect.y;
            int _bottom = Screen.height - (_top + (int)goRect.height);
            int _right = Screen.width - (_left + (int)goRect.width);

            if (webViewObject != null)
            {
                webViewObject.SetMargins(_left, _top, _right, _bottom);
            }
        }
    }

    public void showToast(string toastmessage)
    {
        webViewObject.Toast(toastmessage);
    }
}
