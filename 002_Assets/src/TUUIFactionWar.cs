/*
 * Shows the faction war swingometer as Autobot and Decepticon percentages in two labels and two
 * fill bars. On enable it finds the FactionWarStateComponent, draws the current stage at once, and
 * registers a change handler on "currentStage" so each new stage redraws. OnDisable removes that
 * handler.
 */
using UnityEngine;
using System;
using System.Text;
using PropertySystem;

public class TUUIFactionWar : MonoBehaviour
{
    public GameObject autobotValueLabelObject;
    public GameObject decepticonValueLabelObject;

    public GameObject autobotFillBarObject;
    public GameObject decepticonFillBarObject;

    private UILabel autobotValueLabelComponent;
    private UILabel decepticonValueLabelComponent;

    private UISprite autobotFillBarComponent;
    private UISprite decepticonFillBarComponent;

    private FactionWarStateComponent factionWarComponent;
    private PropertyChangeListener? onChangeHandlerHandle = null;

    /// <summary>
    /// Caching in Awake makes the components ready before OnEnable first draws.
    /// </summary>
    void Awake()
    {
        autobotValueLabelComponent = autobotValueLabelObject.GetComponent<UILabel>();
        decepticonValueLabelComponent = decepticonValueLabelObject.GetComponent<UILabel>();
        autobotFillBarComponent = autobotFillBarObject.GetComponent<UISprite>();
        decepticonFillBarComponent = decepticonFillBarObject.GetComponent<UISprite>();
    }

    void OnEnable()
    {
        // A FactionWarStateComponent must exist in the scene on each enable; the lookup repeats
        // every time.
        factionWarComponent = UnityEngine.Object.FindObjectOfType(typeof(FactionWarStateComponent)) as FactionWarStateComponent;

        Action<FactionWarStage> updateFactionWar = (stage) =>
        {
            if (stage == null)
            {
                return;
            }

            FactionWarCounter counter;

            if (FactionWarStageUtility.TryGetCounter(stage, "factionWar", out counter))
            {
                //value to percent and truncated to int
                int op = (int)((counter.swingometerValue + 100d) / 2d);
                // Clamps values that fall outside 0..100.
                op = op > 100 ? 100 : op < 0 ? 0 : op;

                //default negative swingometer is for decepticon
                int np = 100 - op;

                autobotValueLabelComponent.text = op.ToString();
                decepticonValueLabelComponent.text = np.ToString();

                autobotFillBarComponent.fillAmount = op / 100f;
                decepticonFillBarComponent.fillAmount = np / 100f;
            }
        };

        updateFactionWar(factionWarComponent.currentStage);

        // The handle is stored so OnDisable can remove this handler; each enable registers a new
        // one.
        onChangeHandlerHandle = factionWarComponent.AddChangeHandler("currentStage", delegate(object container, StringBuilder propertyPath, object oldValue, object newValue)
        {
            FactionWarStage newstage = (FactionWarStage)newValue;

            updateFactionWar(newstage);
            return; 
        });
    }

    void OnDisable()
    {
        if (onChangeHandlerHandle.HasValue)
        {
            factionWarComponent.RemoveChangeHandler(onChangeHandlerHandle.Value);
        }
    }
}
