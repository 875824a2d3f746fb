/*
 * Performs one HTTP request through BestHTTP as a coroutine and reports the outcome as a WWWReturn
 * passed to an optional callback. WWW hands WWWCR to NORVIRIX.CoroutineManager.StartCR. WWWCR
 * picks GET or POST, sends the request and waits frame by frame for the completion callback. It
 * then fills in the status, the headers and the body, as text or texture according to LoadMode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using BestHTTP;

public static class WWWWrapper {
    static WWWWrapper() {
        // Runs once, before the class is first used, so every request made here sees this setting.
        HTTPManager.UseAlternateSSLDefaultValue = true;
    }

    public static Coroutine WWW(string _url,string _post,LoadMode _mode,Action<WWWReturn> _callBack) {
        return NORVIRIX.CoroutineManager.StartCR (WWWCR (_url, _post, _mode, _callBack));
    }
    private static IEnumerator WWWCR(string _url,string _post,LoadMode _mode,Action<WWWReturn> _callBack) {
		Debug.Log ("<color=lightblue>HTTP Access " + _mode.ToString () + ":" + _url + "</color>");
        var ret = new WWWReturn();

        HTTPMethods method;
        // A non-null _post makes the request a POST that carries it as the form field data; null
        // means GET.
        if (_post != null) method = HTTPMethods.Post;
        else method = HTTPMethods.Get;
        Uri uri = new Uri(_url);

		bool requestFinished = false;
		HTTPResponse response = null;
		HTTPRequest request = new HTTPRequest(uri, method,(HTTPRequest _req,HTTPResponse _res)=>
			{
				requestFinished = true;
				response = _res;
			});
		if( _post != null ) request.AddField ("data", _post);
		request.Send ();

		// The completion callback sets the flag; yielding null waits one frame between checks.
		while (requestFinished == false) {
			yield return null;
		}
		// A missing response is reported as status 400 with a fixed error text and no headers.
		if (response == null) {
			ret = new WWWReturn ();
			ret.error = "WWW Unknown Error...";
			ret.statusCode = 400;
			if(_callBack != null) _callBack(ret);
			yield break;
		}
		// A failed response still gets its status code and headers; only the body is left unset.
		if (response.IsSuccess == false) {
			ret.error = response.Message;
            Debug.LogWarning ("WWW Error:" + response.Message);
		}
		ret.statusCode = response.StatusCode;
		ret.headers = response.Headers.ToDictionary(_kvp=>_kvp.Key,_kvp=>{
			var msg = string.Empty;
			// Each header value is followed by a newline, so values a and b join into a, newline,
			// b, newline.
			foreach( var format in _kvp.Value) msg += format + "\n";
			return msg; 
		});

		if (response.IsSuccess == true) {
			switch (_mode) {
				case LoadMode.Texture:
					var tex2D = response.DataAsTexture2D;
                    ret.nonReadableTexture = tex2D;
                    break;
                case LoadMode.Text:
                    ret.bodyText = response.DataAsText;
                    break;
            }
        }
        if(_callBack != null) _callBack(ret);
    }
    private static void LogAllHeaders(Dictionary<string,string> _headers) {
        var msg = "headers:\n";
        foreach (var kvp in _headers) {
            msg += kvp.Key + "::" + kvp.Value + "\n";
        }
        Debug.Log(msg);
    }
    public enum LoadMode {
        Text,
        Texture,
    }
    public class WWWReturn {
        public string error;
        public int statusCode;
        public Dictionary<string, string> headers;
        public string bodyText;
        public Texture2D nonReadableTexture;
    }
}
