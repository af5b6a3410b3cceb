/*
 * Runs the title scene. On Awake it settles the language, shows the matching title art, asks the
 * game manager for permissions and its loading image, and fills the intro labels. ContinuedGame,
 * reached from the Android plugin once analytics consent is resolved, logs a one-time intro event,
 * starts the plugins and begins a two-second delay. After that delay the touch prompt appears, and
 * Update waits for the first Fire1 press, which shows the loading image and loads the "Game" scene
 * asynchronously once. The static Instance lets the plugin code reach this object without a
 * reference.
 */
using UnityEngine;
using System.Collections;

public class IntroContoller : MonoBehaviour
{
    protected static IntroContoller instance;

    /// <summary>
    /// Set on the first accepted press, so further presses during loading start no second load.
    /// </summary>
    bool m_LoadScene;

    public UILabel m_UILabelSaveMessage;
    public UILabel m_UILabelVersionCode;
    public UILabel m_UILabelStartToTouch;

    public GameObject m_Title_KR;
    public GameObject m_Title_US;
    public GameObject m_Title_CN;
    public GameObject m_Title_TW;

    public Languages m_Language;
    public bool m_LanguageTest;

    /// <summary>
    /// Awake assigns the instance; before that, the getter falls back to searching the scene and
    /// returns null if no controller exists.
    /// </summary>
    public static IntroContoller Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (IntroContoller)FindObjectOfType(typeof(IntroContoller));
            }
            return instance;
        }
    }

    /// <summary>
    /// Starts true, so input is ignored until Delay has finished.
    /// </summary>
    bool m_Delayed = true;
    //System Method
    void Awake()
    {
        instance = this;
        m_Delayed = true;

        // "NONE" means no language has been chosen yet. Only then is the device language mapped,
        // so a stored choice is not overwritten here. Chinese and ChineseSimplified both map to
        // "CN", and any unlisted language falls back to "US".
        if(SingletonMonoBehaviour<TableManager>.Instance.Language == "NONE")
        {
            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                SingletonMonoBehaviour<TableManager>.Instance.Language = "KR";
            }
            else if(Application.systemLanguage == SystemLanguage.Japanese)
            {
                SingletonMonoBehaviour<TableManager>.Instance.Language = "JP";
            }
            else if(Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                SingletonMonoBehaviour<TableManager>.Instance.Language = "CN";
            }
            else if(Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                SingletonMonoBehaviour<TableManager>.Instance.Language = "TW";
            }
            else if(Application.systemLanguage == SystemLanguage.Vietnamese)
            {
                SingletonMonoBehaviour<TableManager>.Instance.Language = "VN";
            }
            else if(Application.systemLanguage == SystemLanguage.Indonesian)
            {
                SingletonMonoBehaviour<TableManager>.Instance.Language = "ID";
            }
            else if(Application.systemLanguage == SystemLanguage.Thai)
            {
                SingletonMonoBehaviour<TableManager>.Instance.Language = "TR";
            }
            else
            {
                SingletonMonoBehaviour<TableManager>.Instance.Language = "US";
            }
        }
        

        // titleInfo setting
        if (SingletonMonoBehaviour<TableManager>.Instance.Language == "KR" ) // KOREAN
        {
            if(m_Title_KR)
            {
                m_Title_KR.SetActive(true);
            }

            if(m_Title_US)
            {
                m_Title_US.SetActive(false);
            }

            if(m_Title_CN)
            {
                m_Title_CN.SetActive(false);
            }

            if(m_Title_TW)
            {
                m_Title_TW.SetActive(false);
            }
        }
        else if(SingletonMonoBehaviour<TableManager>.Instance.Language == "CN")
        {
            if(m_Title_KR)
            {
                m_Title_KR.SetActive(false);
            }
            
            if(m_Title_US)
            {
                m_Title_US.SetActive(false);
            }
            
            if(m_Title_CN)
            {
                m_Title_CN.SetActive(true);
            }
            
            if(m_Title_TW)
            {
                m_Title_TW.SetActive(false);
            }
        }
        else if(SingletonMonoBehaviour<TableManager>.Instance.Language == "TW")
        {
            if(m_Title_KR)
            {
                m_Title_KR.SetActive(false);
            }
            
            if(m_Title_US)
            {
                m_Title_US.SetActive(false);
            }
            
            if(m_Title_CN)
            {
                m_Title_CN.SetActive(false);
            }
            
            if(m_Title_TW)
            {
                m_Title_TW.SetActive(true);
            }
        }
        else // DEFAULT LANGUAGE -> ENGLISH
        {
            if(m_Title_KR)
            {
                m_Title_KR.SetActive(false);
            }
            
            if(m_Title_US)
            {
                m_Title_US.SetActive(true);
            }
            
            if(m_Title_CN)
            {
                m_Title_CN.SetActive(false);
            }
            
            if(m_Title_TW)
            {
                m_Title_TW.SetActive(false);
            }
        }

        SingletonMonoBehaviour<GameManager>.Instance.RequestPermission();
        SingletonMonoBehaviour<GameManager>.Instance.LoadingImageInit();
        
        UISetting();
    }

    void UISetting()
    {
        if(m_UILabelVersionCode)
        {
            m_UILabelVersionCode.text = "Version." + Application.version;
        }

        if(m_UILabelSaveMessage)
        {
            m_UILabelSaveMessage.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Intro_SaveMessage",string.Empty);
        }
        
        if(m_UILabelStartToTouch)
        {
            m_UILabelStartToTouch.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Intro_StartToTouch",string.Empty);
            
            // The start prompt stays hidden until Delay shows it, matching the period in which
            // touches are ignored.
            if(m_UILabelStartToTouch.gameObject.activeSelf == true)
            {
                m_UILabelStartToTouch.gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {

    }

    public void ContinuedGame()
    {
        // "F" is the default when the key is absent; once it holds "Y", or any other value, the
        // intro event is not sent again on this device. The flag is written whether or not
        // anything was sent, since SendEvent returns silently when analytics is off.
        if(PlayerPrefs.GetString("AnalyticsWriteIntro", "F") == "F")
        {
            SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent(
                "유저이탈체크",
                "인트로",
                string.Empty,
                1,
                false
            );

            PlayerPrefs.SetString("AnalyticsWriteIntro", "Y");
        }

        SingletonMonoBehaviour<GameManager>.Instance.OnPluginInit();
        StartCoroutine("Delay");
    }

    IEnumerator Delay()
    {
        // Two seconds after ContinuedGame, the prompt appears and input is accepted.
        yield return new WaitForSeconds(2.0f);

        if(m_UILabelStartToTouch)
        {
            m_UILabelStartToTouch.gameObject.SetActive(true);
        }

        m_Delayed = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(m_Delayed == false)
        {
            if(Input.GetButtonDown("Fire1"))
            {
                if(m_LoadScene == false)
                {
                    m_LoadScene = true;
                    // Started by name, with "Game" as its single argument.
                    StartCoroutine("OnLoadLevel","Game");
                }
            }
        }
    }

    IEnumerator OnLoadLevel(string level)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoadImage();

        // The loading image is requested first and given one second before the scene load begins.
        yield return new WaitForSeconds(1.0f);

        AsyncOperation async = Application.LoadLevelAsync(level);

        // Yields once per frame until the asynchronous load reports that it is done.
        while(async.isDone == false)
        {
            yield return true;
        }
    }
}
