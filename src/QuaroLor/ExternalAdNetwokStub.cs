/*
 * Implements IExternalAdvertisingNetwork with an IMGUI box. Showing always succeeds, sets the box
 * visible and raises Shown. The box's Close button hides it and raises Closed.
 */
using System;
using UnityEngine;

namespace QuaroLor
{
    public class ExternalAdNetwokStub : MonoBehaviour, IExternalAdvertisingNetwork
    {
        private bool _bannerVisible;

        public event Action Shown;
        public event Action Closed;

        public void Awake()
        {
            // Destroy is called on this component itself in Awake, not on its GameObject.
            Destroy( this );
        }

        public void Init()
        {
            Debug.Log( "[Banner] External adnetwork stub inited" );
        }

        public bool TryToShowAd()
        {
            // Never refuses: no timer or count is checked here, because QuaroLorMain applies those
            // limits before calling.
            _bannerVisible = true;
            Notify( Shown );
            return true;
        }

        public bool CanShowAnything()
        {
            return true;
        }

        public void OnGUI()
        {
            if ( !_bannerVisible )
            {
                return;
            }
            // Draws a 100 by 90 box at 10,10 with the Close button inside it at 20,40.
            GUI.Box( new Rect( 10, 10, 100, 90 ), "Fake banner" );
            if ( GUI.Button( new Rect( 20, 40, 80, 20 ), "Close" ) )
            {
                _bannerVisible = false;
                Notify( Closed );
            }
        }

        private void Notify( Action evnt )
        {
            if ( evnt != null )
            {
                evnt();
            }
        }
    }
}
