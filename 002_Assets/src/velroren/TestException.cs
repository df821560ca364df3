using System;
using System.Linq;
using System.Diagnostics; // For StackTrace


namespace velroren
{
  /**
    \brief An exception specialized to TestRunner
  */
  public class TestException : Exception
  {
    private string m_desc;


    /// <summary>
    /// Frame 0 is this constructor, so the kept frame is two calls above it. StackFrame stays null
    /// if the stack is shallower.
    /// </summary>
    public TestException(string message)
      : base(message)
    {
      // A constant defining the frame count from where to select the caller method.
      int kFrameOfCallee = 2;


      // Get a local stacktrace
      StackTrace stackTrace = new StackTrace(true);


      
      if (stackTrace != null)
      {
        // Create a local empty stack frame to retun the stack frame from the call stack
        StackFrame localStackFrame = null;
        

        for (int i = 0; i < stackTrace.FrameCount; i++)
        {
          // Only one index is wanted; the loop stops once that frame is found.
          if (i == kFrameOfCallee)
          {
            localStackFrame = stackTrace.GetFrame(i);
            if (localStackFrame != null)
            {
              m_frame = localStackFrame; // \note Track this local stack frame
              break;
            }
          }
        }        
      }
    }



    public string Description
    {
      get { return m_desc; }
      set { m_desc = value; }
    }


    /// \brief Stores the frame from where the exception is thrown     
    private StackFrame m_frame;

    public StackFrame StackFrame
    {
      get { return m_frame; }
    }
  }

}
