using System;

namespace Ralbevel.Mvvm
{
    /// <summary>
    /// Names the key under which a view model is found.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class LocatorAttribute : Attribute
    {
        public LocatorAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
