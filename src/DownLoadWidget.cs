/*
 * Drives the resource download screen from the flags and byte counts that ResourcesManager holds.
 * Start reads those flags once to pick which buttons, slider and tips show, wires the buttons, and
 * schedules GoHall. DownRes starts the server download on the first click only. Update then sums
 * per-file byte counts each frame to fill the slider. Once the download is done it loads the XML
 * data through CXMLInfoManager and sets isStart, so GoHall can send START_LOAD_MAINLUA.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class DownLoadWidget : MonoBehaviour
{
    public Text m_lbVersion;
    public Button m_btnClickDownLoad;
    public GameObject m_Tips;
    private Button m_btnGoHall;
    public GameObject m_Bg;
    public GameObject m_GoHall;
    public GameObject m_DownLoad;
    public Slider m_Slider;
    private ResourcesManager m_ResourcesManager;
    bool isStart;
    bool isDownLoad;
    float m_CountByte;
    float m_CurrDownLoadByte;
    /// <summary>
    /// Overwritten by VersionUpdate when a full package is needed.
    /// </summary>
    string downloadURL = "http://landlord-resources.telsavex.com";
    List<string> InfoKeys = new List<string>();
    public Button m_btnUrl;
    private void Start()
    {
        m_ResourcesManager = ResourcesManager.instance;
        Debug.Log("先判断是否需要强更:" + m_ResourcesManager.m_isNeedDownLoadBigVersion);
        if (m_ResourcesManager.m_isNeedDownLoadBigVersion)
        {

            transform.Find("TipsWidget").gameObject.SetActive(true);
            if(m_btnUrl == null)
            {
                m_btnUrl = transform.Find("TipsWidget/btnUrl").GetComponent<Button>();
            }
            // The delegate reads downloadURL at click time, so the address set later in
            // VersionUpdate is the one that opens.
            m_btnUrl.onClick.AddListener(delegate
            {
                Application.OpenURL(downloadURL);
            });
        }

        if (m_btnGoHall == null)
        {
            m_btnGoHall = transform.Find("btnGoHall").GetComponent<Button>();
        }
        if (m_btnGoHall)
        {
            // m_isVesion true shows the hall button and hides the download button and slider;
            // false does the reverse.
            m_btnGoHall.gameObject.SetActive(m_ResourcesManager.m_isVesion);
            m_btnGoHall.onClick.AddListener(delegate
            {
                GoHall();
            });
        }

        if (!m_ResourcesManager.m_isVesion)
        {
            m_Tips.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }


        if (m_GoHall)
        {
            m_GoHall.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }
        if (m_DownLoad)
        {
            m_DownLoad.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }


        if (m_btnClickDownLoad != null)
        {
            m_btnClickDownLoad.gameObject.SetActive(!m_ResourcesManager.m_isVesion);
            m_btnClickDownLoad.onClick.AddListener(delegate
            {
                DownRes();
            });
        }
        if (m_Slider != null)
        {
            m_Slider.gameObject.SetActive(!m_ResourcesManager.m_isVesion);
        }
        if (m_lbVersion != null)
        {
            m_lbVersion.text = string.Format("ResVersions:{0} ServerVersions:{1}", m_ResourcesManager.m_Version, m_ResourcesManager.m_ServerVersion);
        }
        // isStart starts equal to m_isVesion, so when resources are already current the delayed
        // GoHall below fires START_LOAD_MAINLUA about 0.25 seconds after Start, without a click.
        isStart = m_ResourcesManager.m_isVesion;
        VersionUpdate();

        Invoke("GoHall", 0.25f);
    }



    /// <summary>
    /// Acts only when a full package is needed: it hides both buttons, leaving the tips widget's
    /// URL button, and builds the link as GetResURL plus ServerVersion plus .apk.
    /// </summary>
    public void VersionUpdate()
    {
        if (m_ResourcesManager.m_isNeedDownLoadBigVersion)
        {
            m_btnClickDownLoad.gameObject.SetActive(false);
            m_btnGoHall.gameObject.SetActive(false);
     
            downloadURL = m_ResourcesManager.GetResURL + m_ResourcesManager.m_ServerVersion + ".apk";
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Totals are rebuilt from scratch every frame, so entries added mid-download are counted. A
        // download with no files to fetch completes with both totals 0.
        if (m_ResourcesManager != null && (m_ResourcesManager.m_DownLoadABInfo.Keys.Count > 0 || isDownLoad && m_ResourcesManager.m_isVesion))
        {
            InfoKeys = new List<string>(m_ResourcesManager.m_DownLoadABInfo.Keys);
            m_CurrDownLoadByte = 0;
            m_CountByte = 0;
            for (int i = 0; i < InfoKeys.Count; i++)
            {
                m_CountByte += m_ResourcesManager.m_DownLoadABInfo[InfoKeys[i]].m_CountByte;
                m_CurrDownLoadByte += m_ResourcesManager.m_DownLoadABInfo[InfoKeys[i]].m_CurrDownLoadByte;
            }
            if (m_CurrDownLoadByte >= m_CountByte)
            {
                if (m_Slider != null)
                {
                    m_Slider.value = 1;
                }
                CXMLInfoManager.instance.LoadXML(m_ResourcesManager.m_Version, CABManager.instance.ResloveResInfo);
                isStart = true;
                m_btnGoHall.gameObject.SetActive(true);
            }
            else
            {
                if (m_Slider != null)
                {
                    // Multiplying by 1000 and then by 0.001 gives the plain ratio; for 250 of 1000
                    // bytes, 250000/1000 is 250, and 250 times 0.001 is 0.25.
                    m_Slider.value = (m_CurrDownLoadByte * 1000 / m_CountByte) * 0.001f;
                }
            }

        }

    }


    /// <summary>
    /// Does nothing until isStart is true, which is set either from m_isVesion in Start or when
    /// Update sees the download complete.
    /// </summary>
    void GoHall()
    {
        if (isStart)
        {
            EventManager.instance.getSyncListenEventManager.NotifyListenerHasChange(ListenConstCode.START_LOAD_MAINLUA);
        }
    }


    /// <summary>
    /// isDownLoad blocks repeat requests. In Update it also keeps the progress check running while
    /// m_isVesion is true, even when m_DownLoadABInfo has no entries.
    /// </summary>
    void DownRes()
    {
        if (!isDownLoad)
        {
            m_ResourcesManager.DownloadServerResFile();
            isDownLoad = true;
            m_btnClickDownLoad.gameObject.SetActive(false);
        }
    }
}
