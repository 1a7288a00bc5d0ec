using System;
using System.Collections;
using Core.Utils;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Plays named states on the object's Animator and calls back when the state has played to its
    /// end. Playing another state drops the callback of the one it interrupts.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class UIAnimator : BaseBehaviour
    {
        private Animator m_animator;

        private string m_currentAnim;

        private Coroutine m_waitForEnd;

        private Animator Animator
        {
            get
            {
                if (m_animator == null)
                {
                    m_animator = GetComponent<Animator>();
                }
                return m_animator;
            }
        }

        /// <summary>
        /// timescale 0 plays the state on unscaled time, so it runs while the game's time is
        /// stopped; any other value plays it on game time.
        /// </summary>
        public void PlayAnimation(string animName, Action onFinished = null, float timescale = 1f)
        {
            if (m_waitForEnd != null)
            {
                StopCoroutine(m_waitForEnd);
                m_waitForEnd = null;
            }

            m_currentAnim = animName;
            Animator.updateMode = timescale == 0f ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
            Animator.Play(animName, 0, 0f);
            m_waitForEnd = StartCoroutine(WaitForEnd(animName, onFinished));
        }

        public string GetCurrentAnim()
        {
            return m_currentAnim;
        }

        public void SetAnimatorSpeed(float speed)
        {
            Animator.speed = speed;
        }

        private IEnumerator WaitForEnd(string animName, Action onFinished)
        {
            // The Animator enters the state on its next update.
            yield return null;

            AnimatorStateInfo state = Animator.GetCurrentAnimatorStateInfo(0);
            while (state.IsName(animName) && state.normalizedTime < 1f)
            {
                yield return null;
                state = Animator.GetCurrentAnimatorStateInfo(0);
            }

            m_waitForEnd = null;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
