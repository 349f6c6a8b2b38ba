/*
 * Declares AssemblyCreate, a public class with no members.
 */
namespace Obdatec
{
    public class AssemblyCreate
    {
    }
}
