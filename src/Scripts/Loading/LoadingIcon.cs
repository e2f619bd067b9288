using UnityEngine;

public class LoadingIcon : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Kept alive across the scene load so the icon stays on screen while loading.
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnLevelWasLoaded(int level)
    {
        // Only level index 1 keeps the icon; any other loaded level destroys it.
        if (level != 1)
            Destroy(gameObject);
    }
}
