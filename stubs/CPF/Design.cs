// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System;

namespace CPF.Design
{
    /// <summary>Names the style sheet a designer loads for the class; only kept.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class DesignerLoadStyleAttribute : Attribute
    {
        public DesignerLoadStyleAttribute(string stylePath)
        {
            StylePath = stylePath;
        }

        public string StylePath { get; }
    }
}
