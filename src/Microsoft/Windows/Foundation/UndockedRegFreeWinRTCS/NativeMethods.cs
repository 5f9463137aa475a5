using System.Runtime.InteropServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
  internal static class NativeMethods
  {
    // Loads the Windows App Runtime from MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY; returns an HRESULT.
    [DllImport("Microsoft.WindowsAppRuntime.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern int WindowsAppRuntime_EnsureIsLoaded();
  }
}
