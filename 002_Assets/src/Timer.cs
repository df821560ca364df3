/*
 * NewTimer puts a Timer on a new GameObject that counts timeLeft down by frame time, calls the
 * callback once it reaches zero, then destroys itself.
 */
using UnityEngine;
using System;

public class Timer : MonoBehaviour
{
    public float timeLeft;
    public Action OnTimerFinished;

    public static Timer NewTimer(float seconds, Action p)
    {
        var timer = new GameObject("Timer").AddComponent<Timer>();

        timer.timeLeft = seconds;
        timer.OnTimerFinished = p;
        return timer;
    }

    // Update is called once per frame
    void Update()
    {

        timeLeft -= Time.deltaTime;

        // A start value of zero or less fires on the first Update.
        if (timeLeft <= 0)
        {
            OnTimerFinished();
            Destroy(gameObject);
        }
    }
}
