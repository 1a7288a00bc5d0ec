// Stand-in for the device speed check (SlowDeviceCheck): this machine is never treated as slow; turning the check off is logged.
using UnityEngine;

namespace Core.Utils
{
    public static class SlowDeviceCheck
    {
        public static void Disable()
        {
            Debug.Log("SlowDeviceCheck: disabled");
        }
    }
}
