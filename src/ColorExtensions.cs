/*
 * Extension helpers read or set the color and alpha of SpriteRenderer and UI Text components.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ColorExtensions
{
    #region SpriteRenderer
    static Color GetColor(this SpriteRenderer renderer)
    {
        return renderer.color;
    }

    static void SetColor(this SpriteRenderer renderer, Color color)
    {
        renderer.color = color;
    }

    static float GetAlpha(this Text text)
    {
        return text.color.a;
    }

    static void SetAlpha(this Text text, float alpha)
    {
        // Color is a struct, so the alpha is changed on a copy and the whole color is assigned
        // back to apply it.
        var c = text.color;
        c.a = alpha;
        text.color = c;
    }

    static float GetAlpha(this SpriteRenderer renderer)
    {
        return renderer.color.a;
    }

    static void SetAlpha(this SpriteRenderer renderer, float alpha)
    {
        var c = renderer.color;
        c.a = alpha;
        renderer.color = c;
    }
    #endregion
}
