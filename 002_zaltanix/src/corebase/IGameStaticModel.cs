namespace zaltanix.corebase
{
    /// <summary>
    /// The game's static data, filled from the data bundle.
    /// </summary>
    public interface IGameStaticModel
    {
        string LocalUserId { get; set; }

        void Clear();
    }
}
