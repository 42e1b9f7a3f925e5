/*
 * Keeps the saved level counter in PlayerPrefs under "LEVEL" and, on Start, spawns the matching
 * level prefab under levelsParent; the UI's next-level event increments and saves the counter.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ElvoDex;
public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    [Header(" Settings ")]
    [SerializeField] private Transform levelsParent;
    [SerializeField] private GameObject[] levels;
    public int level;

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
      
        // Reads the stored counter before Start builds the level; a missing key reads as 0.
        LoadData();
        UIManager.onNextLevelButtonPressed += SetNextLevel;
    }

    private void OnDestroy()
    {
        UIManager.onNextLevelButtonPressed -= SetNextLevel;
    }

    private void Start()
    {
        GenerateLevel();
    }

    private void GenerateLevel()
    {
    
        // Wraps the counter so play loops through the prefabs: level 7 with 5 prefabs gives index
        // 2.
        int levelIndex = level % levels.Length;
        Instantiate(levels[levelIndex], levelsParent);
    }

    private void IncreaseLevelIndex()
    {
        level++;
        SaveData();
    }
   void SetNextLevel()
    {
        IncreaseLevelIndex();
    }

    public void LoadData()
    {
        level = PlayerPrefs.GetInt("LEVEL");
    }

    public void SaveData()
    {
        PlayerPrefs.SetInt("LEVEL", level);
    }

    private void NextLevel()
    {
        Debug.Log("NextLevel");
        AndroidTool.single.Ad2Func();

        SceneManager.LoadScene(0);
    }
}
