/*
 * Answers the assembly validity check with true for any path.
 */
namespace Prilarel.Model.Shared;

public class UtilityAuthenticode
{
    public static bool IsValidAssembly(string path) => true;
}
