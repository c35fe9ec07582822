using UnityEngine;
using XLua;

public class CGameManager : MonoBehaviour
{
    public static CGameManager instance;
    // Start is called before the first frame update
    void Start()
    {
        // The first instance stays. Any later copy destroys its whole GameObject, even though the
        // call after this still runs on it.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
        DontDestroyOnLoad(this);
    }

}
