// Stand-in for NaughtyAttributes (the [BoxGroup] inspector attribute; it only groups fields in the editor).
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
