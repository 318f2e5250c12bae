/*
 * Table cell that shows one AppItemCell: its title, subtitle, 1-based position and icon as a
 * sprite, with the link kept in appid.
 */
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;
using CalbeTor;

public class MoreGameCell : TableViewCell
{
    public Text titleText;
    public Text subTitleText;
    public Image iconImage;
    public Button enterButton;
    public Text numberText;
    public string appid;

    private bool inited = false;

    public void Populate(int idx, AppItemCell data)
    {
        // Filled only once; a recycled cell needs ResetCell before it can show new data.
        if (!inited)
        {
			titleText.text = data.commentTitle;
			subTitleText.text = data.commentSubTitle;
			if (Common.instance.isChineseLanguge() == 0) {
				enterButton.transform.GetChild(0).GetComponent<Text>().text = "Enter";
			}
			appid = data.link;
            numberText.text = (idx + 1).ToString();

			// The sprite covers the whole icon with a centred pivot, so the icon must already be
			// loaded.
			iconImage.sprite = Sprite.Create(data.icon, new Rect(0, 0, data.icon.width, data.icon.height), new Vector2(0.5f, 0.5f));
            inited = true;
        }
    }

    public void ResetCell()
    {
        inited = false;
    }
}
