// Stand-in for the CAD host's runtime types (Autodesk.AutoCAD.Runtime): the command attribute and
// the interface through which the host loads a plug-in. Only the members the plug-in uses.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Marks a method that the host runs when the user types GlobalName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }

    /// <summary>
    /// The host calls Initialize after loading the plug-in and Terminate before it exits.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
