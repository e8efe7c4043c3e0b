/*
 * An empty class with no members.
 */
namespace Galrinor
{
    class ItemsComparer
    {

    }
}
