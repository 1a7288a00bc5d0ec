/*
 * Makes the game settings manager hold a TensGameSettings object and reads flags from it. These
 * flags, combined with the ad manager's current state, decide whether the ads icon shows and
 * whether undo and bomb ads are blocked.
 */
using TensServerObjects; 
using Evrario;

public class TensGameSettingsManager : GameSettingsManager
{
	public new static TensGameSettingsManager Instance
	{
		get { return GetTypedInstance<TensGameSettingsManager>(); }
	}

	/// <summary>
	/// Sets the concrete settings type that GetGameSettings later casts back to; any other type
	/// stored in m_gameSettings would make that cast throw.
	/// </summary>
	protected override void Initialize()
	{
		m_gameSettings = new TensGameSettings();
	}

	public TensGameSettings GetGameSettings()
	{
		return (TensGameSettings)base.GetGameSettings();
	}

	public bool ShowAdsIcon()
	{
		return GetGameSettings().adsIconOn;
	}

	public bool ShouldBlockUndoAds()
	{
		return GetGameSettings().noAdsGivesFreeUndo16 && !Core.Utils.MonoSingleton<Core.Ads.AdsManager>.Instance.GetAdsEnabled();
	}

	/// <summary>
	/// Returns true when the free-bomb setting is on and either ads are disabled or the user has
	/// free ad time. For example, setting on, ads enabled and no free time gives false.
	/// </summary>
	public bool ShouldBlockBombAds()
	{
		if ( GetGameSettings().noAdsGivesFreeBomb )
		{
			if ( Core.Utils.MonoSingleton<Core.Ads.AdsManager>.Instance.GetAdsEnabled() == false )
			{
				return true;
			}
			else
			{
				return Core.Utils.MonoSingleton<Core.Ads.AdsManager>.Instance.DoesUserHaveFreeAdTime();
			}
		}
		else
		{
			return false;
		}
	}
}
