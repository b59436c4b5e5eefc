/*
 * Inspector marker holding a title, used as [Separator("...")] above fields.
 */
using UnityEngine;

public sealed class SeparatorAttribute : PropertyAttribute
{
    public readonly string title;

    public SeparatorAttribute(string title)
    {
        this.title = title;
    }
}
