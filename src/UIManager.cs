using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ElvoDex
{
    /// <summary>
    /// The game scene's screens and progress bar. The scene starts in game state; the next-level
    /// button completes the level, and the level complete panel's next button loads the game scene
    /// again, where LevelManager builds the level it has just advanced to.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public delegate void OnNextLevelButtonPressed();
        public delegate void OnLevelCompleteSet(int level);
        public delegate void UpdateProgressBarDelegate(float value);

        public static UIManager instance;

        public static OnNextLevelButtonPressed onNextLevelButtonPressed;
        public static OnLevelCompleteSet onLevelCompleteSet;
        public static UpdateProgressBarDelegate updateProgressBarDelegate;

        enum State
        {
            Game,
            LevelComplete
        }
        private static State state;

        [Header(" Elements ")]
        [SerializeField] private GameObject levelCompletePanel;
        [SerializeField] private Slider progressBar;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }

            updateProgressBarDelegate += UpdateProgressBar;

            state = State.Game;
            levelCompletePanel.SetActive(false);
        }

        private void OnDestroy()
        {
            updateProgressBarDelegate -= UpdateProgressBar;
        }

        public static bool IsGame()
        {
            return state == State.Game;
        }

        public float GetProgressBarValue()
        {
            return progressBar.value;
        }

        private void UpdateProgressBar(float value)
        {
            progressBar.value = value;
        }

        public void NextLevelButtonCallback()
        {
            state = State.LevelComplete;
            levelCompletePanel.SetActive(true);
            onLevelCompleteSet?.Invoke(LevelManager.instance.level);
        }

        public void NextButtonCallback()
        {
            onNextLevelButtonPressed?.Invoke();
            SceneManager.LoadScene(1);
        }
    }
}
