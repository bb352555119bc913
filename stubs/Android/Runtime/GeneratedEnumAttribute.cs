// Stand-in for Android.Runtime.GeneratedEnumAttribute: marks an enum parameter bound from a Java
// int; no meaning here.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
