/*
 * Runs a card-matching game as a chain of levels read in order from MemoryConfig, and the last
 * level repeats once it is reached. Init builds each board: it pairs up card values, shuffles
 * them, inserts negated special-card values and creates one MemoryCard per grid cell. It then
 * briefly reveals a few random cards. CanDo and CardRevealed receive cards from outside. Two
 * normal flips form one move, checked by CheckMatch, while a special card resolves alone and
 * shifts the step count. Every move passes through CheckSteps, which ends the game via StepsLost
 * when steps run out, and a cleared board loads the next level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DRARITEC.Audio;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.Minigames
{
    public class MemoryController : MinigameBase
    {
        [TooltipAttribute("Only Unity Editor")]
        [SerializeField]
        private int currentLevel;

        [SerializeField]
        private float _initAnimDuration = 1f;
        [SerializeField]
        private DRARITEC.Audio.Sound _startLevel = DRARITEC.Audio.Sound.None;
        [SerializeField]
        private DRARITEC.Audio.Sound _finishLevel = DRARITEC.Audio.Sound.None;
        [SerializeField]
        private DRARITEC.Audio.Sound _flip = DRARITEC.Audio.Sound.None;
        [SerializeField]
        private DRARITEC.Audio.Sound _successPair = DRARITEC.Audio.Sound.None;
        [SerializeField]
        private DRARITEC.Audio.Sound _failPair = DRARITEC.Audio.Sound.None;
        [SerializeField]
        private DRARITEC.Audio.Sound _gameOver = DRARITEC.Audio.Sound.None;

        private int currentLevelNumber;
        [SerializeField]
        private MemoryCard originalCard;
        [SerializeField]
        private Sprite[] images;
        [SerializeField]
        private Sprite[] specialCard;
        [SerializeField]
        private Transform gameParent;
        [SerializeField]
        private GridLayoutGroup gameGrid;

        /// <summary>
        /// These defaults are replaced by InitFromMemoryConfig before any board is built.
        /// </summary>
        private int _gridRows = 2;
        private int _gridCols = 4;
        private int _stepsMax = 10;
        private int[] _specialCards;

        /// <summary>
        /// The pending pair: while _secondRevealed is set a match check is running and CanReveal is
        /// false.
        /// </summary>
        private MemoryCard _firstRevealed;
        private MemoryCard _secondRevealed;

        private int _score;

        /// <summary>
        /// Index of the MemoryConfig level the next Init will load.
        /// </summary>
        private int _memoryConfigStep;
        /// <summary>
        /// Steps used on this level, against the budget in _stepsMax.
        /// </summary>
        private int _currentSteps;
        private int _helpMax;
        private IMinigameTutorialController _tutorial;

        [Dependency]
        public MemoryConfig MemoryConfig { get; set; }

        public MemoryCard LastClickCard { get; private set; }

        private List<MemoryCard> _memoryCards;
        public List<MemoryCard> MemoryCards
        {
            get { return _memoryCards; }
        }

        public bool CanReveal
        {
            get { return _secondRevealed == null; }
        }

        /// <summary>
        /// The tutorial is initialized before Init, because Init's coroutine asks _tutorial.Active
        /// and calls PlayNextStep.
        /// </summary>
        void Start()
        {
            
            _memoryConfigStep = 0;
            _memoryCards = new List<MemoryCard>();
            _tutorial = GetComponent<IMinigameTutorialController>();
            _tutorial.Initialize(this);
            Init();
        }

        /// <summary>
        /// Waits one second and then, if helps are allowed and no tutorial is running, flips
        /// _helpMax distinct random cards face up for half a second.
        /// </summary>
        public IEnumerator StartRandsomHelp()
        {
            yield return new WaitForSeconds(1f);
            var randIndex = new List<int>();
            if (_helpMax > 0 && !_tutorial.Active())
            {
               var b = true;

                // The loop ends only once _helpMax distinct indices are found, so _helpMax must
                // not exceed rows times columns.
                while (b)
	            {
		            // Integer Random.Range excludes the upper bound, so rand is a valid card
		            // index.
		            var rand = UnityEngine.Random.Range(0, _gridRows * _gridCols);
		            if (randIndex.Any())
		            {
		                var matchIndex = randIndex.Contains(rand);
		                if (!matchIndex)
		                {
		                    randIndex.Add(rand);
		                }
		            }
		            else
		            {
		                randIndex.Add(rand);
		            }

		            if (randIndex.Count == _helpMax)
		            {
		                b = false;
		            }
	            }

		        foreach (var rand in randIndex)
		        {
		            // Indices follow _memoryCards order, which is the order the cards were
		            // created.
		            var item = _memoryCards.ElementAt(rand);
		            item.AnimateRevealCard();
		            StartCoroutine(UnrevealCard(item));
		        }
                
            }

            // The start sound and the first tutorial step run whether or not any help was shown.
            _startLevel.Play();
            _tutorial.PlayNextStep();
        }

        /// <summary>
        /// Loads level _memoryConfigStep and advances the index except on the last entry; with
        /// three levels the boards load levels 0, 1, 2, 2, 2 and so on.
        /// </summary>
        private void InitFromMemoryConfig()
        {
            var lvl = MemoryConfig.MemoryLvls[_memoryConfigStep];
            this._stepsMax = lvl.Steps;
            _currentSteps = 0;
            _helpMax = lvl.Helps;
            _gridCols = lvl.BoardX;
            _gridRows = lvl.BoardY;
            _specialCards = lvl.SpecialCards;
            // The grid layout's constraint count follows the row count from the config.
            gameGrid.constraintCount = _gridRows;

            currentLevelNumber = MemoryConfig.MemoryLvls[_memoryConfigStep].Lvl;
            
            Debug.Log("Current lvl: " + currentLevelNumber );
		    if (_memoryConfigStep < MemoryConfig.MemoryLvls.Count() - 1)
		    {
                _memoryConfigStep++;
            }
            
        }

        private void Init()
        {
            InitFromMemoryConfig();
            // The board starts at x = Screen.width and its world x is tweened to half the screen
            // width over _initAnimDuration.
            RectTransform rt = (RectTransform)gameParent.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector3(Screen.width, 0f);

            gameParent.gameObject.transform.DOMoveX(Screen.width / 2, _initAnimDuration);

            // Old card objects are destroyed by DestroyObjects before Init runs again, so only the
            // list needs clearing here.
            _memoryCards.Clear();
            _scorePanel.ChangeStep(_stepsMax, _currentSteps);

            var originPos = originalCard.transform.position;

            var specCardLength = _specialCards == null ? 0 : _specialCards.Length;
            // An odd count leaves one value without a partner; for example, a 3x3 board with no
            // special cards gives values 0,0,1,1,2,2,3,3,4.
            if ((_gridCols * _gridRows - specCardLength) % 2 != 0)
            {
                Debug.LogWarning("INCORRECT CONFIG: col*rows - specCard is not even");
            }
            
            var cardNumbers = new int[_gridCols * _gridRows - specCardLength];
            

            // Each value is written twice (i/2) to make pairs, wrapping once past the image count:
            // with 8 cards and 3 images, values 3,3 become |3-3| = 0, giving 0,0,1,1,2,2,0,0. This
            // keeps indices inside images only while the pair count is at most twice
            // images.Length.
            for (int i = 0; i < (_gridCols * _gridRows - specCardLength); i++)
            {
                var val = i/2;
                if (val > images.Length - 1)
                {
                    val = Mathf.Abs(val - images.Length);
                }
                cardNumbers[i] = val;
            }
            cardNumbers = ShuffleArray(cardNumbers);
            var cards = cardNumbers.ToList();
            
            // Special values are stored negated so the sign marks them. A 0 can't be told apart
            // that way, hence the warning. Count + 1 as the exclusive bound lets a special card
            // also land at the end of the list.
            if (_specialCards != null)
            {
                for (int i = 0; i < _specialCards.Length; i++)
                {
                    if (_specialCards[i] == 0)
                    {
                        Debug.LogWarning("SPECIAL CARD CANT'T BE VALUE 0");
                    }
                    var rnd = UnityEngine.Random.Range(0, cards.Count + 1);
                    cards.Insert(rnd, _specialCards[i]*-1);
                }
            }
            
       

            // Every cell index from 0 to cols*rows-1 is visited exactly once, and cards holds
            // exactly that many values.
            for (int i = 0; i < _gridCols; i++)
            {
                for (int j = 0; j < _gridRows; j++)
                {
                    var card = Instantiate(originalCard);
                    card.transform.parent = gameParent;
                    card.transform.localScale = Vector3.one;

                    var index = j * _gridCols + i;
                    
                    var cardVal = cards.ToArray()[index];
                    // A stored -k uses specialCard[k-1], so -2 picks specialCard[1]; normal values
                    // index images directly.
                    if (cardVal < 0)
                    {
                        card.SetCard(cardVal, specialCard[cardVal*-1-1], this);
                        card.IsSpecialCard = true;
                    }
                    else
                    {
                        card.SetCard(cardVal, images[cardVal], this);
                    }
                    
                    _memoryCards.Add(card);
                }
            }
            StartCoroutine(StartRandsomHelp());
        }

        /// <summary>
        /// Fisher–Yates shuffle on a copy: each position swaps with a random position from itself
        /// to the end, and the input array is left unchanged.
        /// </summary>
        private int[] ShuffleArray(int[] numbers)
        {
            int[] newArray = numbers.Clone() as int[];
            for (int i = 0; i < newArray.Length; i++)
            {
                int tmp = newArray[i];
                int r = UnityEngine.Random.Range(i, newArray.Length);
                newArray[i] = newArray[r];
                newArray[r] = tmp;
            }
            return newArray;
        }

        public bool CanDo(MemoryCard card)
        {
            // Recorded before asking the tutorial, because MemoryTutorial.CanDo reads
            // LastClickCard to check that the highlighted card was clicked.
            LastClickCard = card;
            return _tutorial.CanDo();
        }

        public void CardRevealed(MemoryCard card)
        {
            _flip.Play();
            
            // A special card resolves alone. The step count changes by the card's Id overall: from
            // 5 steps with an Id of -2, CheckSteps makes 6, then 4, then 3.
            if (_firstRevealed == null && card.IsSpecialCard)
            {

                CheckSteps();
                
                _currentSteps += card.Id;
                _currentSteps--;

                // The budget is raised to match if the card pushes steps above it, so the panel
                // never shows more used steps than allowed.
                if (_currentSteps > _stepsMax)
                {
                    _stepsMax = _currentSteps;
                }
                
                _scorePanel.ChangeStep(_stepsMax, _currentSteps);

                StartCoroutine(SpecialMatchCard(card));
                return;

            }
            else if (_firstRevealed != null && card.IsSpecialCard)
            {
                CheckSteps();

                _currentSteps += card.Id;
                _currentSteps--;

                if (_currentSteps > _stepsMax)
                {
                    _stepsMax = _currentSteps;
                }

                _scorePanel.ChangeStep(_stepsMax, _currentSteps);
                
                _firstRevealed.Unreveal();

                StartCoroutine(SpecialMatchCard(card));
                _firstRevealed = null;
                return;
            }

            if (_firstRevealed == null)
            {
                _firstRevealed = card;
            }
            else
            {
                _secondRevealed = card;
                StartCoroutine(CheckMatch());
            }
        }

        /// <summary>
        /// Counts the move and then, after half a second so both faces are seen, removes a matching
        /// pair or turns a mismatch back.
        /// </summary>
        private IEnumerator CheckMatch()
        {
            CheckSteps();

            if (_firstRevealed.Id == _secondRevealed.Id)
            {
                // _score is never reset in this class, so the panel total runs across levels,
                // while CurrentScore goes to the result screen.
                _score++;
                CurrentScore++;
                _scorePanel.ChangeScore(_score);
                yield return new WaitForSeconds(0.5f);
                _successPair.Play();
                _firstRevealed.SetNonActive();
                _secondRevealed.SetNonActive();
                CheckGameEnd();

            }

            else
            {
                yield return new WaitForSeconds(0.5f);
                _failPair.Play();
                _firstRevealed.Unreveal();
                _secondRevealed.Unreveal();
            }

            // Clearing both slots makes CanReveal true again.
            _firstRevealed = null;
            _secondRevealed = null;
        }
        /// <summary>
        /// The same card can be queued twice, from CheckSteps' special-win loop and from
        /// CardRevealed, so a card that is already inactive is skipped.
        /// </summary>
        private IEnumerator SpecialMatchCard(MemoryCard card)
        {
            yield return new WaitForSeconds(0.5f);
            if (!card.IsActive)
            {
                yield break;
            }
            card.SetNonActive();
            CheckGameEnd();

        }

        private IEnumerator UnrevealCard(MemoryCard card)
        {
            yield return new WaitForSeconds(0.5f);
            card.Unreveal();
        }


        public IEnumerator StepsLost()
        {
            _gameOver.Play();
            yield return new WaitForSeconds(0.5f);
            Done();
        }

        /// <summary>
        /// Runs the base end of game first and then ends the tutorial; the tutorial step runs on
        /// every call, even though the base only acts once.
        /// </summary>
        public override void Done()
        {
            base.Done();
            _tutorial.CompleteTutorial();
        }

        /// <summary>
        /// True when 1 or 3 cards are still active and the first card flagged as special is one of
        /// them.
        /// </summary>
        private bool CheckLastSpecialCard()
        {
            if (_memoryCards.Count(x => x.IsActive) == 1 || _memoryCards.Count(x => x.IsActive) == 3)
            {
                if (_memoryCards.First(x => x.IsSpecialCard).IsActive)
                {
                    return true;
                }
            }

            return false;
        }

        private void CheckGameEnd()
        {
            //WIN
            if (!_memoryCards.Any(x => x.IsActive))
            {
                _finishLevel.Play();
                // DestroyObjects removes the board and calls Init, which loads the next level.
                StartCoroutine(DestroyObjects());
            }
        }

        private IEnumerator DestroyObjects()
        {
            yield return new WaitForSeconds(0.5f);
            foreach (Transform cell in gameParent)
            {
                Destroy(cell.gameObject);
            }
            
            Init();
        }

        /// <summary>
        /// Counts one step and decides whether running out of steps loses the game; in the cases
        /// where it returns early, the panel is not updated here.
        /// </summary>
        private void CheckSteps()
        {

            CheckLastSpecialCard();

            _currentSteps++;
            var specialCardcount = _memoryCards.Count(x => x.IsActive && x.IsSpecialCard);
            var cardCount = _memoryCards.Count(x => x.IsActive);
            // Also true when no cards are active, since both counts are then zero.
            if(_currentSteps >= _stepsMax && specialCardcount == cardCount)
            {
                //special win condition
                foreach (var item in _memoryCards.Where(x => x.IsActive))
                {
                    item.AnimateRevealCard();
                    StartCoroutine(SpecialMatchCard(item));
                }
                return;
            }
            else if (_currentSteps >= _stepsMax)
            {
                // With fewer than three active cards left, running out of steps does not lose the
                // game.
                if (_memoryCards.Count(x => x.IsActive) < 3)
                {
                    return;
                }
            }

            if (_currentSteps >= _stepsMax)
            {

                if (CheckLastSpecialCard())
                {
                    return;
                }
                
                StartCoroutine(StepsLost());
                return;
            }
            
            _scorePanel.ChangeStep(_stepsMax, _currentSteps);
        }
    }
}
