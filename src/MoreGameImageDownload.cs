/*
 * Downloads one icon and decodes it into the given cell's texture. It saves the raw bytes for
 * later local loading, hands the cell to the callback and destroys its GameObject.
 */
using UnityEngine;
using System;

public class MoreGameImageDownload : MonoBehaviour
{
	private WWW www;
	private Boolean pending;
	private String dstImagePath;
	private AppItemCell dstAppCell;
	private WebDownloadCallback callback;

	public void StartDownload(String url, String imagePath, WebDownloadCallback call, AppItemCell cell)
	{
		www = new WWW(url);
		dstImagePath = imagePath;
		callback = call;
		dstAppCell = cell;
		pending = true;
	}

	void Update()
	{
		if (pending && www.isDone) {

			// A failed download is neither saved nor listed; the next launch tries it again.
			if (!string.IsNullOrEmpty(www.error)) {
				pending = false;
				DestroyObject(this.gameObject);
				return;
			}

			Debug.LogFormat("--download {0} completed!", dstImagePath);

			if (dstAppCell != null) {
				// The 4x4 size is a placeholder; LoadImageIntoTexture resizes the texture to the
				// downloaded image.
				dstAppCell.icon = new Texture2D(4, 4, TextureFormat.DXT1, false);
				www.LoadImageIntoTexture(dstAppCell.icon); //如果是Texture2D这样写就可以了
			}

			// Saved under the same name ConfigDownload checks, so the next launch loads the icon
			// from disk.
			WebDataSave.SaveBytes(dstImagePath, www.bytes);

			if (callback != null){
				callback(dstAppCell);
			}

			pending = false;
			DestroyObject(this.gameObject);
		}
	}
}
