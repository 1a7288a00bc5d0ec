/*
 * Serializable settings with defaults: an enabled flag, two timing values and per-platform memory
 * thresholds, each mapped to a key of the same name.
 */
using Evrario;
using System.Linq.Expressions;

namespace TensServerObjects
{
    [System.Serializable]
    public class EveryplaySettings : ServerObjectBase
    {
        public float removeReplayButtonTime = 5.0f;
        public float videoFinishAdditionalTime = 0.2f;
		/// <summary>
		/// The memory thresholds have no initialiser and so start at 0.
		/// </summary>
		public int memoryThresholdForIOSEnable;
		public int memoryThresholdForAndroidEnable;
        public bool enabled = true;

        protected override void AddMappings()
        {
			AddMapping("enabled", () => enabled);
			AddMapping("removeReplayButtonTime", () => removeReplayButtonTime);
			AddMapping("videoFinishAdditionalTime", () => videoFinishAdditionalTime);
			AddMapping("memoryThresholdForIOSEnable", () => memoryThresholdForIOSEnable);
			AddMapping("memoryThresholdForAndroidEnable", () => memoryThresholdForAndroidEnable);
	    }
    }
}
