using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// Fixes for maps from other builds of the game, run after each map load: spawn areas from an
    /// earlier build get their shield walls set up the final maps' way
    /// (SpawnBarriers.PortOldShields), so the spawn barriers open and close like the others.
    /// </summary>
    public class MapFixups : MonoBehaviour
    {
        private void OnLevelWasLoaded(int level)
        {
            SpawnBarriers.PortOldShields();
        }
    }
}
