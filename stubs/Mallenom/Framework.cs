// Stand-in for the outside Mallenom framework: value references and frame metadata, only the
// members Recar2 calls, written from its callers.
namespace Mallenom.Framework
{
    /// <summary>A read-only handle to a shared value (for example a video frame).</summary>
    public interface IReadOnlyReference<out T>
    {
        T Value { get; }
    }

    /// <summary>Describes a frame besides its pixels.</summary>
    public interface IMetadataProvider
    {
    }

    /// <summary>Holds a shared value.</summary>
    public sealed partial class Reference<T> : IReadOnlyReference<T>
    {
        public Reference(T value) => Value = value;

        public T Value { get; private set; }
    }
}
