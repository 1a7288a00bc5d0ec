using Evrario;

namespace Core.Utils
{
    /// <summary>
    /// A behaviour that sends server requests in its own request group, so requests still queued
    /// when it is disabled or destroyed are dropped instead of calling back into it.
    /// </summary>
    public class RequestBaseBehaviour : BaseBehaviour
    {
        private static int s_nextGroup;

        private string m_requestGroupId;

        protected override void Awake()
        {
            base.Awake();
            m_requestGroupId = GetType().Name + "_" + (++s_nextGroup);
        }

        public string GetRequestGroupId()
        {
            return m_requestGroupId;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (Server.IsRunning)
            {
                MonoSingleton<Server>.Instance.UnqueueRequest(m_requestGroupId);
            }
        }
    }
}
