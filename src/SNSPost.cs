/*
 * Opens Twitter or LINE share pages in the browser, URL-escaping the given text into the query
 * string.
 */
using UnityEngine;

public class SNSPost : MonoBehaviour {

	public SNSPost(){
	}

	//Twitter 開く
	public void PostTwitter(string Text)
	{
		Debug.Log("==SKD PostTwitter Text=" + Text);
		// The hashtag is appended before escaping.
		Application.OpenURL("http://twitter.com/intent/tweet?text="+ WWW.EscapeURL(Text + " #hashtag"));
	}

	//Line開く
	public void PostLine(string Text)
	{
		Debug.Log("==SKD PostLine Text=" + Text);
		Application.OpenURL("http://line.naver.jp/R/msg/text/?" + WWW.EscapeURL(Text, System.Text.Encoding.UTF8));
	}

}
