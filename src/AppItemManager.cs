/*
 * Lazily created shared holder for the AppItemCell list; ConfigDownload appends each entry once
 * its icon is ready, in arrival order.
 */
using System.Collections;
using UnityEngine;

public class AppItemManager
{
    private static AppItemManager _instance;
    public ArrayList cells = new ArrayList();
    public static AppItemManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AppItemManager();
            }
            return _instance;
        }
    }
}
