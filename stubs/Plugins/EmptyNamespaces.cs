// Stands in for the namespaces of two assets that src/ imports and uses nothing from: Michsky.UI.Shift (the Shift
// UI kit, MenuLocationController) and QuanoDex (Sample_GunShop). A namespace exists in an assembly only through a
// type, hence one empty internal type in each.
namespace Michsky.UI.Shift
{
    internal class Namespace
    {
    }
}

namespace QuanoDex
{
    internal class Namespace
    {
    }
}
