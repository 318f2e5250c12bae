using System;
using UnityEngine;
using UnityEngine.Networking;
public class MoreGameImageLoader : MonoBehaviour {
	WWW download;

	/// <summary>
	/// Keeps Update from reading download before StartLoad assigns it.
	/// </summary>
	bool isLoading;

	AppItemCell item;
	WebDownloadCallback callback;
    /////////////////////////////////////////////////////////
    // Called to download the image
    /////////////////////////////////////////////////////////
    public void StartLoad(String url, WebDownloadCallback onLoaded, AppItemCell gameItem)
    {
        // Start a download of the given URL
        download = new WWW(url);
        callback = onLoaded;
        item = gameItem;
        isLoading = true;
    }

    /////////////////////////////////////////////////////////
    // Called to test for end of download
    /////////////////////////////////////////////////////////
    void Update()
    {
        // Wait until the download is done
        if (isLoading && download.isDone)
        {
            // create a texture to receive
            item.icon = new Texture2D(4, 4, TextureFormat.DXT1, false);
            // LoadImageIntoTexture resizes the 4x4 placeholder to the dimensions of the downloaded
            // image.
            download.LoadImageIntoTexture(item.icon);

            // callback to the source
            if (callback != null)
                callback(item);

            // finished with this object
            isLoading = false;
            // Destroys the whole GameObject, not just this component, so each loader needs its own
            // object.
            UnityEngine.Object.DestroyObject(this.gameObject);
        }
    }
}
