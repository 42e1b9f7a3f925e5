/*
 * Drives the menu scene: it toggles the main and level-select panels, forwards button clicks to
 * AndroidTool, and writes the chosen level into LevelManager's saved counter before loading scene
 * 1. Levels 7 and 8 are gated by the PlayerPrefs keys levelLock7 and levelLock8, where 1 means
 * unlocked. Until then the level's first child stays active and a click goes to CallAdEvent, whose
 * callback stores 1 and hides that child.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class MainManager : MonoBehaviour
{
    public GameObject _main, _level,level7,level8,_More,_Privacy,_Conncet;

    private void Awake()
    {
        AndroidTool.single.IniVersion();

    }
    private void Start()
    {
        // Called by name after 0.4 seconds, so renaming InvokeUpdateVersion silently stops the
        // call.
        Invoke("InvokeUpdateVersion", 0.4f);
        _main.SetActive(true);
        _level.SetActive(false);

        // Any stored value other than 1, including a missing key, is rewritten as 0, so the checks
        // below see only 0 or 1.
        if (PlayerPrefs.GetInt("levelLock7")!=1)
        {

            PlayerPrefs.SetInt("levelLock7", 0);
        }
        if (PlayerPrefs.GetInt("levelLock8") != 1)
        {

            PlayerPrefs.SetInt("levelLock8", 0);
        }

        if (PlayerPrefs.GetInt("levelLock7")==0)
        {
             level7.transform.GetChild(0).gameObject.SetActive(true);

        }
        else
        {

            level7.transform.GetChild(0).gameObject.SetActive(false);
        }
        if (PlayerPrefs.GetInt("levelLock8") == 0)
        {
            level8.transform.GetChild(0).gameObject.SetActive(true);

        }
        else
        {

            level8.transform.GetChild(0).gameObject.SetActive(false);
        }


    }

    public void InvokeUpdateVersion()
    {
        AndroidTool.single.UpdateVersion(_Conncet, _More, _Privacy);
    }


    public void OnCLickStart()
    {
        _main.SetActive(false);
        _level.SetActive(true);

        AndroidTool.single.Ad2Func();

    }
    public void OnClickBack()
    {
        _main.SetActive(true);
        _level.SetActive(false);
    }
    public void OnClickLevel(int level)
    {
        // Relies on a LevelManager singleton already existing in this scene; saving lets LoadData
        // pick the value up again.
        LevelManager.instance.level = level;
        LevelManager.instance.SaveData();
        SceneManager.LoadScene(1);

        AndroidTool.single.Ad2Func();
    }
    public void OnClickLevel7Or8(int level)
    {

        // Arguments 6 and 7 map to levelLock7 and levelLock8; any other value does nothing.
        // Unlocking through the callback does not load the level, so a second click is needed.
        if (level==6)
        {
            if (PlayerPrefs.GetInt("levelLock7") == 1)
            {
                LevelManager.instance.level = level;
                LevelManager.instance.SaveData();
                SceneManager.LoadScene(1);
            }
            else
            {
                AndroidTool.single.CallAdEvent(AndroidToolEnum.VideoClick, Level7CallBack);

            }

        }
        if (level == 7)
        {
            if (PlayerPrefs.GetInt("levelLock8") == 1)
            {
                LevelManager.instance.level = level;
                LevelManager.instance.SaveData();
                SceneManager.LoadScene(1);
            }

            else
            {

                AndroidTool.single.CallAdEvent(AndroidToolEnum.VideoClick, Level8CallBack);
            }

        }
    }
   public void  Level7CallBack()
    {
        PlayerPrefs.SetInt("levelLock7",1);
        level7.transform.GetChild(0).gameObject.SetActive(false);

    }
    public void Level8CallBack()
    {
        PlayerPrefs.SetInt("levelLock8", 1);
        level8.transform.GetChild(0).gameObject.SetActive(false);
    }
    public void OnCLickExitGame()
    {
        AndroidTool.single.ExitCallBack();
    }
    public void OnCLickMoreGame()
    {
        AndroidTool.single.MoreGame();
    }
    public void OnCLickPrivacy()
    {
        AndroidTool.single.Yinsi();
    }
    public void OnCLickConnect()
    {
        AndroidTool.single.KeFu();
    }
}
