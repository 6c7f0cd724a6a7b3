/*
 * Describes a properties page by category, view type and display order.
 */
using System;
using System.ComponentModel;



namespace DirectConnect
{
    public interface IPropertiesRegistration
    {
        string Category { get; }
        Type ViewType { get; }
        int OrderIndex { get; }
    }
}
