/*
 * Logs one info message three seconds after the component starts, with Start running as a
 * coroutine.
 */
using System.Collections;
using UnityEngine;
using Logging;
using System.Collections.Generic;

public class TempMiningProbe : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return new WaitForSeconds(3);

        Logger.Info(UILog.TEMP, "sending message");
    }

    void Update()
    {

    }

}
