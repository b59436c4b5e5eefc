/*
 * A property attribute that stores a gap height, a line height and width, and a line colour built
 * from RGB components.
 */
using UnityEngine;

public sealed class ColorSpacer : PropertyAttribute
{
    public float spaceHeight, lineHeight, lineWidth;
    public Color lineColor = Color.red;

    public ColorSpacer(float spaceHeight, float lineHeight, float lineWidth, float r, float g, float b)
    {
        this.spaceHeight = spaceHeight;
        this.lineHeight = lineHeight;
        this.lineWidth = lineWidth;
        lineColor = new Color(r, g, b);
    }

    public ColorSpacer(float r, float g, float b)
    {
        spaceHeight = 0f;
        lineHeight = 2f;
        lineWidth = 500f;
        lineColor = new Color(r, g, b);
    }
}
