// Stand-in for the outside Mallenom framework: the members of Reference that widgets call.
namespace Mallenom.Framework
{
    public sealed partial class Reference<T>
    {
        /// <summary>An empty reference, to be filled later.</summary>
        public Reference()
        {
        }

        internal void Assign(T value) => Value = value;

        /// <summary>Lets go of the value.</summary>
        public void UnreferenceValue() => Value = default;
    }
}
