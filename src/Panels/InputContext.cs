using UnityEngine;

namespace Zenvodor.XQuest1.Panels
{
    /// <summary>
    /// Input state shared by the screens during one frame.
    /// </summary>
    public static class InputContext
    {
        private static int escKeyConsumedFrame = -1;

        /// <summary>
        /// Set by a screen that acted on the back (Escape) key, so nothing else acts on the same
        /// press. It holds only for the frame in which it was set.
        /// </summary>
        public static bool IsEscKeyConsumed
        {
            get { return escKeyConsumedFrame == Time.frameCount; }
            set { escKeyConsumedFrame = value ? Time.frameCount : -1; }
        }
    }
}
