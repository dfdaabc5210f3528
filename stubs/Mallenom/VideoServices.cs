// Stand-in for the outside Mallenom framework: the services an image source offers (its setup
// page) and the dialog that shows it, only the members Recar2 calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mallenom.Setup;
using Mallenom.Video.Services;

namespace Mallenom.Video.Services
{
    /// <summary>An image source's setup page.</summary>
    public interface IConfigurationUI
    {
        /// <summary>A new setup page showing the source's configuration.</summary>
        ISetupControl CreateSetupControl();
    }

    /// <summary>The services of an image source, by type.</summary>
    public sealed class ImageSourceServices
    {
        private readonly List<object> _services = new List<object>();

        public void Add<TService>(TService service) where TService : class => _services.Add(service);

        /// <summary>Calls <paramref name="action"/> with the service of that type; false when there is none.</summary>
        public bool Invoke<TService>(Action<TService> action) where TService : class
        {
            foreach (var service in _services)
            {
                if (service is TService typed)
                {
                    action(typed);
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>An <see cref="IConfigurationUI"/> made of a function.</summary>
    public sealed class ConfigurationUI : IConfigurationUI
    {
        private readonly Func<ISetupControl> _create;

        public ConfigurationUI(Func<ISetupControl> create) => _create = create;

        public ISetupControl CreateSetupControl() => _create();
    }
}

namespace Mallenom.Video
{
    public partial interface IImageSource
    {
        ImageSourceServices Services { get; }
    }

    public static class ImageSourceSetupExtensions
    {
        /// <summary>
        /// Shows the source's setup page in a setup dialog; None when the source has no setup page.
        /// </summary>
        public static DialogResult ShowSetupDialog(this IImageSource imageSource, IWin32Window owner = null)
        {
            Verify.Argument.IsNotNull(imageSource, nameof(imageSource));
            ISetupControl setupControl = null;
            if (!imageSource.Services.Invoke<IConfigurationUI>(ui => setupControl = ui.CreateSetupControl()) || setupControl == null)
                return DialogResult.None;
            try
            {
                using (var form = new SetupForm(new[] { setupControl }))
                    return owner != null ? form.ShowDialog(owner) : form.ShowDialog();
            }
            finally { setupControl.Dispose(); }
        }
    }

    public sealed partial class TestPatternImageSource
    {
        private double _frameRate;
        private ImageSourceServices _services;

        /// <summary>Frames a second; setting it restarts the frame timer.</summary>
        public double FrameRate
        {
            get => _frameRate;
            set
            {
                if (value <= 0) throw new ArgumentOutOfRangeException(nameof(value), "The frame rate must be positive.");
                _frameRate = value;
                _timer.Change(0, (int) Math.Max(1, 1000 / value));
            }
        }

        /// <summary>The setup page (frame rate).</summary>
        public ImageSourceServices Services
        {
            get
            {
                if (_services != null) return _services;
                _services = new ImageSourceServices();
                _services.Add<IConfigurationUI>(new ConfigurationUI(() => new TestPatternSetupControl(this)));
                return _services;
            }
        }
    }

    /// <summary>The setup page of a test pattern source: its frame rate.</summary>
    public sealed class TestPatternSetupControl : CommonSetupControl
    {
        private readonly TestPatternImageSource _source;
        private readonly NumericUpDown _frameRate = new NumericUpDown { Name = "frameRate", Minimum = 1, Maximum = 60, DecimalPlaces = 1, Location = new Point(120, 12) };

        public TestPatternSetupControl(TestPatternImageSource source)
        {
            _source = source;
            Text = "Test pattern";
            Size = new Size(300, 60);
            Controls.Add(new Label { Text = "Frame rate (fps)", Location = new Point(8, 14), AutoSize = true });
            Controls.Add(_frameRate);
            _frameRate.ValueChanged += (s, e) => Modify();
            InternalUpdateControl();
        }

        protected override void InternalUpdateControl() => _frameRate.Value = (decimal) Math.Min(60, Math.Max(1, _source.FrameRate));

        protected override bool InternalApply()
        {
            _source.FrameRate = (double) _frameRate.Value;
            return true;
        }
    }
}
