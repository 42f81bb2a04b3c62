/*
 * Marks the assembly with a name; the attribute's constructor ignores its argument.
 */
[assembly: XAMLStudioControls.AssemblyInfo("XAMLStudioControls")]

namespace XAMLStudioControls
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
