// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
// The tree imports these two namespaces but calls nothing in them; a namespace needs a type to exist.

namespace CPF.Shapes
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace CPF.Animation
{
    internal static class NamespacePlaceholder
    {
    }
}
