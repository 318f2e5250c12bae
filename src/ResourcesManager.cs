/*
 * Finds the sprite whose name is a number's decimal text, or null if none matches.
 */
using UnityEngine;

public class ResourcesManager : MonoBehaviour
{
	public static Sprite FindSpriteByName(Sprite[] sprites, int number)
	{
		for (int i = 0; i < sprites.Length; i++)
		{
			Sprite sprite = sprites[i];
			if (sprite.name == number + "")
			{
				return sprite;
			}
		}
		return null;
	}
}
