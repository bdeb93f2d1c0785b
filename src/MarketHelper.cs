/*
 * Pauses GameModel while a MarketController found among this object's children reports itself
 * open, and resumes it when the market reports closed. The subscription is made on every enable,
 * and nothing happens when no market is found.
 */
using DRARITEC.Model;
using DRARITEC.Market;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;
using UnityDI;

public class MarketHelper : SceneObject
{
    [Dependency]
    public GameModel GameModel { get; set; }

    private void OnEnable()
    {
        var market = gameObject.GetComponentInChildren<MarketController>();
        if (market != null)
        {
            Debug.Log("[MarketHelper] Market is found, attach to event");
            market.MarketControllerChangeState += OnMarketControllerChangeState;
        }
        else
        {
            Debug.Log("[MarketHelper] Market not found");
        }
    }

    private void OnMarketControllerChangeState(bool b)
    {
        if (b)
        {
            Debug.Log("[MarketHelper] Market is open -  GameModel.Pause()");
            GameModel.Pause();
        }
        else
        {
            Debug.Log("[MarketHelper] Market is close -  GameModel.Play()");
            GameModel.Play();
        }
    }
}
