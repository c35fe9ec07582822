using UnityEngine;

public class CCameraSetting : MonoBehaviour
{
    public Camera mainCamera;
    // Start is called before the first frame update
    void Start()
    {
        mainCamera = Camera.main;
        // Forces a 16:9 aspect ratio, since 16 divided by 9 is about 1.78.
        mainCamera.aspect = 1.78f;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
