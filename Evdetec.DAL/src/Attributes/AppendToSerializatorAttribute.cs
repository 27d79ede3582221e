using System;

namespace Evdetec.DAL.Attributes
{
    /// <summary>
    /// Marks a contract type that is sent to the server; it carries no behaviour.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AppendToSerializatorAttribute : Attribute
    {
    }
}
