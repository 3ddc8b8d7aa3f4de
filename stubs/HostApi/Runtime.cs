// Stand-in for the host's API (AutoCAD's Autodesk.AutoCAD.Runtime): the load hook and the
// attributes by which the host finds a plug-in's commands and LISP functions.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public enum CommandFlags
    {
        Modal = 0,
        Session = 0x200000
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GlobalName = globalName;
        }

        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags)
            : this(groupName, globalName, null, flags)
        {
        }

        public string GlobalName { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    /// <summary>Type code of a text value passed to a LISP function.</summary>
    public enum LispDataType
    {
        Text = 5005
    }
}
