using System;

namespace EvroNo.Client.Resources
{
    /// <summary>
    /// Marks a field, parameter or return value that is never null; code analysis reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
