/// <summary>
/// Copies a local record to and from its back-end entity T.
/// </summary>
public interface IEntityMapper<T>
{
    void MapFromEntity(T e);
    T ToEntity();
}
