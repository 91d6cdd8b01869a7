/// <summary>
/// A form element whose value can be read and set.
/// </summary>
public interface IBuildable<T>
{
    T GetValue();
    void SetValue(T value);
}
