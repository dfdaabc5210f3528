// Stand-in for the outside Mallenom framework: settings with defaults and limits, modifiable
// configurations, enum items for combo boxes, a grey image matrix, the one-page setup dialog and a
// standard icon; only the members Recar2 calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Mallenom.Localization;

namespace Mallenom.Setup.Settings
{
    /// <summary>A setting: its default value and the value being edited.</summary>
    public class Setting<T>
    {
        private T _value;

        public Setting(T defaultValue)
        {
            Default = defaultValue;
            _value = defaultValue;
        }

        public T Default { get; }

        public virtual T Value
        {
            get => _value;
            set => _value = value;
        }
    }

    /// <summary>A setting whose value lies within Minimum..Maximum; a value outside throws.</summary>
    public sealed class RangeSetting<T> : Setting<T> where T : IComparable<T>
    {
        public RangeSetting(T defaultValue, T minimum, T maximum) : base(defaultValue)
        {
            if (minimum.CompareTo(maximum) > 0) throw new ArgumentOutOfRangeException(nameof(minimum));
            Minimum = minimum;
            Maximum = maximum;
            Value = defaultValue;
        }

        public T Minimum { get; }

        public T Maximum { get; }

        public override T Value
        {
            get => base.Value;
            set
            {
                if (value.CompareTo(Minimum) < 0 || value.CompareTo(Maximum) > 0)
                    throw new ArgumentOutOfRangeException(nameof(value), value, $"The value lies outside {Minimum}..{Maximum}.");
                base.Value = value;
            }
        }
    }
}

namespace Mallenom.ComponentModel
{
    /// <summary>
    /// A configuration holding one immutable parameters object: a new object assigned to Parameters
    /// replaces it and raises Changed; Modify changes single values of it.
    /// </summary>
    public class ModifiableObject<T> where T : class
    {
        private T _parameters;

        public ModifiableObject(T parameters) => Parameters = parameters;

        public event EventHandler Changed;

        public T Parameters
        {
            get => _parameters;
            set
            {
                Verify.Argument.IsNotNull(value, nameof(value));
                _parameters = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Values set on the modification replace the parameters' ones when it is disposed.</summary>
        public Modification<T> Modify() => new Modification<T>(this);
    }

    /// <summary>
    /// Collects new values of single properties; Dispose builds a new parameters object through its
    /// constructor (parameters named like the properties) and assigns it.
    /// </summary>
    public sealed class Modification<T> : IDisposable where T : class
    {
        private readonly ModifiableObject<T> _target;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal Modification(ModifiableObject<T> target) => _target = target;

        public void SetValue<TValue>(Expression<Func<T, TValue>> property, TValue value)
        {
            if (!(property.Body is MemberExpression member) || !(member.Member is PropertyInfo))
                throw new ArgumentException("The expression does not name a property.", nameof(property));
            _values[member.Member.Name] = value;
        }

        public void Dispose()
        {
            if (_values.Count == 0) return;
            var current = _target.Parameters;
            var constructor = typeof(T).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters()
                .Select(p => _values.TryGetValue(p.Name, out var v) ? v : typeof(T).GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).GetValue(current))
                .ToArray();
            _values.Clear();
            _target.Parameters = (T) constructor.Invoke(arguments);
        }
    }
}

namespace Mallenom.Reflection
{
    /// <summary>An enum value with its localized name, as a combo box shows it.</summary>
    public sealed class EnumItem<T> : IEquatable<EnumItem<T>> where T : struct, Enum
    {
        public EnumItem(T value, string text)
        {
            Value = value;
            Text = text;
        }

        public T Value { get; }

        public string Text { get; }

        public bool Equals(EnumItem<T> other) => other != null && EqualityComparer<T>.Default.Equals(Value, other.Value);

        public override bool Equals(object obj) => Equals(obj as EnumItem<T>);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Text;
    }
}

namespace Mallenom.Localization
{
    using Mallenom.Reflection;

    public static class Enums
    {
        /// <summary>Every value of the enum; a name is the string "Namespace.Enum.Value", else the value's name.</summary>
        public static EnumItem<T>[] GetItems<T>(Locale locale) where T : struct, Enum =>
            ((T[]) Enum.GetValues(typeof(T))).Select(v => GetItem(v, locale)).ToArray();

        public static EnumItem<T> GetItem<T>(T value, Locale locale) where T : struct, Enum
        {
            Verify.Argument.IsNotNull(locale, nameof(locale));
            return new EnumItem<T>(value, locale.GetString(typeof(T).FullName + "." + value, value.ToString()));
        }

        /// <summary>The value of an item from GetItems; anything else throws.</summary>
        public static T ToEnum<T>(object item) where T : struct, Enum =>
            item is EnumItem<T> enumItem ? enumItem.Value : throw new ArgumentException($"Not an item of {typeof(T).Name}.", nameof(item));
    }
}

namespace Mallenom.Imaging
{
    /// <summary>A grey image, one byte a pixel, row after row.</summary>
    public sealed class Matrix
    {
        public int Width { get; private set; }

        public int Height { get; private set; }

        public byte[] Data { get; private set; } = new byte[0];

        public void Resize(int width, int height)
        {
            if (width == Width && height == Height) return;
            Width = width;
            Height = height;
            Data = new byte[width * height];
        }
    }

    public static class ColorSpaceConverter
    {
        /// <summary>Writes the brightness of the ARGB frame into the matrix, resized to the frame.</summary>
        public static void Convert(ImageData source, Matrix destination)
        {
            Verify.Argument.IsNotNull(source, nameof(source));
            Verify.Argument.IsNotNull(destination, nameof(destination));
            destination.Resize(source.Width, source.Height);
            var pixels = source.Pixels;
            var data = destination.Data;
            for (var i = 0; i < data.Length; i++)
            {
                var p = pixels[i];
                data[i] = (byte) ((((p >> 16) & 0xFF) * 77 + ((p >> 8) & 0xFF) * 150 + (p & 0xFF) * 29) >> 8);
            }
        }
    }
}

namespace Mallenom.Setup
{
    /// <summary>The dialog of one setup page.</summary>
    public class SingleControlSetupForm : SetupForm
    {
        public SingleControlSetupForm(ISetupControl setupControl) : base(new[] { setupControl })
        {
            Font = SystemFonts.MessageBoxFont;
        }
    }
}

namespace Mallenom.AppServices
{
    public static class StandardIcons
    {
        /// <summary>The "more" icon: three dots.</summary>
        public static Image Extra16x16 { get; } = DrawExtra();

        private static Image DrawExtra()
        {
            var bitmap = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bitmap))
            {
                for (var i = 0; i < 3; i++) g.FillEllipse(Brushes.Black, 1 + i * 5, 6, 4, 4);
            }
            return bitmap;
        }
    }
}
