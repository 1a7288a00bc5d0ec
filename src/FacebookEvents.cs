/// <summary>
/// Static hub with one parameterless event, raised by SendFacebookInitialisedEvent only when a
/// handler is subscribed.
/// </summary>
public class FacebookEvents
{
    public static event FacebookInitialisedDelegate FacebookInitialised;

    public static void SendFacebookInitialisedEvent()
    {
        if (FacebookInitialised != null)
        {
            FacebookInitialised();
        }
    }

    public delegate void FacebookInitialisedDelegate();
}
