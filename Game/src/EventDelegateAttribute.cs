/*
 * Property attribute holding a fixed display name, e.g. "On Click".
 */
using UnityEngine;

public class EventDelegateAttribute : PropertyAttribute
{
    public readonly string name;

    public EventDelegateAttribute(string name)
    {
        this.name = name;
    }
}
