// Namespaces the scripts import but use nothing from; an assembly carries a namespace only with
// a type in it.
namespace Com.Vampire.App
{
    class Namespace
    {
    }
}

namespace UnityEngine.UI
{
    class Namespace
    {
    }
}
