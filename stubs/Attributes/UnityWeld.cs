// Stand-in for UnityWeld (the [Binding] attribute that marks view models and their bound members).
using System;

namespace UnityWeld.Binding
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class BindingAttribute : Attribute
    {
    }
}
