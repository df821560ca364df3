/*
 * Combines two objective values with an arithmetic, max or min operation and writes the result to
 * an output objective. OnEnable registers OnObjectiveSet as a listener for each valid input and
 * clock uid, and OnDisable deregisters them, both only on the side chosen by runOn. On each
 * notification the flags decide whether the change leads to a fresh evaluation.
 */
using UnityEngine;

public class LogicMaths : MonoBehaviour
{
    public enum Operation
    {
        Add,
        Subtract,
        Multiply,
        Divide,
        /// <summary>
        /// Max is 100 and Min is 101, so the stored numbers of these two don't follow on from
        /// Divide.
        /// </summary>
        Max = 100,
        Min
    }

    public enum RunOn
    {
        Server,
        Client
    }

    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum Flags
    {
        /// <summary>
        /// Separate bits, so both can be set at once; the default is evaluation on clock changes
        /// only.
        /// </summary>
        EvaluateOnClock = 1,
        EvaluateOnInputChange = 2,
    }

    public Flags flags = Flags.EvaluateOnClock;
    public RunOn runOn;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int clock;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int inputA;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int inputB;
    public Operation operation;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int output;

    /// <summary>
    /// True if any bit of a is also set in flags.
    /// </summary>
    private bool TstFlag( Flags a ) { return ( flags & a ) != 0; }

    private void OnEnable()
    {
        // Only the side selected by runOn listens; OnDisable applies the same test before
        // deregistering.
        if( !ShouldRun() )
            return;
        if( WelreLia.UidUtils.IsUidValid(inputA) ) Objectives.RegisterListener( inputA,new ObjectiveChangedCallback( OnObjectiveSet ) );
        if( WelreLia.UidUtils.IsUidValid(inputB) ) Objectives.RegisterListener( inputB,new ObjectiveChangedCallback( OnObjectiveSet ) );
        if( WelreLia.UidUtils.IsUidValid(clock) ) Objectives.RegisterListener( clock,new ObjectiveChangedCallback( OnObjectiveSet ) );
    }

    private void OnDisable()
    {
        if( !ShouldRun() )
            return;
        // A new delegate for the same method and instance is passed; under C# delegate equality it
        // compares equal to the one registered in OnEnable.
        if( WelreLia.UidUtils.IsUidValid(inputA) ) Objectives.DeRegisterListener( inputA,new ObjectiveChangedCallback( OnObjectiveSet ) );
        if( WelreLia.UidUtils.IsUidValid(inputB) ) Objectives.DeRegisterListener( inputB,new ObjectiveChangedCallback( OnObjectiveSet ) );
        if( WelreLia.UidUtils.IsUidValid(clock) ) Objectives.DeRegisterListener( clock,new ObjectiveChangedCallback( OnObjectiveSet ) );
    }

    private void OnObjectiveSet( int a,int b )
    {
        bool evaluate = false;
        // The first argument is matched against the configured uids: a clock change counts under
        // EvaluateOnClock, and a change to either input counts under EvaluateOnInputChange.
        if( TstFlag( Flags.EvaluateOnClock ) && a == clock ) evaluate = true;
        if( TstFlag( Flags.EvaluateOnInputChange ) ) if( a == inputA || a == inputB ) evaluate = true;

        if( evaluate )
        {
            // Both inputs are read fresh from Objectives; the callback's second argument is not
            // used.
            int c = Objectives.GetObjective( inputA );
            int d = Objectives.GetObjective( inputB );
            // Stays 0 if operation holds a value that has no case below.
            int result = 0;
            switch( operation )
            {
            case Operation.Add:
                result = c + d;
                break;
            case Operation.Subtract:
                result = c - d;
                break;
            case Operation.Multiply:
                result = c * d;
                break;
            // Division by zero yields 0 instead of throwing; integer division truncates toward
            // zero, e.g. 7 / 2 = 3 and -7 / 2 = -3.
            case Operation.Divide:
                if( d == 0 ) result = 0;
                else result = c / d;
                break;
            case Operation.Max:
                result = Mathf.Max( c,d );
                break;
            case Operation.Min:
                result = Mathf.Min( c,d );
                break;
            }
            Objectives.SetObjective( output,result );
        }
    }

    private bool ShouldRun()
    {
        // If uLink reports neither the chosen role nor the other, the component registers nothing
        // and stays idle.
        return ( runOn == RunOn.Server && uLink.Network.isServer ) || ( runOn == RunOn.Client && uLink.Network.isClient );
    }
}
