/*
 * Once started, this toggle runs its change handling on every state change, including turning off.
 * It can send its message up the hierarchy or pass itself as the argument. Before start it only
 * records the state and the sprite alpha, with no group handling or notifications.
 */
using UnityEngine;
using AnimationOrTween;

public class TUUIToggle : UIToggle
{
    //Override Set so we can get onChange events when it goes to false.
    public override void Set (bool state)
    {
        if (!mStarted)
        {
            startsActive = state;
            mIsActive = state;
            
            if (activeSprite != null)
            { activeSprite.alpha = state ? 1f : 0f; }
        }
        else if (mIsActive != state)
        {
            // Turning on a toggle with a non-zero group turns off the others in that group.
            if (group != 0 && state)
            {
                int i = 0;
                int imax = list.size;
                while (i < imax)
                {
                    UIToggle uIToggle = list[i];
                    if (uIToggle != this && uIToggle.group == group)
                    {
                        uIToggle.Set(false);
                    }

                    // If list's size changes while others are switched off, the scan restarts from
                    // 0 so entries are not skipped or indexed past the end.
                    if (list.size != imax)
                    {
                        imax = list.size;
                        i = 0;
                    }
                    else
                    {
                        i++;
                    }
                }
            }

                mIsActive = state;
                
                if (activeSprite != null)
                {
                    if (instantTween)
                    {
                        activeSprite.alpha = mIsActive ? 1f : 0f;
                    }
                    else
                    {
                        // Fades over 0.15 seconds unless instantTween is set.
                        TweenAlpha.Begin(activeSprite.gameObject, 0.15f, mIsActive ? 1f : 0f);
                    }
                }

                // current points at this toggle only while the handlers run and is cleared
                // afterwards.
                current = this;
                if (EventDelegate.IsValid(onChange))
                {
                    EventDelegate.Execute(onChange);
                }

                if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                {
                    //Modifications to this class allow sending messages upwards and sending this object instead of a null value
                    if(sendUpwards)
                    {
                        GameObject go = eventReceiver ? eventReceiver : gameObject;
                        // With sendThis the toggle itself is the argument; otherwise value is
                        // sent. DontRequireReceiver means no error when nothing handles
                        // functionName.
                        if(sendThis)
                        {
                            go.SendMessageUpwards(functionName, this, SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            go.SendMessageUpwards(functionName, value, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    else
                    {
                        if(sendThis)
                        {
                            eventReceiver.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }

                current = null;
                if (activeAnimation != null)
                {
                    // Plays forward when turned on and in reverse when turned off.
                    ActiveAnimation.Play(activeAnimation, state ? Direction.Forward : Direction.Reverse);
                }
        }
  }
    
    //Properties added for modifications to original class
    public bool sendUpwards;
    public bool sendThis;
}
