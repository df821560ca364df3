/*
 * EventAction members pair two callbacks, such as start with destroy or trigger enter with exit.
 * EventName lists callbacks singly, plus Update, mouse events and TriggerOnUpdate.
 */
namespace Fabric
{
    public enum EventDataType
    {
        EventAction,
        EventName
    }

    public enum EventAction
    {
        Start_Destroy,
        Enable_Disable,
        Trigger_Enter_Exit,
        Collision_Enter_Exit
    }

    public enum EventName
    {
        Start,
        Destroy,
        Update,
        Enable,
        Disable,
        TriggerEnter,
        TriggerExit,
        CollisionEnter,
        CollisionExit,
        MouseUp,
        MouseDown,
        MouseOver,
        MouseEnter,
        MouseExit,
        TriggerOnUpdate
    }
}
