/*
 * Declares an attribute taking one string argument that it discards without storing.
 */
using System;

namespace EmbeddedAssemblies
{
    class AssemblyInfoAttribute:Attribute
    {
        public AssemblyInfoAttribute(String str)
        {
        }
    }
}
