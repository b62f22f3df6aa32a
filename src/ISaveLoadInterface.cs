/// <summary>
/// A part of the project that saves its state, loads it back and clears it.
/// </summary>
public interface ISaveLoadInterface
{
    void Save();
    void Load();
    void Clear();
}
