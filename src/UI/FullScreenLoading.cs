/*
 * A singleton that owns one loading spinner, instantiated from a Resources prefab under the screen
 * manager's canvas. RequestSent shows the spinner above its siblings and tells it that a request
 * started, recreating it first when the reference is gone. RequestReceived hides the spinner once
 * it reports completion.
 */
using Core.Utils;
using UnityEngine;

namespace UI
{
    public class FullScreenLoading : MonoSingleton<FullScreenLoading>
    {
        private LoadingSpinnerWidget m_spinnerWidget;
     
        protected override void Init()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            GenerateLoadingSpinner();
        }

        public void RequestSent()
        {
            if (m_spinnerWidget == null)
            {
                GenerateLoadingSpinner();
            }

            m_spinnerWidget.gameObject.SetActive(true);
            // Each call reports one request to the spinner widget.
            m_spinnerWidget.RequestSent(1);

            // Moving it to the last sibling draws it on top of the canvas's other children.
            m_spinnerWidget.transform.SetAsLastSibling();
        }

        public void RequestReceived()
        {
            // The spinner hides only when the widget reports that the request has completed. A
            // spinner destroyed with its canvas has nothing left to hide.
            bool requestCompleted = m_spinnerWidget != null && m_spinnerWidget.RequestReceived(false);

            if (requestCompleted)
            {
                m_spinnerWidget.gameObject.SetActive(false);
            }
        }

        private void GenerateLoadingSpinner()
        {
            GameObject prefab = Resources.Load("Prefabs/LoadingSpinnerWidget") as GameObject;

            GameObject spinner = Instantiate(prefab, ScreenManager.Instance.GetCanvas().transform);

            m_spinnerWidget = spinner.GetComponent<LoadingSpinnerWidget>();
            // Created inactive; only RequestSent shows it.
            m_spinnerWidget.gameObject.SetActive(false);
        }
    }
}
