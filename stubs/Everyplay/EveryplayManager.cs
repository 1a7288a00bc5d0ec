// Stand-in for the Everyplay screen-recording service (EveryplayManager): it keeps whether a recording is running and logs what was asked.
using Core.Utils;
using UnityEngine;

public class EveryplayManager : MonoSingleton<EveryplayManager>
{
    private bool m_recording;
    private bool m_hasRecording;

    public void StartRecording()
    {
        if (!m_recording)
        {
            m_recording = true;
            Debug.Log("Everyplay: recording started");
        }
    }

    /// <summary>
    /// True when a recording was running and is now kept for replay.
    /// </summary>
    public bool StopRecording()
    {
        if (!m_recording)
        {
            return false;
        }
        m_recording = false;
        m_hasRecording = true;
        Debug.Log("Everyplay: recording stopped");
        return true;
    }

    public void ShowRecording()
    {
        Debug.Log(m_hasRecording ? "Everyplay: replay shown" : "Everyplay: no recording to show");
    }

    public void SendReplayPressedAnalyticEvent(string method)
    {
        Debug.Log("Everyplay: replay pressed, method " + method);
    }

    public void SendUploadAnalyticEvent(string method, int videoID)
    {
        Debug.Log("Everyplay: video " + videoID + " uploaded, method " + method);
    }
}
