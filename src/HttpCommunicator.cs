using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/*
 * 
 * support for http request multi-paart/formdata
 */
class HttpCommunicator{

	// Field names of the Kakao Story REST API: the isstoryuser reply and the photo post's parameters.
	public const string RECEIVED_KEYWORD_ISSTORYUSER = "isStoryUser";
	public const string SEND_KEYWORD_IMAGEURLLIST = "image_url_list";
	public const string SEND_KEYWORD_CONTENT = "content";

	private HttpCommunicator(){

	}

	private static HttpCommunicator instance = null;
	public static HttpCommunicator getInstance(){
		if (instance == null) {
			instance = new HttpCommunicator ();
		}
		return instance;
	}

	public delegate void resultHandler(string result);

	/// <summary>
	/// param is enumerated without a null check here, unlike in sendPostRequestWithHeader.
	/// </summary>
	public IEnumerator sendPostRequest(string url , Dictionary<string,string> param , resultHandler result){
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string,string> post_arg in param)
		{
			form.AddField(post_arg.Key, post_arg.Value);
		}

		WWW www = new WWW(url, form);
		yield return www;
		if (!String.IsNullOrEmpty(www.error)) {
			result (null);
		}else{
			result (www.text);
		}
	}

	public IEnumerator sendPostRequestWithHeader(string url , Dictionary<string,string> headers , Dictionary<string,string> param, resultHandler result){
		WWWForm form = new WWWForm();
		if (param != null) {
			foreach (KeyValuePair<string, string> post_arg in param) {
				form.AddField (post_arg.Key, post_arg.Value);
			}
		}
		// form.headers supplies the Content-Type for the encoded body. Caller headers are added
		// with Dictionary.Add, so a key that is already present throws ArgumentException.
		Dictionary<string, string> fullHeaders = form.headers;
		if (headers != null) {
			foreach (KeyValuePair<string, string> header in headers) {
				fullHeaders.Add (header.Key, header.Value);
			}
		}

		byte[] rawData = form.data;
		WWW www = new WWW (url, rawData, fullHeaders);
		yield return www;
		if (!String.IsNullOrEmpty (www.error)) {
			result (null);
		} else {
			result (www.text);
		}
	}

	public IEnumerator sendGetRequest(string url , resultHandler result , Dictionary<string,string>  headers = null){
		WWW www ;
		if (headers != null) {
			// With null post data, the request stays a GET even though headers are passed.
			www = new WWW (url, null, headers);
		} else {
			www = new WWW (url);
		}

		yield return www;
		if ( ! String.IsNullOrEmpty(www.error) ) {
			result (null);
		} else {
			result (www.text);
		}
	}

	public IEnumerator UploadPNG(string url , Dictionary<string,string> headers , Texture2D tex , resultHandler result) {
		byte[] bytes = tex.EncodeToPNG();

		WWWForm form = new WWWForm();
		// The field name and file name are fixed. EncodeToPNG needs a readable texture, such as
		// the one GetScreenShot produces.
		form.AddBinaryData("file[0]", bytes, "screenShot.png", "image/png");
		Dictionary<string, string> fullHeaders = form.headers;
		if (headers != null) {
			foreach (KeyValuePair<string, string> header in headers) {
				fullHeaders.Add (header.Key, header.Value);
			}
		}

		byte[] rawData = form.data;
		WWW www = new WWW (url, rawData, fullHeaders);
		yield return www;
		if (!String.IsNullOrEmpty(www.error)) {
			result (null);
		} else {
			result (www.text);
		}
	}
}
