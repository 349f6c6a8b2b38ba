// Device stand-in for CandyCoded.HapticFeedback (the phone's haptic engine): records and prints each
// feedback asked for. Written for this project from its calls; not the library's code.
using System.Collections.Generic;

namespace CandyCoded.HapticFeedback
{
    public static class HapticFeedback
    {
        public static readonly List<string> given = new List<string>();

        public static void LightFeedback() { Give("light"); }
        public static void MediumFeedback() { Give("medium"); }
        public static void HeavyFeedback() { Give("heavy"); }
        public static void SuccessFeedback() { Give("success"); }

        static void Give(string kind)
        {
            given.Add(kind);
            UnityEngine.Debug.Log("[haptic] " + kind);
        }
    }
}
