using System;
using UnityEngine;

namespace DRARITEC.DormeNo.Model
{
    public class MiniGameModel
    {
        public int ChestStep;
        public Locations Location;
        public MiniGame MiniGameType;
        /// <summary>
        /// Starts at Int32.MinValue so the first score assigned, even zero or a negative one, is
        /// always stored.
        /// </summary>
        private int _score = Int32.MinValue;

        public int Score
        {
            get { return _score; }
            // Lower or equal values are ignored, but the update event still fires on every
            // assignment.
            set
            {
                // only high score possible
                if( _score < value )
                {
                    _score = value;
                } 
                OnMiniGameModelUpdate();
            }
        }
        
        public event Action MiniGameModelUpdate;

        private void OnMiniGameModelUpdate()
        {
            var action = MiniGameModelUpdate;
            if( action != null ) action();
        }   
    }
}
