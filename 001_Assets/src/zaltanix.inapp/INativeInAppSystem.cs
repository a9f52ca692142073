using System.Collections.Generic;

namespace zaltanix.inapp
{
    public interface INativeInAppSystem
    {
        bool areNativeInAppsLoaded { get; }

        Dictionary<string, NativeInApp> nativeInApps { get; }
    }
}
