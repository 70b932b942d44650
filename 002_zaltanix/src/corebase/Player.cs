using zaltanix.core.model.character;
using Zenject;
using System.Collections.Generic;

namespace zaltanix.corebase
{
    /// <summary>
    /// Class that contains the logic specific for a player in the game.
    /// </summary>
    public class Player
    {
        /// <summary> 
        /// Player's dynamic data. 
        /// </summary>
        public PlayerDynamicModel Data { get; private set; }

        /// <summary>
        /// Collection of Character.
        /// </summary>
        public List<Character> OwnedCharacters { get; private set; }

        ///<summary>
        /// Creates a new Player instance. Required for the DI.
        /// </summary>
        [Inject]
        public Player() { }

        /// <summary>
        /// Creates a new Player instance with the data provided.
        /// </summary>
        /// <param name="data">Player's data. must not be null</param>
        public Player(PlayerDynamicModel data)
        {
            Init(data);
        }

        /// <summary>
        /// Initializes the player with its data.
        /// </summary>
        /// <param name="data"> Player's data. must not be null</param>
        public virtual void Init(PlayerDynamicModel data)
        {
            // OwnedCharacters is never set here, so it stays null unless a subclass fills it.
            Data = data;
        }
    }
}
