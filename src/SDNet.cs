using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game's HTTP client for its backend (setting ServerUrl). Each reply goes to the caller's
/// OnNetResult: OK with the text and bytes on success, Error with the server's text (or the
/// transport error when there is none) otherwise.
/// </summary>
public class SDNet : MonoBehaviour
{
	/// <summary>
	/// The client version; the server's /version reply must equal it.
	/// </summary>
	public static string VER = "1.0";

	public enum ReturnCode { OK, Error }

	public delegate void OnNetResult(ReturnCode code, string result, byte[] bytes);

	private static SDNet instance;

	public static SDNet Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject go = new GameObject("SDNet");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<SDNet>();
			}
			return instance;
		}
	}

	private int requests = 0;

	/// <summary>
	/// True while a request is in flight.
	/// </summary>
	public bool IsBusy
	{
		get { return requests > 0; }
	}

	public IEnumerator VersionCheck(OnNetResult cb)
	{
		return Request(PlayerPrefsWrapper.GetString("ServerUrl") + "/version", cb, null);
	}

	public IEnumerator Register(OnNetResult cb, string email, string password, string name)
	{
		WWWForm form = new WWWForm();
		form.AddField("email", email);
		form.AddField("password", password);
		form.AddField("name", name);
		return Request(PlayerPrefsWrapper.GetString("ServerUrl") + "/register", cb, form);
	}

	public IEnumerator RecoverPW(OnNetResult cb, string email)
	{
		WWWForm form = new WWWForm();
		form.AddField("email", email);
		return Request(PlayerPrefsWrapper.GetString("ServerUrl") + "/recoverpw", cb, form);
	}

	/// <summary>
	/// Starts the request itself: a GET when fields and files are both null, else a POST of the
	/// fields with each file as a part named after its key.
	/// </summary>
	public void NormalRequest(string url, OnNetResult cb, Dictionary<string, string> fields, Dictionary<string, byte[]> files)
	{
		WWWForm form = null;
		if(fields != null || files != null)
		{
			form = new WWWForm();
			if(fields != null)
				foreach(KeyValuePair<string, string> field in fields)
					form.AddField(field.Key, field.Value);
			if(files != null)
				foreach(KeyValuePair<string, byte[]> file in files)
					form.AddBinaryData(file.Key, file.Value, file.Key);
		}
		StartCoroutine(Request(url, cb, form));
	}

	private IEnumerator Request(string url, OnNetResult cb, WWWForm form)
	{
		requests++;
		WWW www = form == null ? new WWW(url) : new WWW(url, form);
		yield return www;
		requests--;
		if(cb == null)
			yield break;
		if(www.error == null)
			cb(ReturnCode.OK, www.text, www.bytes);
		else
			cb(ReturnCode.Error, www.text != string.Empty ? www.text : www.error, null);
	}
}
