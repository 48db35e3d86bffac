using UnityEngine;

public class OuterFrame : MonoBehaviour
{

    /// <summary>
    /// Persists across scene loads, so one frame instance outlives scene changes.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
