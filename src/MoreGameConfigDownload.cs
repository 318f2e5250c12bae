using UnityEngine;
using System;

public class MoreGameConfigDownload : MonoBehaviour
{
	private WWW www;
	private Boolean pending;
	private String dstImagePath;
	private WebDownloadCallback callback;

	public void StartDownload(String url, String imagePath, WebDownloadCallback call)
	{
		www = new WWW(url);
		dstImagePath = imagePath;
		callback = call;
		pending = true;
	}

	void Update()
	{
		if (pending && www.isDone) {

			Debug.LogFormat("--download {0} completed!", dstImagePath);

			if (www.bytes.Length > 0) {
				WebDataSave.SaveTextDate(dstImagePath, www.bytes);

				if (callback != null){
					callback(null);
				}
			}

			pending = false;
			DestroyObject(this.gameObject);
		}
	}


}
