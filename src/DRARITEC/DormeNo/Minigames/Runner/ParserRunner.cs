/*
 * Builds every runner segment from a JSON resource once and then streams segments along x during
 * the run. Parsing reads the time and speed tables and registers each segment name under its
 * difficulty. For each segment it instantiates obstacles, coins and decor variants, records a lane
 * path for the AI, and parks the segment inactive by name. The load methods then pick segments not
 * yet in use, place them at the running track end and append them to _segments. The first entry of
 * _segments is always the oldest active segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Monads;
using DRARITEC.DormeNo.Minigames.TRC;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRARITEC.DormeNo.Minigames.Runner
{
    public class ParserRunner : MonoBehaviour
    {
        [SerializeField]
        private int _countLoadSegment = 0;
        [SerializeField]
        private RunnerController _runnerController = null;
        [SerializeField]
        private DifficultyRunner _difficultyRunner = null;
        [SerializeField]
        [Range(0, 1)]
        private float _procDecorSegment = 0;

        [SerializeField]
        private GameObject _segmentPrefab = null;

        [SerializeField]
        private GameObject _coinPrefab = null;

        [SerializeField]
        private List<GameObject> _obstaclesGO = null;

        [SerializeField]
        private List<GameObject> _segmentsGO = null;

        [SerializeField]
        private StorableAnimationCurve _moneyCurve;

        public event Action<PathRunner, int> OnUpdatePathAi;

        /// <summary>
        /// This is the x spacing between repeated decor copies. Each 12 cells of a segment get one
        /// copy.
        /// </summary>
        private const int LenghtSegment = 36;
        private const float MinHeight = 1.0f;

        private List<Segment> _segments;
        /// <summary>
        /// World x where the next segment starts. It grows by each loaded segment's length times
        /// the cell width and is reset to 0 by ReloadScene.
        /// </summary>
        private float _segmentPosX = 0;
        /// <summary>
        /// Every parsed segment object, keyed by name. It is filled once while parsing and reused
        /// by LoadSegment and LoadTutorial.
        /// </summary>
        private Dictionary<string, GameObject> _segmentsScene;
        /// <summary>
        /// Decor name of the last loaded segment with the text Decor removed. SetDecor matches
        /// segment names against it.
        /// </summary>
        private string _lastDecor = string.Empty;

        [Header("Количество монет в дуге")]
        [SerializeField]
        private int _curveCoinCount = 6;
        [Header("Максимальная высота дуги относительно уровня стандартной монеты")]
        [SerializeField]
        private float _curveMaxHeight = 1.0f;
        [Header("Коэфициент растягиваемости дуги от сложности")] [Tooltip("1.0 - одна ячейка, 2.0 - две")]
        [SerializeField]
        List<float> _difficultyStep = new List<float>() { 1f, 1f, 1.5f, 2f };

        private AnimationCurve _MoneyCurve => _moneyCurve.Curve;

        public MiniGame TypeRunner => _runnerController.TypeRunner;

        public float GetPosSegment(int index) => _segments[index].PositonX;

        private void Awake()
        {
            _segments = new List<Segment>();
            _segmentsScene = new Dictionary<string, GameObject>();
            // Parsing happens once per component, and the load methods rely on _segmentsScene and
            // on the difficulty table that it fills.
            LoadAllSegments();
        }

        private void LoadAllSegments()
        {
            // Runner_Yara reads the Hill resource, and every other runner type reads Cave.
            string loadLevel = TypeRunner == MiniGame.Runner_Yara ? "Hill" : "Cave";

            TextAsset jsonText = (TextAsset)Resources.Load(loadLevel);
            JArray jData = JArray.Parse(jsonText.text);

            List<float> speedTime  = new List<float>();
            List<float> speedValue = new List<float>();
            // Entries without a Name hold the speed tables: one whose text mentions Time fills
            // speedTime, and any other is read as a Speed array. Both lists must already be filled
            // when the first segment of a difficulty appears, since that level looks up its time
            // and factor by index, e.g. difficulty 2 reads the third values.
            foreach (JToken j in jData)
            {
                if (j["Name"] == null)
                {
                    if (j.ToString().Contains("Time"))
                    {
                        SpeedTimeParse(speedTime, JArray.Parse(j["Time"].ToString()));
                    }
                    else
                    {
                        SpeedTimeParse(speedValue, JArray.Parse(j["Speed"].ToString()));
                    }
                    continue;
                }

                string name = j["Name"].ToString();
                int difficulty = int.Parse(j["Difficulty"].ToString());

                // The first segment of a difficulty creates that level, and every segment name is
                // registered as not in use (false). A repeated name makes Dictionary.Add throw,
                // both here and in _segmentsScene.
                if (_difficultyRunner.Difficulty.ContainsKey(difficulty))
                {
                    _difficultyRunner.Difficulty[difficulty].segments.Add(name, false);
                }
                else
                {
                    Difficulty d = new Difficulty()
                    {
                        time = speedTime[difficulty],
                        koeffSpeed = speedValue[difficulty]
                    };

                    d.segments.Add(name, false);

                    _difficultyRunner.AddDifficulty(difficulty, d);
                }

                GameObject go = Instantiate(_segmentPrefab, transform);
                go.name = name;
                Segment seg = go.GetComponent<Segment>();

                seg.Length = int.Parse(j["Length"].ToString());
                seg.Decor = j["Décor"].ToString();
                seg.Difficulty = difficulty;

                // Each decor variant gets one holder with a copy of the variant for every block,
                // so the controller shows or hides a variant along the whole segment.
                List<GameObject> decors = _segmentsGO.FindAll(s => s.name.StartsWith(seg.Decor));
                // Variants are the decor prefabs whose names start with the segment's Décor value.
                seg.decorController.CreateDecors(decors.Count);
                for (int j1 = 0; j1 < decors.Count; j1++)
                {
                    GameObject variant = new GameObject(decors[j1].name);
                    variant.transform.SetParent(seg.decorController.transform, false);
                    // Places one copy per 12 cells, each 36 units further along, so a 36-cell
                    // segment gets copies at x 0, 36 and 72. Integer division drops any remainder.
                    for (int i = 0; i < seg.Length / 12; i++)
                    {
                        GameObject item = Instantiate(decors[j1], variant.transform);
                        item.transform.localPosition = new Vector3(i * LenghtSegment, 0, 0);
                    }
                    seg.decorController.AddDecor(j1, variant);
                }

                // Creates new height map object for segment
                Dictionary<int, List<float>> heightMap = CreateDefaultHeightMap(seg.Length);

                // Track holds one array per lane, and each item is a single-key object mapping an
                // obstacle prefab name to its cell index.
                JArray jTrack = JArray.Parse(j["Track"].ToString());
                for (int i = 0; i < jTrack.Count; i++)
                {
                    JArray lane = JArray.Parse(jTrack[i].ToString());
                    for (int y = 0; y < lane.Count; y++)
                    {
                        JObject obs = JObject.Parse(lane[y].ToString());
                        string oName = obs.Properties().ToArray()[0].Name;
                        int oPos = int.Parse(obs[oName].ToString());

                        GameObject ob = _obstaclesGO.Find(o => o.name == oName);
                        GameObject item = Instantiate(ob, seg.obstacles.transform);
                        // The height map is raised here, before any coin is parsed, so coins over
                        // terraces read the raised heights.
                        UpdateHeightMap(heightMap, oName, i, oPos);

                        // Lane i is placed at z = -(i - 1) * cell depth, so lane 0 lies at +depth,
                        // lane 1 at 0 and lane 2 at -depth. This matches the lane split AIRunner
                        // uses.
                        item.transform.position = new Vector3(_segmentPosX + oPos * _runnerController.SizeCell.x, 0, -(i - 1) * _runnerController.SizeCell.y);
                    }
                }
                JArray jCoins = JArray.Parse(j["Coins"].ToString());
                for (int i = 0; i < jCoins.Count; i++)
                {
                    JArray lane = JArray.Parse(jCoins[i].ToString());
                    for (int y = 0; y < lane.Count; y++)
                    {
                        JObject obs = JObject.Parse(lane[y].ToString());
                        string oName = obs.Properties().ToArray()[0].Name;
                        int oPos = int.Parse(obs[oName].ToString());

                        CreateCoin(oName, oPos, i, seg, jCoins, heightMap);
                    }
                }

                JArray jPath = JArray.Parse(j["Path"].ToString());
                // The path has one cell per segment cell. Each Path item's key is a one-character
                // cell type and its value is the cell index, and the lane index i is stored as the
                // cell's path.
                PathRunner path = new PathRunner(seg.Length, name);
                for (int i = 0; i < jPath.Count; i++)
                {
                    JArray lane = JArray.Parse(jPath[i].ToString());
                    for (int y = 0; y < lane.Count; y++)
                    {
                        JObject obs = JObject.Parse(lane[y].ToString());
                        string key = obs.Properties().ToArray()[0].Name;
                        string value = JToken.Parse(obs.ToString())[key].ToString();

                        path.SetCellPath(int.Parse(value), char.Parse(key), i);
                    }
                }
                seg.SetPath(path);

                // Segments stay inactive until LoadSegment or LoadTutorial picks them.
                go.SetActive(false);

                _segmentsScene.Add(go.name, go);
            }
        }

        /// <summary>
        /// Builds three lanes, each holding one height per cell, all starting at 1.
        /// </summary>
        private Dictionary<int, List<float>> CreateDefaultHeightMap(int segmentLength)
        {
            var heightMap = new Dictionary<int, List<float>>
            {
                [0] = new List<float>(),
                [1] = new List<float>(),
                [2] = new List<float>()
            };

            MaybeIEnumerable.ForEach(heightMap.Values, value =>
            {
                for (int i = 0; i < segmentLength; i++)
                {
                    const float baseHeight = 1f;
                    value.Add(baseHeight);
                }
            });

            return heightMap;
        }

        /// <summary>
        /// Raises the heights of cells covered by terrace obstacles. Terrace1_2 and Terrace2_2 set
        /// their own cell and the next to 2.5, and TerraceUp1 sets the next cell to 1.8. A name
        /// that also contains _4 sets the two cells after that to 2.5, e.g. TerraceUp1_4 at cell 5
        /// gives cell 6 a height of 1.8 and cells 7 and 8 a height of 2.5.
        /// </summary>
        private void UpdateHeightMap(Dictionary<int, List<float>> heightMap, string elementName, int trackNumber, int objectPosition)
        {
            List<float> targetTrack = heightMap[trackNumber]; // treck to update

            if (elementName.Contains("Terrace1_2") || elementName.Contains("Terrace2_2"))
            {
                targetTrack[objectPosition] = 2.5f;
                targetTrack[objectPosition + 1] = 2.5f;
            }
            if (elementName.Contains("TerraceUp1"))
            {
                targetTrack[objectPosition + 1] = 1.8f;

                if (elementName.Contains("_4"))
                {
                    targetTrack[objectPosition + 2] = 2.5f;
                    targetTrack[objectPosition + 3] = 2.5f;
                }
            }
        }

        private void CreateCoin(string coinName, int coinPosition, int trackNumder, Segment seg, JArray jCoins, Dictionary<int, List<float>> heightMap)
        {
            float coinX = GetCoinPositionX(coinPosition);
            float coinZ = GetCoinPositionZ(trackNumder);
            // The base height comes from the height map at this lane and cell, so coins over
            // terraces sit higher.
            float coinHeight = heightMap[trackNumder][coinPosition];

            if (coinName.Equals("Coins"))
            {
                // Spawning a single coin

                GameObject coin = Instantiate(_coinPrefab, seg.coins.transform);
                coin.transform.position = new Vector3(coinX, 0, coinZ);
                SetCoinHeight(coin, coinHeight);
            }
            else if (coinName.Equals("CoinsJump"))
            {
                // Spawning a curve coins

                float delta = _runnerController.SizeCell.x / _curveCoinCount;

                delta *= _difficultyStep[seg.Difficulty];

                for (int i = 0; i <= _curveCoinCount; i++)
                {
                    GameObject coin = Instantiate(_coinPrefab, seg.coins.transform);
                    coin.transform.position = new Vector3((GetCoinPositionX(coinPosition - 1) + _runnerController.SizeCell.x) + i * delta, 0, coinZ);
                    SetCoinHeight(coin, coinHeight + _curveMaxHeight * _MoneyCurve.Evaluate(i / (float)_curveCoinCount));
                }
            }

            // creating adjacent coins
            int adjacentTrackNumber = trackNumder + 1;
            // Only lanes 0 to 2 exist, and both neighbours are checked, so a coin in lane 1 can
            // bridge to lanes 0 and 2.
            if (adjacentTrackNumber <= 2)
            {
                CreatAdjacentCoin(coinPosition, trackNumder, adjacentTrackNumber, jCoins, seg, coinHeight);
            }
            adjacentTrackNumber = trackNumder - 1;
            if (adjacentTrackNumber >= 0)
            {
                CreatAdjacentCoin(coinPosition, trackNumder, adjacentTrackNumber, jCoins, seg, coinHeight);
            }
        }

        /// <summary>
        /// Adds one bridging coin halfway in x and z between this coin and each coin in the
        /// adjacent lane exactly one cell ahead, at this coin's height. E.g. lane 1 cell 4 with
        /// lane 0 cell 5 gives a coin at cell 4.5, halfway towards lane 0. The adjacent lane is
        /// re-parsed from the JSON on every call.
        /// </summary>
        private void CreatAdjacentCoin(int coinPosition, int trackNumder, int adjacentTrackNumber, JArray jCoins, Segment seg, float minHeight)
        {
            JArray lane = JArray.Parse(jCoins[adjacentTrackNumber].ToString());
            MaybeIEnumerable.ForEach(lane, (JToken coinItem) =>
            {
                JObject obs = JObject.Parse(coinItem.ToString());
                string coinName = obs.Properties().ToArray()[0].Name;
                int currCoinPosition = int.Parse(obs[coinName].ToString());

                // !!! Normal or curve coin is only 1 step ahead
                if (currCoinPosition - 1 == coinPosition)
                {
                    float nextCoinX = GetCoinPositionX(currCoinPosition);
                    float nextCoinZ = GetCoinPositionZ(adjacentTrackNumber);

                    float coinXDelta = (nextCoinX - GetCoinPositionX(coinPosition)) / 2;
                    float coinZDelta = (nextCoinZ - GetCoinPositionZ(trackNumder)) / 2;

                    GameObject adjacentCoin = Instantiate(_coinPrefab, seg.coins.transform);
                    adjacentCoin.transform.position = new Vector3(GetCoinPositionX(coinPosition) + coinXDelta, 0, GetCoinPositionZ(trackNumder) + coinZDelta);
                    SetCoinHeight(adjacentCoin, minHeight);
                }
            });
        }

        private float GetCoinPositionX(int coinPosition)
        {
            // The world x of a cell is the track end plus the cell index times the cell width.
            return _segmentPosX + coinPosition * _runnerController.SizeCell.x;
        }
        private float GetCoinPositionZ(int trackNumder)
        {
            return -(trackNumder - 1) * _runnerController.SizeCell.y;
        }
        private void SetCoinHeight(GameObject coin, float height)
        {
            Coin c = coin.GetComponent<Coin>();
            c.SetHeight(height);
        }

        //VIEW
        public void ReloadScene()
        {
            // Restarts at x 0 and difficulty 0. It disables every loaded segment, marks every name
            // of every level as not in use and loads a fresh regular set. The level loop expects
            // difficulty keys to run from 0 to Count - 1.
            _lastDecor = string.Empty;
            _segmentPosX = 0f;
            _difficultyRunner.ResetDifficulty();

            foreach (Segment seg in _segments)
            {
                seg.DisableSegment();
            }

            for (int i = 0; i < _difficultyRunner.Difficulty.Count; i++)
            {
                Difficulty d = _difficultyRunner.Difficulty[i];
                List<string> keys = d.segments.Keys.ToList();
                foreach (string key in keys)
                {
                    d.segments[key] = false;
                }
            }

            _segments = new List<Segment>();

            LoadScene(false);
        }
        private void SpeedTimeParse(List<float> list, JArray jArray)
        {
            // Appends the values in order, so the list index equals the difficulty index.
            foreach (JToken t in jArray)
            {
                list.Add(float.Parse(t.ToString()));
            }
        }
        public void LoadScene(bool loadTutorial)
        {
            // Loads _countLoadSegment segments, either all tutorial or all regular.
            for (int i = 0; i < _countLoadSegment; i++)
            {
                if (loadTutorial)
                {
                    LoadTutorial();
                }
                else
                {
                    LoadSegment();
                }
            }
        }

        public void ReloadSegment()
        {
            // Recycles the oldest segment and appends a new one at the end. A spawned copy, whose
            // name contains Clone, has no level entry to clear.
            Segment seg = _segments[0];
            if (!seg.name.Contains("Clone"))
            {
                // seg.Difficulty holds the level the segment was drawn from, so the name is
                // cleared in the same dictionary that marked it in use.
                Difficulty d = _difficultyRunner.Difficulty[seg.Difficulty];
                d.segments[seg.name] = false;
            }
            _segments.RemoveAt(0);

            seg.DisableSegment();

            LoadSegment();
        }
        private void LoadSegment()
        {
            Difficulty d = _difficultyRunner.Difficulty[_difficultyRunner.IndexDifficulty];
            List<string> keys = d.segments.Keys.ToList();

            // With probability _procDecorSegment the candidates are segments whose names contain
            // the last decor; otherwise they are segments whose names do not. Only names not in
            // use are kept.
            float segmentDecorProc = Random.Range(0, 1f);

            List<string> decors = new List<string>();
            SetDecor(d.segments, decors, segmentDecorProc < _procDecorSegment);

            if (decors.Count == 0)
            {
                // Falls back to every name in the level, and the loop below then drops those
                // already in use.
                decors = new List<string>(keys);
            }

            foreach (string key in keys)
            {
                if (decors.Contains(key) && d.segments[key])
                {
                    decors.Remove(key);
                }
            }

            GameObject go;
            if (decors.Count == 0)
            {
                // When every segment is in use a copy of a random track segment is spawned and
                // loaded instead. Instantiate copies only serialized fields, so the copy gets the
                // source's path and its own decor variants set again.
                Segment source = _segments[Random.Range(0, _segments.Count - 1)];
                go = Instantiate(source.gameObject, transform);
                Segment copy = go.GetComponent<Segment>();
                copy.SetPath(source.GetPath());
                Transform decorRoot = copy.decorController.transform;
                copy.decorController.CreateDecors(decorRoot.childCount);
                for (int k = 0; k < decorRoot.childCount; k++)
                {
                    copy.decorController.AddDecor(k, decorRoot.GetChild(k).gameObject);
                }
            }
            else
            {
                string path = decors[Random.Range(0, decors.Count)];
                d.segments[path] = true;

                // Draws a pooled segment at random and marks it in use until ReloadSegment or
                // ReloadScene clears it.
                go = _segmentsScene[path];
            }
            go.SetActive(true);

            // The segment is placed at the current track end, which then advances by its length
            // times the cell width, e.g. 36 cells of width 3 move it by 108. PositonX therefore
            // stores the segment's end x.
            go.transform.localPosition = new Vector3(_segmentPosX, 0f, 0f);

            Segment segment = go.GetComponent<Segment>();

            _lastDecor = segment.Decor.Replace("Decor", string.Empty);

            _segmentPosX += segment.Length * _runnerController.SizeCell.x;
            segment.PositonX = _segmentPosX;
            segment.Difficulty = _difficultyRunner.IndexDifficulty;

            // The first segment after a reset comes from level 0. The index then moves to 1, so
            // later loads use level 1 or higher.
            if (_difficultyRunner.IndexDifficulty == 0)
            {
                _difficultyRunner.IncrementDifficulty();
            }

            segment.decorController.EnableDecor();

            _segments.Add(segment);
        }

        private void LoadTutorial()
        {
            // Works like LoadSegment but always uses level 0, always prefers the last decor and
            // takes the first candidate instead of a random one. It has no copy fallback, so it
            // needs a level 0 segment that is not in use.
            Difficulty d = _difficultyRunner.Difficulty[0];
            List<string> keys = d.segments.Keys.ToList();

            List<string> decors = new List<string>();
            SetDecor(d.segments, decors, true);

            if (decors.Count == 0)
            {
                decors = new List<string>(keys);
            }

            foreach (string key in keys)
            {
                if (decors.Contains(key) && d.segments[key])
                {
                    decors.Remove(key);
                }
            }
            
            string path = decors[0];
            d.segments[path] = true;

            GameObject go = _segmentsScene[path];
            go.SetActive(true);

            go.transform.localPosition = new Vector3(_segmentPosX, 0f, 0f);

            Segment segment = go.GetComponent<Segment>();

            _lastDecor = segment.Decor.Replace("Decor", string.Empty);

            _segmentPosX += segment.Length * _runnerController.SizeCell.x;
            segment.PositonX = _segmentPosX;
            segment.Difficulty = 0;

            if (_difficultyRunner.IndexDifficulty == 0)
            {
                _difficultyRunner.IncrementDifficulty();
            }

            segment.decorController.EnableDecor();

            _segments.Add(segment);
        }

        public void ClearObstacles()
        {
            // Hides every child of the oldest segment's Obstacles object.
            Transform seg = _segments[0].transform;
            Transform obs = seg.Find("Obstacles");
            foreach (Transform o in obs)
            {
                o.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Adds each name not in use whose Contains(_lastDecor) result equals isContains.
        /// </summary>
        private void SetDecor(Dictionary<string, bool> segments, ICollection<string> decors, bool isContains)
        {
            foreach (KeyValuePair<string, bool> s in segments)
            {
                if (s.Key.Contains(_lastDecor) == isContains && !s.Value)
                {
                    decors.Add(s.Key);
                }
            }
        }

        public void UpdatePathAi()
        {
            // Hands the AI the second segment's path and its transform x, truncated to an int.
            // Index 1 is the segment after the oldest, so at least two must be loaded.
            OnUpdatePathAi?.Invoke(_segments[1].GetComponent<Segment>().GetPath(), (int) _segments[1].transform.position.x);
        }

        public void ResetPathAi()
        {
            // A null path makes AIRunner.UpdateAi return before steering.
            OnUpdatePathAi?.Invoke(null, 0);
        }
    }
    /// <summary>
    /// Stores path cells in an array with one slot per segment cell. GetCellPath returns a new
    /// default cell (lane 0, no type) for negative indices; otherwise it returns the stored entry,
    /// which is null for any cell the Path data never set.
    /// </summary>
    public class PathRunner
    {
        private readonly CellPath[] _path;

        public PathRunner(int lenth, string name)
        {
            NameSegment = name;
            _path = new CellPath[lenth];
        }

        public string NameSegment { get; private set; }

        public void SetCellPath(int i, char type, int path)
        {
            _path[i] = new CellPath { type = type, path = path };
        }

        public CellPath GetCellPath(int i)
        {
            if (i < 0) return new CellPath();
            return _path[i];
        }
    }
    /// <summary>
    /// path is the lane index and type is a one-character marker, and AIRunner treats 'j' as a
    /// jump.
    /// </summary>
    public class CellPath
    {
        public int path;
        public char type;
    }
}
