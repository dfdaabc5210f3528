namespace Recar2.UI.Dialogs
{
    /// <summary>Names a video source a user picked: its kind (as a channel's settings name it) and its name.</summary>
    public sealed class VideoSourceInfo
    {
        public VideoSourceInfo(string sourceType, string displayName)
        {
            SourceType = sourceType;
            DisplayName = displayName;
        }

        public string SourceType { get; }

        public string DisplayName { get; }

        public override string ToString() => DisplayName ?? SourceType;
    }
}
