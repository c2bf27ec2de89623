// Stand-in for WinRT's Windows.Data.Json: imported only by Windows Store builds (NETFX_CORE), which are not made here.
#if NETFX_CORE
namespace Windows.Data.Json { internal static class WindowsDataJsonNamespace { } }
#endif
