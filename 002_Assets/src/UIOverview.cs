/*
 * Switches the garage overview between bot and vehicle presentation whenever the data store's
 * Garage.BotIsVehicle value changes. At start it collects child transform tweens of one group and
 * alpha tweens of two fade groups, registers the listener, and runs the handler once with the
 * current value so the first frame matches it. The listener is removed on destroy.
 */
using System.Linq;
using System.Collections.Generic;

public class UIOverview : TUUIBaseScene
{    
    private List<TweenTransform> frameTweeners;
    private List<TweenAlpha> vehicleIconTweens;
    private List<TweenAlpha> botIconTweens;
    public int frameTweenGroup;
    public int fadeVehicleTweenGroup;
    public int fadeBotTweenGroup;
    

    protected override void InternalStart()
    {
        frameTweeners = this.gameObject.GetComponentsInChildren<TweenTransform>().ToList();
        // Tweens are picked by the inspector-set group numbers; a tween whose group matches none
        // of them is ignored.
        frameTweeners = frameTweeners.Where(a => a.tweenGroup == frameTweenGroup).ToList();

        List<TweenAlpha> alphaTweeners = this.gameObject.GetComponentsInChildren<TweenAlpha>().ToList();
        botIconTweens = alphaTweeners.Where(a => a.tweenGroup == fadeBotTweenGroup).ToList();
        vehicleIconTweens = alphaTweeners.Where(a => a.tweenGroup == fadeVehicleTweenGroup).ToList();

        TUUIDataStore.instance.AddListener<bool>("Garage.BotIsVehicle", BotIsVehicleChanged);

        bool botIsVehicle = TUUIDataStore.instance.GetValue<bool>("Garage.BotIsVehicle");

        BotIsVehicleChanged(false, botIsVehicle);
    }

    void BotIsVehicleChanged(bool oldValue, bool newValue)
    {
        bool botIsVehicle = newValue;

        foreach (TweenTransform frame in frameTweeners)
        {
            // True plays the frame tweens forward and false plays them in reverse, so one list
            // serves both states.
            frame.Play(botIsVehicle);
        }

        if (botIsVehicle)
        {
            foreach (TweenAlpha tween in vehicleIconTweens)
            {
                // Only the icons for the new state restart and fade in; the other group's icons
                // are left as they are.
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
        else
        {
            foreach (TweenAlpha tween in botIconTweens)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
    }

    protected override void InternalOnDestroy()
    {
        TUUIDataStore.instance.RemoveListener<bool>("Garage.BotIsVehicle", BotIsVehicleChanged);
    }
}
