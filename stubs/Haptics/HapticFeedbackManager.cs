// Stand-in for the device haptics plugin (HapticFeedbackManager): logs each requested vibration.
using UnityEngine;

/// <summary>
/// The phone's taptic feedback: impacts of two strengths and success/fail notifications.
/// </summary>
public static class HapticFeedbackManager
{
    public class HapticImpact
    {
        string m_name;

        public HapticImpact(string name)
        {
            m_name = name;
        }

        public void Trigger(bool strong = false)
        {
            Debug.Log("Haptic: " + m_name + " impact" + (strong ? " (strong)" : string.Empty));
        }
    }

    public class HapticNotifier
    {
        public enum Type { SUCCESS, FAIL }

        public void Trigger(Type type)
        {
            Debug.Log("Haptic: notification " + type);
        }
    }

    public static readonly HapticImpact LIGHT_IMPACT_HAPTIC = new HapticImpact("light");
    public static readonly HapticImpact MEDIUM_IMPACT_HAPTIC = new HapticImpact("medium");
    public static readonly HapticNotifier NOTIFICATION_HAPTIC = new HapticNotifier();
}
