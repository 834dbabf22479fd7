/*
 * Marks objects that carry a settable JSON version id; numbering begins at InitialVersionId, which
 * is 1.
 */
using Newtonsoft.Json;
namespace Prilarel.Model.Shared;

public interface IHasJsonVersionId
{
    public static readonly long InitialVersionId = 1;

    long JsonVersionId { get; set; }
}
