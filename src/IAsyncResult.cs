/*
 * Marks the result objects that the asset loads hand to their callbacks; nothing is called
 * through it.
 */
namespace Base
{
    public interface IAsyncResult
    {
    }
}
