namespace DalneLio.Magnetism
{
    /// <summary>
    /// An area in the editor palette: its icon and the behaviour that edits it.
    /// </summary>
    public struct EditorAreaModel
    {
        public string IconString;
        public System.Type BehaviorType;
    }
}
