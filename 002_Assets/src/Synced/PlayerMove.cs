namespace Synced
{
    /// <summary>
    /// One move of the owner's player, kept by NetPlayerClient until the server validates the
    /// position. The list is searched by time stamp, so moves compare by it.
    /// </summary>
    public struct PlayerMove : System.IComparable<PlayerMove>
    {
        public double timeStamp;
        public float deltaTime;
        public UnityEngine.Vector3 velocity;
        public bool robotForm;

        public int CompareTo(PlayerMove other)
        {
            return timeStamp.CompareTo(other.timeStamp);
        }
    }
}
