using UnityEngine;

public class ResourcesManager : MonoBehaviour
{
	/// <summary>
	/// Sprites must be named with the plain number, such as "8". If there is no match, this returns
	/// null.
	/// </summary>
	public static Sprite FindSpriteByName(Sprite[] sprites, int number)
	{
		Sprite[] array = sprites;
		for (int i = 0; i < array.Length; i++)
		{
			Sprite sprite = array[i];
			if (sprite.name == number + "")
			{
				return sprite;
			}
		}
		return null;
	}
}
