namespace DalneLio.Magnetism
{
    /// <summary>
    /// Data kept in an ES2 file: LoadPath is read in play, SavePath written by the editor tools.
    /// </summary>
    public interface IStorable
    {
        string LoadPath { get; }

        string SavePath { get; }
    }
}
