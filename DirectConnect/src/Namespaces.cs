// Namespaces that files of this project import without using a type from them.
namespace DirectConnect.ViewModels
{
}

namespace Display
{
}

namespace Pritebex.DIoHelper
{
}

namespace Pritebex.Logging
{
}

namespace Pritebex.DCWlan.Helpers
{
}
