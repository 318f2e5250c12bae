/*
 * One entry of the promoted-games JSON, with field names matching its keys; ConfigDownload reads
 * only the titles, subtitles, appid and imgcn.
 */
using System;

[Serializable]
public class MoreGameInfo
{
	public int id;
	public string name;
	public int market;
	public int status;
	public string appid;
	public string titlecn;
	public string titleen;
	public string subtitlecn;
	public string subtitleen;
	public string descn;
	public string desen;
	public string imgcn;
	public string imgen;
	public int orderid;
}
