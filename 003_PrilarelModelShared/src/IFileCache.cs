/*
 * Cache contract whose GetAsync returns an untyped result that may be null.
 */
using System.Threading.Tasks;

namespace Prilarel.Model.Shared
{
    public interface IFileCache
    {
        Task<object?> GetAsync();
    }
}
