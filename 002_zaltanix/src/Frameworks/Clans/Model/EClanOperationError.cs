namespace Zaltanix.Frameworks.Clans.Model
{
    /// <summary>
    /// The outcome of a clan operation; a failed call's server error code is cast straight into it.
    /// </summary>
    public enum EClanOperationError
    {
        None = 0,
        AlreadyInClan,
        NotEnoughResources,
        NotEnoughLevel,
        ExitDelayNotExpired,
        NoClanFound,
        NotInClan,
        NotEnoughPermissions,
        InvalidName,
        NameAlreadyInUse,
        NameTooLong,
        NameTooShort,
        NameLengthUnknownError,
        NameUnknownError,
        MemberLimitReached,
        ServerException,
        ServerUnknownError
    }
}
