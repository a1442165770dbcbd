// Stand-in for the pendant framework and the robot controller API: namespaces that the project
// imports but takes nothing from.
// Each gets one small internal placeholder type so that its using directive compiles.

namespace TpsControls
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.Tps.IMC
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.Tps.Runtime
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.Tps.TpsExecute
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.TpsLib.TextMenus
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.GTPU
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.GTPU.Windows.Forms
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.WinCore.Base
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.Dcl.Internal
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.Controllers
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.Controllers.Messaging
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    internal static class NamespacePlaceholder { }
}

namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
    internal static class NamespacePlaceholder { }
}
