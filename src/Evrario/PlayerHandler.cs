/*
 * A singleton holding the current Player. HasAuthPlayer is true only while a player is set and its
 * objectID is non-empty.
 */
using Core.Utils;
using EvrarioObjects;

/// <summary>
/// Holds the player this device plays as.
/// </summary>
public class PlayerHandler : MonoSingleton<PlayerHandler>
{
    private Player m_player;

    public Player GetPlayer()
    {
        return m_player;
    }

    public void SetPlayer(Player player)
    {
        m_player = player;
    }

    public string GetPlayerID()
    {
        return m_player != null ? m_player.objectID : null;
    }

    public bool HasAuthPlayer()
    {
        return !string.IsNullOrEmpty(GetPlayerID());
    }
}
