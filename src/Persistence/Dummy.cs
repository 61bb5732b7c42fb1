namespace Persistence
{
    /// <summary>
    /// Carries no data: the item an incremental loader yields between two work steps.
    /// </summary>
    public struct Dummy
    {
    }
}
