using Core.Utils;

namespace UI
{
    /// <summary>
    /// A full screen held on ScreenManager's stack. TransitionedIn is called each time it becomes the
    /// top screen.
    /// </summary>
    public class Screen : BaseBehaviour
    {
        protected UIAnimator m_uiAnimator;

        protected override void Awake()
        {
            base.Awake();

            m_uiAnimator = GetComponent<UIAnimator>();
        }

        public virtual void TransitionedIn()
        {
        }
    }
}
