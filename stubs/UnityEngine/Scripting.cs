// Stand-in for UnityEngine.Scripting: a plain headless engine, renders nothing.
using System;

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute { }
}
