namespace zaltanix.buildings
{
    /// <summary>
    /// The BuildingsController operations that take a spendResources argument. The rules tests
    /// type that argument as a function of this; the controller reads only whether it is false.
    /// </summary>
    public enum BuildingOperation
    {
        Create,
        CreateInstantly,
        Build,
        BuildInstantly,
        FinishBuildInstantly
    }
}
