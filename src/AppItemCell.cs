/*
 * Holds one promoted app's display text, link and icon texture for the list.
 */
using UnityEngine;

public class AppItemCell
{
    public string commentTitle;
    public string commentSubTitle;
    public string link;
    public Texture2D icon;
}
