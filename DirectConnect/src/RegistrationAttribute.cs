using System;

namespace DirectConnect
{
    /// <summary>
    /// Base of every registration attribute; Registration.Scan finds classes by it.
    /// </summary>
    public abstract class RegistrationAttribute : Attribute
    {
    }
}
