/// <summary>
/// A set of test gear, carrying the same fields as a single item.
/// </summary>
public class TestGearSetDetailEntity : TrackedEntity
{
    public string humanReadable { get; set; }
    public string serial { get; set; }
    public string calibrationExpiry { get; set; }
}
