/*
 * Shows one seasonal offer, its product name, its price (or an unlocked label) and a countdown to
 * the end of a competition. Awake fills the labels from the product and inventory managers and
 * then asks a competitions server for the current competition. The server answers through the
 * CompetitionsServer.IDelegate methods at the bottom. GetCompetitionSuccess turns the remaining
 * milliseconds into a TimeSpan and starts a coroutine that counts it down once a second. Awake
 * must run first, because SetTimer uses the format string that Awake loads.
 */
using System.Collections;
using System.Collections.Generic;
using EvrarioObjects;
using Core.Utils;
using Evrario.Market;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class SeasonalShopCell : MonoBehaviour, CompetitionsServer.IDelegate
{
    [SerializeField]
    private Text m_price;
    
    [SerializeField]
    private Text m_timer;
    
    [SerializeField]
    private Text m_productName;
        
    [SerializeField]
    private string m_productID;
    
    [SerializeField]
    private string m_inventoryID;
    
    [SerializeField]
    private ShopScreen m_shopScreen;

    private CompetitionsServer m_competitionsServer;
    
    /// <summary>
    /// Placeholder shown until a competition answer arrives; it stays if no competition id is
    /// found, the request fails, or the competition has not started.
    /// </summary>
    private const string TIME_EMPTY = "--:--:--:--";
    private const string VALENTINE_COMPETITION_ID = "UKCV_competition_7";
    private string m_timeFormat;

    private void Awake()
    {
        Product product = ProductManager.Instance.GetProductWithClientID(m_productID);
        
        // init display based on product
        gameObject.SetActive(!InventoryItemManager.Instance.HasPurchasedProduct(product));
    
        // setup timer display
        m_timeFormat = Core.Localisation.TextManager.Get("Countdown.TimeFormat");
        m_timer.text = TIME_EMPTY;
        
        // setup product price and name
        m_productName.text = product != null ? product.name : string.Empty;

        // check if inventory is owned, if so show it as unlocked
        InventoryItem inventoryItem = InventoryItemManager.Instance.GetInventoryItemWithClientID(m_inventoryID);
        if (inventoryItem != null && InventoryItemManager.Instance.GetPlayerOwnsInventoryItem(inventoryItem))
        {
            m_price.text = Core.Localisation.TextManager.Get("ShopScreen.Unlocked");
        }
        else
        {
            // A product missing from the catalogue shows the literal text "error" instead of a
            // price.
            m_price.text = product != null ? product.localizedPrice : "error";
        }
        
        FetchLatestCompetition();
    }

    private IEnumerator TimerCoroutine(System.TimeSpan span)
    {
        SetTimer(span);

        // Fractional spans can step below zero: 1.5 s becomes 0.5 s and then -0.5 s, which ends
        // the loop, so the reset below keeps a negative value from being shown.
        while (span.TotalSeconds > 0)
        {
            yield return new WaitForSeconds(1f);
            
            span = span.Subtract(new System.TimeSpan(0, 0, 1));
            SetTimer(span);
        }
        
        span = new System.TimeSpan(0);
        SetTimer(span); 
    }

    private void SetTimer(System.TimeSpan span)
    {
        // The localised format string receives days, hours, minutes and seconds as arguments {0}
        // to {3}.
        m_timer.text = string.Format(m_timeFormat, span.Days, span.Hours, span.Minutes, span.Seconds);
    }
    
    public void OnSeasonalClicked()
    {
        m_shopScreen.TryPurchaseSeasonal(m_inventoryID, m_productID);
    }

    private void FetchLatestCompetition()
    {
        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();

        string id;
        // The settings flag picks the fixed competition id; otherwise the id comes from save data,
        // and a missing key yields null.
        if (gameSettings.showValentinesPopup)
        {
            id = VALENTINE_COMPETITION_ID;
        }
        else
        {
            id = SaveDataManager.GetString("xmas_competition_id", null);
        }
        
        // With no id no request is made and the timer keeps its placeholder.
        if (!string.IsNullOrEmpty(id))
        {
            // The server is created once and reused, with this cell as its delegate.
            if (m_competitionsServer == null)
                m_competitionsServer = new CompetitionsServer(this);
        
            TensRequests.Competitions.GetCompetitionOptions options = new TensRequests.Competitions.GetCompetitionOptions(id);          
            m_competitionsServer.GetCompetition(options); 
        }
    }
    
    #region CompetitionsServer interface methods

    public void GetCompetitionSuccess(Competition competition)
    {
        // A null competition, or one not yet started, leaves the timer untouched.
        if (competition != null && competition.GetHasFinished())
        {
            // competition has finsihed
            SetTimer(new System.TimeSpan(0));
        }
        else if (competition != null && competition.GetHasStarted() && !competition.GetHasFinished())
        {
            // note converting millseconds to days
            long MillisecondsInADay = 1000 * 60 * 60 * 24;
            // Splits off whole days so each part fits an int: 90,000,000 ms gives 1 day and
            // 3,600,000 ms, which is 1 day and 1 hour.
            long days = competition.msRemaining / MillisecondsInADay;
            long msWithoutDays = competition.msRemaining - (days * MillisecondsInADay);
            
            // TimeSpan accepts milliseconds above 999 and carries them into hours, minutes and
            // seconds.
            StartCoroutine(TimerCoroutine(new System.TimeSpan((int)days, 0, 0, 0, (int)msWithoutDays)));
        } 
    }

    /// <summary>
    /// Failure and the other server replies leave the display unchanged.
    /// </summary>
    public void GetCompetitionFail() { }

    public void GetCompetitionsSuccess(Evrario.ResponseObjectHandler objHandler) { }

    public void GetCompetitionsFail() { }

    public void SendCompetitionScoreSuccess(Competition competition) { }

    public void SendCompetitionScoreFail() { }
    
    #endregion
}
