/// <summary>
/// Contract for initializing and later updating an object from an untyped setter.
/// </summary>
public interface IInteractoFromSetter
{
    void InitFromDataSetter(object _setter);
    void ActualizeFromDataSetter(object _setter);
}
