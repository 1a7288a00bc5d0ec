using System;

namespace Core.Utils
{
    /// <summary>
    /// Counts the requests a loading spinner waits for.
    /// </summary>
    public class LoadingSpinnerWidget : BaseBehaviour
    {
        private int m_pendingRequests;

        public void RequestSent(int count)
        {
            m_pendingRequests += count;
        }

        /// <summary>
        /// Counts one answer, or clears every pending request when clearAll is set. Returns true
        /// once nothing is pending, when the spinner can hide.
        /// </summary>
        public bool RequestReceived(bool clearAll)
        {
            m_pendingRequests = clearAll ? 0 : Math.Max(0, m_pendingRequests - 1);
            return m_pendingRequests == 0;
        }
    }
}
