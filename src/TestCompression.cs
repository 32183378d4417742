using System.IO.Compression;
using UnityEngine;
using UnityEngine.Networking;

public class TestCompression : MonoBehaviour
{
     // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
