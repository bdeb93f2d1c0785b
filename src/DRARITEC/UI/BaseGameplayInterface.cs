/*
 * Turns touch input into player movement. Start finds an IGameUiInput among the children, inactive
 * ones included, and subscribes to press and drag. Press down and drag both steer the PlayerAgent
 * toward the touch point as seen from the screen center and start it moving; release stops it.
 */
namespace DRARITEC.UI
{
    using DRARITEC.Interactivity.Character;
    using DRARITEC.UserInput;
    using UnityEngine;

    public class BaseGameplayInterface : Interface
    {
        private IGameUiInput _userInput;
        public virtual PlayerAgent PlayerAgent { get; set; }

        /// <summary>
        /// Blocks press and drag only; a release still stops the agent, so blocking cannot leave it
        /// walking.
        /// </summary>
        public bool IsInputBlocked { get; set; }

        public virtual void Start()
        {
            _userInput = GetComponentInChildren<IGameUiInput>(true);
            _userInput.OnPressUp += InputOnPressUp;
            _userInput.OnPressDown += InputOnPressDown;
            _userInput.OnDrag += InputOnDrag;
        }

        private void InputOnDrag(Vector2 delta, Vector2 pos)
        {
            if (IsInputBlocked)
            {
                return;
            }
            
            if (PlayerAgent == null)
            {
                return;
            }
            // Integer halves: on a 1080x1920 screen the center is (540, 960), and a touch at (540,
            // 1500) gives direction (0, 1).
            var center = new Vector2(Screen.width / 2, Screen.height / 2);
            var direction = (pos - center).normalized;
            PlayerAgent.MoveDirection(direction);
            PlayerAgent.Move(move: true);
        }

        private void InputOnPressDown(Vector2 pos)
        {
            if (IsInputBlocked)
            {
                return;
            }
            
            if (PlayerAgent == null)
            {
                return;
            }
            var center = new Vector2(Screen.width / 2, Screen.height / 2);
            var direction = (pos - center).normalized;
            PlayerAgent.MoveDirection(direction);
            PlayerAgent.Move(move: true);
        }

        private void InputOnPressUp(Vector2 delta)
        {
            if (PlayerAgent == null)
            {
                return;
            }
            PlayerAgent.Move(move: false);
        }

    }
}
