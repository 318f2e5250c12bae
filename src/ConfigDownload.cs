/*
 * Builds the promoted-games list. The JSON list is read from local storage, or first downloaded
 * and saved by MoreGameConfigDownload. Each entry then becomes an AppItemCell whose icon is
 * downloaded, or loaded from disk, on its own GameObject. successCallback appends each ready cell
 * to AppItemManager.cells, so list order follows completion order. The static isDone flag makes
 * the build run at most once per run.
 */
using UnityEngine;
using System;
using CalbeTor;

public class ConfigDownload : MonoBehaviour
{
	const String path = "http://203.0.113.10:8080/utilpro/more/";
	const String fileName = "moregame.json";

	public static bool isDone = false;

	void Awake()
	{
		// The cached list is used as it is; otherwise it is downloaded first (on its own object,
		// which the downloader destroys when done).
		if (WebDataSave.FileExists(fileName)) {
			LoadMoreGames(null);
		} else {
			new GameObject("MoreGameConfigDownload").AddComponent<MoreGameConfigDownload>().StartDownload(path + fileName, fileName, LoadMoreGames);
		}
	}

	public static void LoadMoreGames(object arg)
	{
		if (isDone)
		{
			return;
		}

		if (WebDataSave.FileExists(fileName)) {
			
			// ready
			MoreGameInfo[] items = getItems(fileName);

			// Set before the loop so a second call, such as the download callback after a cached
			// load, does nothing; if the file is absent the flag stays false and a later call can
			// retry.
			isDone = true;

			for (int i = 0; i < items.Length; i++) {

				var itemObj = new GameObject();

				//create base data
				AppItemCell data = new AppItemCell();

				if (Common.instance.isChineseLanguge() == 0) {
					data.commentTitle = items[i].titleen;
					data.commentSubTitle = items[i].subtitleen;
				} else {
					data.commentTitle = items[i].titlecn;
					data.commentSubTitle = items[i].subtitlecn;
				}
				data.link = items[i].appid;

				// The imgcn name is used as the icon file for both languages.
				if (!WebDataSave.FileExists(items[i].imgcn)) {
					Debug.LogFormat("{0} not exist local", items[i].imgcn);
					//not save image yet
					var downloader = itemObj.AddComponent<MoreGameImageDownload>();
					downloader.StartDownload(path + items[i].imgcn, items[i].imgcn, successCallback, data);

				} else {
					Debug.LogFormat("{0} exist local", items[i].imgcn);
					// local image
					String localPath = Application.persistentDataPath + "/" + items[i].imgcn;

					var imageLoader = itemObj.AddComponent<MoreGameImageLoader>();
					imageLoader.StartLoad(localPath, successCallback, data);
				}
			}
		}
	}

	static void successCallback(object arg){
		// A null result adds nothing to the list.
		if (arg == null) {
			return;
		}

		AppItemManager.instance.cells.Add(arg);
	}

	static MoreGameInfo[] getItems(String fileName)
	{

		String resultString = WebDataSave.ReadText(fileName);
		if (resultString != null) {
			// The stored file is a bare JSON array, so it is wrapped as the Items field of an
			// object for JsonArrayHelper: [{...}] becomes {"Items":[{...}]}.
			String json = "{\r\n    \"Items\":" + resultString + "\r\n}";
			return JsonArrayHelper.FromJson<MoreGameInfo>(json);
		}
		return null;
	}


}
