using UnityEngine;

public class SimpleTimer : MonoBehaviour
{

    public GameObject value;



    [SerializeField]
    private float _time;
    public float time
    {
        get { return _time; }
        set { _time = value; }
    }

    private void UpdateValues()
    {
        //Convert float to time in M/ SS format
        // Create span now and display corresponding time in seconds
        System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(_time);
        //a bit of extra code for first time logic as i couldnt find a simpler way to format with minutes:seconds as G, below 60, is just returning S
        string displayTime;
        // Uses hours:minutes:seconds from 3600 seconds upward, and minutes:seconds below that;
        // with 125 seconds the text is "02:05".
        if (_time > 3599)
        {
            displayTime = string.Format("{0:D2}:{1:D2}:{2:D2}",
            timeSpan.Hours,
            timeSpan.Minutes,
            timeSpan.Seconds);
        }
        else
        {
            // Below one hour the Minutes component is at most 59, so no time is lost.
            displayTime = string.Format("{0:D2}:{1:D2}",
           timeSpan.Minutes,
           timeSpan.Seconds);

        }
        UILabel timerLabel = value.GetComponent<UILabel>();
        timerLabel.text = displayTime;
    }

    // Use this for initialization
    void Start()
    {
        UpdateValues();
    }

    

    // Update is called once per frame
    void Update()
    {
        // Negative times are clamped to zero before display.
        if(_time < 0)
        {
            _time = 0;
        }
        UpdateValues();
    }
} // End of Script
