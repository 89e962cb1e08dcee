/// <summary>
/// Keeps the given addresses and returns them joined by commas.
/// </summary>
public class GamesToExclude
{
    private readonly string[] _addresses;

    public GamesToExclude(params string[] addresses) => _addresses = addresses;

    public string Addresses() => string.Join(",", _addresses);
}
