/*
 * Data-only trigger that carries a serializable Config of objective, ticket counts and gameplay
 * faction; it defines no behaviour here.
 */
using System;
using talneria;

public class RespawnTicketsTrigger : BaseTrigger
{
    public RespawnTicketsTrigger.Config config = default(RespawnTicketsTrigger.Config);

    [Serializable]
    public class Config
    {
        [ObjectiveId]
        public int objective;

        public int ticketsToAdd;

        public int ticketsToAddPerPlayer;

        public GameplayFactionId faction;
    }
}
