/*
 * Throws a test exception on the first update and then once every 61 updates, counting a frame
 * counter down between throws.
 */
using UnityEngine;

public class CrashlyticsTester : MonoBehaviour
{
    int updatesBeforeException;

    void Start()
    {
        updatesBeforeException = 0;
    }

    void Update()
    {
        throwExceptionEvery60Updates();
    }

    void throwExceptionEvery60Updates()
    {
        if (updatesBeforeException > 0)
        {
            --updatesBeforeException;
            return;
        }

        updatesBeforeException = 60;

        throw new System.Exception("test exception please ignore");
    }
}
