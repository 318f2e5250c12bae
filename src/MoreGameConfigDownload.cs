/*
 * One-shot downloader: StartDownload begins the request and Update polls it each frame. When it
 * finishes, a non-empty result is saved and the callback called with null, then the component
 * destroys its own GameObject.
 */
using UnityEngine;
using System;

public class MoreGameConfigDownload : MonoBehaviour
{
	private WWW www;
	private Boolean pending;
	private String dstFilePath;
	private WebDownloadCallback callback;

	public void StartDownload(String url, String filePath, WebDownloadCallback call)
	{
		www = new WWW(url);
		dstFilePath = filePath;
		callback = call;
		pending = true;
	}

	void Update()
	{
		if (pending && www.isDone) {

			Debug.LogFormat("--download {0} completed!", dstFilePath);

			// An empty response is neither saved nor reported, so the callback never runs.
			if (www.bytes.Length > 0) {
				WebDataSave.SaveTextDate(dstFilePath, www.bytes);

				if (callback != null){
					callback(null);
				}
			}

			pending = false;
			DestroyObject(this.gameObject);
		}
	}


}
