/*
 * Opens the platform's handler for a mail draft or a share page with prefilled text, by building
 * an escaped URL and passing it to Application.OpenURL.
 */
using UnityEngine;

public static class SchemeUtil
{
    // メールアプリで本文作成
    public static void Mail(string subject, string body)
    {
        // EscapeURL writes spaces as + and encodes real plus signs as %2B; a mailto URL does not
        // read + as a space, so each remaining + becomes %20.
        Application.OpenURL("mailto:?subject=" + WWW.EscapeURL(subject).Replace("+", "%20") + "&body=" + WWW.EscapeURL(body).Replace("+", "%20"));
    }

    // Twitterアプリで編集中ツイート作成
    public static void Twitter(string text)
    {
        Application.OpenURL("https://twitter.com/intent/tweet?text=" + WWW.EscapeURL(text));
    }

    //Facebookで編集中投稿作成
    public static void Facebook(string text)
    {
        Application.OpenURL("https://www.facebook.com/dialog/feed?" +
                       "redirect_uri=https://www.facebook.com&description=" +
                       WWW.EscapeURL(text)
        );
    }

    //LINE
    public static void Line(string text)
    {
        string url = "http://line.me/R/msg/text/?" + WWW.EscapeURL(text);
        Application.OpenURL(url);
    }

}
