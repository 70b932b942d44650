/*
 * Error codes as int constants grouped by range: 4 to 8 for connection, session and client
 * version, and 200 for building success. After that come 41xx for items, 42xx for inventory, 43xx
 * for chests and 44xx for spins. ErrorCodesInverse turns a code back into its constant name by
 * reflection; for example, 4302 gives "ChestsInvalidTime".
 */
namespace zaltanix
{
    /// <summary>
    /// Error codes of the calls: the server's replies and the client's own checks.
    /// </summary>
    public static class ErrorCodes
    {
        public const int ConnectionError = 4;
        public const int ResultCallError = 5;
        public const int ResultSessionNotFound = 6;
        public const int ClientVersionRequireUpdate = 7;
        public const int SocialNetworkLinkDoesNotExist = 8;

        // The building rules' success code (BuildingsController.ERROR_NONE; their errors are 201-208).
        public const int BuildingsNone = 200;

        /// <summary>
        /// Keep every code an int and each value unique, because the name lookup casts each raw
        /// value to int and returns the first match.
        /// </summary>
        public const int ItemsNone = 4100;
        public const int ItemsInvalidInstanceId = 4101;
        public const int ItemsInvalidOperation = 4102;
        public const int ItemsNoQuantity = 4103;
        public const int ItemsSourceItemNotFound = 4104;
        public const int ItemsCraftingInsufficientItems = 4105;
        public const int ItemsCraftingNotEnoughResources = 4106;

        public const int InventoryInvalidInstanceId = 4200;
        public const int InventoryInvalidSlot = 4201;

        public const int ChestsInvalidInstanceId = 4300;
        public const int ChestsInvalidState = 4301;
        public const int ChestsInvalidTime = 4302;
        public const int ChestsNotEnoughResources = 4303;

        public const int SpinNotFound = 4400;
        public const int SpinNotActive = 4401;
        public const int SpinInvalidDate = 4402;
        public const int SpinNotEnoughResources = 4403;
    }
}
