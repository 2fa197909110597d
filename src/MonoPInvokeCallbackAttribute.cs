using System;

/// <summary>
/// Marker attribute taking a Type; its constructor stores nothing.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}
