/*
 * Tutorial controller initialised with a minigame controller, then checked, advanced step by step
 * and completed; TypeStep lists step directions.
 */
namespace DRARITEC.DormeNo.Minigames {
    public interface IMinigameTutorialController {
        bool Active ();
        bool CanDo ();
        void Initialize (MinigameControllerBase controller);
        void PlayNextStep ();
        void CompleteTutorial ();
    }

    public enum TypeStep {
        None,
        Left,
        Right,
        Up
    }
}
