using Sirenix.OdinInspector;
using UnityEngine;

namespace Zaltanix.IdleMarket.Parking.MoneyVans
{
    /// <summary>
    /// Runtime state of one cash van.
    /// </summary>
    public class MoneyVanModel
    {
        #region Properties

        /// <summary>
        /// ID of the van (from 1 to N), to determine which one is selected.
        /// </summary>
        public int Id { get; private set; }
        
        /// <summary>
        /// Tells you how much money the car is carrying and thus, how much the player will gain if
        /// he interacts with it. 
        /// </summary>
        public float Multiplier { get; private set; }
        
        /// <summary>
        /// The static data respecting this model (pulled from the API).
        /// </summary>
        protected MoneyVanStaticModel Template { get; private set; }

        #endregion
        
        /// <summary>
        /// Template is never set here, so it stays null.
        /// </summary>
        public MoneyVanModel(int id, float multiplier)
        {
            Id = id;
            Multiplier = multiplier;
        }
    }
}
