// Stand-in for the pendant framework: namespaces that the project imports but takes nothing from.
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
