using System.ComponentModel;

namespace Prilarel.Scripts.Api
{
    /// <summary>
    /// Marks a script for inclusion in the automated script test suite.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Class)]
    public class TestScriptAttribute : Attribute
    {
    }
}
