/// <summary>
/// Receives the signature once the signature panel is done.
/// </summary>
public interface ISignable
{
    void OnSign(byte[] signature);
}
