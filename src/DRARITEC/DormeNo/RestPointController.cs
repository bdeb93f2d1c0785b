/*
 * Places non-active characters on rest points when a location is entered, and on home positions
 * when asked, but only once the stored TreeIsFallen flag is 1. On each location change,
 * GenerateFreePoints picks random distinct positions into a point-to-free map. ExcludePoints then
 * marks the points near the active character as taken, and PutCharactersOnRestPoints fills the
 * remaining free points with random awake characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Album;
using DRARITEC.Generic.Extensions;
using DRARITEC.DormeNo.Data;
using DRARITEC.DormeNo.Model;
using DRARITEC.DormeNo.UI;
using DRARITEC.DormeNo.View;
using DRARITEC.Model;
using DRARITEC.Model.Quest;
using UnityEngine;
using UnityEngine.AI;
using UnityDI;

namespace DRARITEC.DormeNo
{
    public class RestPointController:IDependent
    {
        [Dependency]
        public DRARITEC.DormeNo.Data.GameSettings GameSettings { get; set; }
        [Dependency]
        public RelocationController RelocationController { get; set; }
        [Dependency]
        public GameModel GameModel { get; set; }
        [Dependency]
        public AlbumState AlbumState
        {
            private get;
            set;
        }
        
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Maps each picked rest position to whether it can still receive a character; it is
        /// cleared and refilled on each location change.
        /// </summary>
        private Dictionary<Vector3, bool> _freePoints = new Dictionary<Vector3, bool>();
        private bool IsTreeFallen => PlayerPrefs.HasKey("TreeIsFallen") && PlayerPrefs.GetInt("TreeIsFallen") == 1;
        private int useCaracter;
        /// <summary>
        /// Points closer than this to the active character are not used.
        /// </summary>
        private float _distance = 1.8f;

        public void SpawnCharactersOnHomePostitions(HomePosition[] points, List<CharacterView> characters)
        {
            if (!IsTreeFallen) return;
            if (characters.IsEmpty() || characters == null)
            {
                Debug.LogWarning("[RestPointController] Characters is empty");
                return;
            }
            if (points.IsEmpty() || points == null)
            {
                Debug.LogError("[RestPointController] Points is empty");
                return;
            }

            foreach (var point in points)
            {
                // Once the list is used up, Range(0, 0) returns 0 and the index check below fails,
                // so later points stay empty. Characters placed here are removed from the caller's
                // list.
                var randomCharacterIndex = UnityEngine.Random.Range(0, characters.Count); 
                if (randomCharacterIndex < characters.Count && !point.IsHolded)
                {
                    var character = characters[randomCharacterIndex];
                    characters.Remove(character);
                    character.gameObject.SetActive(true);
                    // The navigation agent is switched off and the point's obstacle switched on,
                    // so the character stays in place and the point blocks other agents.
                    character.PlayerAgent.enabled = false;
                    point.GetComponent<NavMeshObstacle>().enabled = true;
                    point.Character = character.CharacterType;
                    point.IsHolded = true;
                    character.Model.IsEnabled = true;
                    character.SetVisible(true);
                    character.Model.Position = point.transform.position;
                    character.transform.position = point.transform.position;
                    character.Init();
                }
            }
            
            // Characters left without a home point are moved to the origin and hidden;
            // Model.IsEnabled is true only while their Position is written.
            if (!characters.IsEmpty())
            {
                foreach (var character in characters)
                {
                    character.Model.IsEnabled = true;
                    character.Model.Position = new Vector3(0,0,0);
                    character.transform.position = new Vector3(0,0,0);
                    character.SetVisible(false);
                    character.Model.IsEnabled = false;
                    character.Init();
                }
            }
        }

        public void GenerateFreePoints(Locations loc)
        {
            if (!IsTreeFallen) return;
            useCaracter = 0;
            _freePoints.Clear();
            // FirstOrDefault yields null when the location has no entry, so the settings need an
            // entry for each location raised here.
            var settings = GameSettings.CharacterLocPoints.FirstOrDefault(x => x.Location == loc);
            var count = settings.Positions.Count;
            // Draws random indices until MaxActiveCharacter distinct positions are keyed. For
            // example, with 5 positions and a maximum of 3, repeated draws are skipped until three
            // keys hold true.
            if (count > 0 && settings.MaxActiveCharacter <= count)
            {
                while (useCaracter < settings.MaxActiveCharacter)
                {
                    int rndIndex = UnityEngine.Random.Range(0, count);
                    var pos = settings.Positions[rndIndex];
                    if (!_freePoints.ContainsKey(pos))
                    {
                        _freePoints.Add(pos, true);
                        useCaracter++;
                    }
                }
                PutCharactersOnRestPoints(loc);
            }
        }

        private void ExcludePoints()
        {
            if (GameModel.ActiveCharacter == null)
            {
                return;
            }
            var pos = GameModel.ActiveCharacter.Position;
            // Keys are copied so that values can be written inside the loop. For example, with the
            // active character at the origin, a point at (1, 0, 1) is about 1.41 away, which is
            // under 1.8, so that point is marked taken.
            foreach (var key in _freePoints.Keys.ToList())
            {
                if (Vector3.Distance(pos, key) < _distance)
                {
                    _freePoints[key] = false;
                }
            }
        } 
        
        private void PutCharactersOnRestPoints(Locations loc)
        {
            ExcludePoints();

            // Candidates are all awake characters except the active one. Each is hidden first, so
            // any candidate not given a point stays hidden.
            var excludedCharacters = GameModel.GameState.Characters
                .Where(c => !c.IsSleeping && c != GameModel.ActiveCharacter).ToList();
            
            if (excludedCharacters.Count == 0)
                return;

            excludedCharacters.ForEach(c => c.IsVisible = false);

            // Single throws unless the state holds exactly one Kuba; Kuba is placed only once the
            // album is filled.
            var kuba = GameModel.GameState.Characters.Single(c => c.CharacterType == CharacterType.Kuba);
            if(!AlbumState.IsFilled)
                excludedCharacters.Remove(kuba);
            
            // Points are visited in dictionary order and taken points are skipped; the loop ends
            // early once no candidates remain.
            for (int i = 0; i < _freePoints.Count; i++)
            {
                if(excludedCharacters.Count == 0)
                    break;
                
                var coord = _freePoints.ElementAt(i).Key;
                if (!_freePoints[coord])
                    continue;
                
                var rndCharacters = excludedCharacters[UnityEngine.Random.Range(0, excludedCharacters.Count)];
                excludedCharacters.Remove(rndCharacters);
                
                rndCharacters.Location = loc;
                // Position is written while IsEnabled is forced true, and the previous enabled
                // state is then put back.
                var isEnabled = rndCharacters.IsEnabled;
                rndCharacters.IsEnabled = true;
                rndCharacters.Position = coord;
                rndCharacters.IsEnabled = isEnabled;
                _freePoints[coord] = false;
                rndCharacters.IsVisible = true;
                rndCharacters.Init();
            }
        }
        
        public void OnInjected()
        {
            // Every location change regenerates the rest points for the new location.
            RelocationController.LocationChanged += GenerateFreePoints;
        }
    }
}
