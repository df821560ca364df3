/*
 * Tracks a faction's respawn tickets, seeded in Start, and allows respawning while any remain.
 */
using UnityEngine;

public class RespawnTicketsComponent : MonoBehaviour
{
    public int initialTickets = 0;
    public int initialTicketsPerPlayer = 0;

    public FactionTeam faction;

    private int remainingTickets;

    void Start()
    {
        // GetNumPlayers returns 1, so 5 base tickets and 2 per player give 7.
        remainingTickets = initialTickets + (initialTicketsPerPlayer * GetNumPlayers());
    }

    void Update()
    {

    }

    public void AddTickets(int ticketsToAdd)
    {
        print("Adding " + ticketsToAdd + " tickets");
        remainingTickets += ticketsToAdd;
    }

    void PlayerKilled()
    {
        remainingTickets--;
        // Only the step that lands exactly on zero sends the message; further kills go negative
        // silently.
        if (remainingTickets == 0)
        {
            SendMessage("OutOfRespawnTickets", faction);
        }
    }

    private int GetNumPlayers()
    {
        return 1;
    }

    public bool CanRespawn()
    {
        return remainingTickets > 0;
    }
}
