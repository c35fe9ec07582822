using UnityEngine;
using XLua;

public class CGameManager : MonoBehaviour
{
    public static CGameManager instance;
    // Start is called before the first frame update
    void Start()
    {
        // The first instance stays. Any later copy destroys its whole GameObject and stops here.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this);
    }

}
