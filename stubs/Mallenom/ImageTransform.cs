// Stand-in for the outside Mallenom framework: frame preprocessing (rotation, mirroring,
// brightness) and its setup dialog with a live preview, only the members Recar2 calls, written from
// its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.Localization;
using Mallenom.Video;

namespace Mallenom.IPL
{
    /// <summary>How frames are preprocessed: turned clockwise, then mirrored, then brightened.</summary>
    public sealed class ImageTransformParameters
    {
        public static readonly ImageTransformParameters Identity = new ImageTransformParameters(0, false, false, 0);

        public ImageTransformParameters(int rotation, bool flipHorizontal, bool flipVertical, int brightness)
        {
            if (rotation % 90 != 0) throw new ArgumentOutOfRangeException(nameof(rotation), rotation, "Rotation must be a multiple of 90 degrees.");
            if (brightness < -255 || brightness > 255) throw new ArgumentOutOfRangeException(nameof(brightness), brightness, "Brightness must be within -255..255.");
            Rotation = (rotation % 360 + 360) % 360;
            FlipHorizontal = flipHorizontal;
            FlipVertical = flipVertical;
            Brightness = brightness;
        }

        public int Rotation { get; }
        public bool FlipHorizontal { get; }
        public bool FlipVertical { get; }
        public int Brightness { get; }

        public bool IsIdentity => Rotation == 0 && !FlipHorizontal && !FlipVertical && Brightness == 0;

        /// <summary>The preprocessed copy of a frame (the frame itself when nothing is to be done).</summary>
        public ImageData Apply(ImageData frame, ImageDataAllocator allocator)
        {
            Verify.Argument.IsNotNull(frame, nameof(frame));
            if (IsIdentity) return frame;

            bool turned = Rotation == 90 || Rotation == 270;
            int w = frame.Width, h = frame.Height, tw = turned ? h : w, th = turned ? w : h;
            var result = allocator != null ? allocator.Allocate(tw, th) : new ImageData(tw, th);
            var source = frame.Pixels;
            var target = result.Pixels;
            var lut = new int[256];
            for (var i = 0; i < 256; i++) lut[i] = Math.Max(0, Math.Min(255, i + Brightness));
            for (var y = 0; y < th; y++)
            {
                var ty = FlipVertical ? th - 1 - y : y;
                for (var x = 0; x < tw; x++)
                {
                    var tx = FlipHorizontal ? tw - 1 - x : x;
                    int sx, sy;
                    switch (Rotation)
                    {
                        case 90: sx = y; sy = h - 1 - x; break;
                        case 180: sx = w - 1 - x; sy = h - 1 - y; break;
                        case 270: sx = w - 1 - y; sy = x; break;
                        default: sx = x; sy = y; break;
                    }
                    var p = source[sy * w + sx];
                    target[ty * tw + tx] = (int) (p & 0xFF000000) | lut[(p >> 16) & 0xFF] << 16 | lut[(p >> 8) & 0xFF] << 8 | lut[p & 0xFF];
                }
            }
            return result;
        }
    }

    /// <summary>Holds the preprocessing parameters of a video channel and announces their change.</summary>
    public sealed class ImageTransformParametersSource
    {
        private ImageTransformParameters _parameters = ImageTransformParameters.Identity;

        public event EventHandler ParametersChanged;

        public ImageTransformParameters Parameters
        {
            get => _parameters;
            set
            {
                Verify.Argument.IsNotNull(value, nameof(value));
                _parameters = value;
                ParametersChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>Names a preview image source in a list to pick from.</summary>
    public sealed class PreviewImageSourceDescription
    {
        public PreviewImageSourceDescription(string id, LocalizedString displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public string Id { get; }

        public LocalizedString DisplayName { get; }

        public override string ToString() => DisplayName?.ToString() ?? Id;
    }

    /// <summary>Frames a setup dialog previews.</summary>
    public interface IPreviewImageSource
    {
        [NotNull]
        PreviewImageSourceDescription Description { get; }

        [NotNull]
        IImageSourceImages Images { get; }
    }

    /// <summary>Makes a preview image source when a setup page picks it.</summary>
    public interface IPreviewImageSourceFactory
    {
        PreviewImageSourceDescription Description { get; }

        IPreviewImageSource Create();
    }

    /// <summary>Previews a stream of frames as it runs.</summary>
    public sealed class ImageStreamAsPreviewImageSourceFactory : IPreviewImageSourceFactory
    {
        private readonly IImageSourceImages _images;

        public ImageStreamAsPreviewImageSourceFactory(IImageSourceImages images)
        {
            Verify.Argument.IsNotNull(images, nameof(images));
            _images = images;
        }

        public PreviewImageSourceDescription Description { get; } =
            new PreviewImageSourceDescription("Video", new LocalizedString("Mallenom.IPL.Preview.Video", "Video"));

        public IPreviewImageSource Create() => new Source(Description, _images);

        private sealed class Source : IPreviewImageSource
        {
            public Source(PreviewImageSourceDescription description, IImageSourceImages images)
            {
                Description = description;
                Images = images;
            }

            public PreviewImageSourceDescription Description { get; }
            public IImageSourceImages Images { get; }
        }
    }

    /// <summary>
    /// Previews one still image (a matrix of pixels). Made without one, it holds none until a page
    /// gives it the frame to keep (<see cref="StillImagePreviewSource.Matrix"/>).
    /// </summary>
    public sealed class ImageMatrixAsPreviewImageSourceFactory : IPreviewImageSourceFactory
    {
        private readonly ImageDataAllocator _allocator;
        private readonly ImageData _imageMatrix;

        public ImageMatrixAsPreviewImageSourceFactory(ImageDataAllocator allocator, ImageData imageMatrix)
        {
            Verify.Argument.IsNotNull(allocator, nameof(allocator));
            _allocator = allocator;
            _imageMatrix = imageMatrix;
        }

        public PreviewImageSourceDescription Description { get; } =
            new PreviewImageSourceDescription("Still", new LocalizedString("Mallenom.IPL.Preview.Still", "Still image"));

        public IPreviewImageSource Create() => new StillImagePreviewSource(Description, _allocator, _imageMatrix);
    }

    /// <summary>A still image: every subscriber gets it at once, and again whenever it is replaced.</summary>
    public sealed class StillImagePreviewSource : IPreviewImageSource, IImageSourceImages
    {
        private readonly ImageSourceImages _images = new ImageSourceImages();
        private readonly ImageDataAllocator _allocator;
        private IReadOnlyReference<ImageData> _matrix;

        public StillImagePreviewSource(PreviewImageSourceDescription description, ImageDataAllocator allocator, ImageData matrix)
        {
            Description = description;
            _allocator = allocator;
            _matrix = matrix == null ? null : new Reference<ImageData>(matrix);
        }

        public PreviewImageSourceDescription Description { get; }

        public IImageSourceImages Images => this;

        /// <summary>The still image; setting it keeps a copy made from the allocator.</summary>
        public ImageData Matrix
        {
            get => _matrix?.Value;
            set
            {
                ImageData copy = null;
                if (value != null)
                {
                    copy = _allocator.Allocate(value.Width, value.Height);
                    Array.Copy(value.Pixels, copy.Pixels, value.Pixels.Length);
                }
                _matrix = copy == null ? null : new Reference<ImageData>(copy);
                if (_matrix != null) _images.Publish(_matrix, null);
            }
        }

        public IDisposable Subscribe(Action<IReadOnlyReference<ImageData>, IMetadataProvider> handler)
        {
            var subscription = _images.Subscribe(handler);
            var matrix = _matrix;
            if (matrix != null) handler(matrix, null);
            return subscription;
        }
    }

    /// <summary>What the preprocessing setup dialog previews and where it takes frame memory from.</summary>
    public sealed class ImageTransformSetupContext
    {
        public IReadOnlyReference<ImageDataAllocator> ImageDataAllocatorReference { get; set; }

        public IReadOnlyList<IPreviewImageSource> PreviewImageSources { get; set; }
    }

    /// <summary>
    /// The preprocessing setup dialog: rotation, mirroring and brightness, previewed live on the
    /// chosen preview source; Apply and OK hand the parameters to the parameters source.
    /// </summary>
    public class ImageTransformSetupForm : Form
    {
        private static readonly LocalizationScope Scope = new LocalizationScope("Mallenom.IPL.ImageTransformSetupForm");
        private readonly ImageTransformSetupContext _context;
        private readonly ImageTransformParametersSource _parametersSource;
        private readonly FrameImage _preview = new FrameImage { Dock = DockStyle.Fill, Name = "preview" };
        private IDisposable _subscription;
        private volatile ImageTransformParameters _edited;

        public ImageTransformSetupForm(ImageTransformSetupContext context, ImageTransformParametersSource parametersSource)
        {
            Verify.Argument.IsNotNull(context, nameof(context));
            Verify.Argument.IsNotNull(parametersSource, nameof(parametersSource));
            _context = context;
            _parametersSource = parametersSource;

            Text = Locale.Current.GetString(Scope + "Title", "Video preprocessing");
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(760, 420);

            var panel = new TableLayoutPanel { Dock = DockStyle.Right, Width = 240, ColumnCount = 1, Padding = new Padding(6) };
            SourceBox = AddRow(panel, "PreviewSource", "Preview", new ComboBox { Name = "sourceBox", DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill });
            RotationBox = AddRow(panel, "Rotation", "Rotation", new ComboBox { Name = "rotationBox", DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill });
            RotationBox.Items.AddRange(new object[] { 0, 90, 180, 270 });
            FlipHorizontalBox = AddRow(panel, null, null, new CheckBox { Name = "flipHorizontalBox", Text = Locale.Current.GetString(Scope + "FlipHorizontal", "Mirror left to right"), AutoSize = true });
            FlipVerticalBox = AddRow(panel, null, null, new CheckBox { Name = "flipVerticalBox", Text = Locale.Current.GetString(Scope + "FlipVertical", "Mirror top to bottom"), AutoSize = true });
            BrightnessBar = AddRow(panel, "Brightness", "Brightness", new TrackBar { Name = "brightnessBar", Minimum = -128, Maximum = 128, TickFrequency = 32, Dock = DockStyle.Fill });

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
            var cancel = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
            ApplyButton = new Button { Name = "applyButton", Text = "Apply", AutoSize = true };
            ApplyButton.Click += (s, e) => ApplyParameters();
            var ok = new Button { Name = "okButton", Text = "OK", AutoSize = true };
            ok.Click += (s, e) =>
            {
                ApplyParameters();
                DialogResult = DialogResult.OK;
            };
            buttons.Controls.AddRange(new Control[] { cancel, ApplyButton, ok });
            Controls.Add(_preview);
            Controls.Add(panel);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            ShowParameters(parametersSource.Parameters);
            _edited = EditedParameters;
            EventHandler edited = (s, e) => _edited = EditedParameters;
            RotationBox.SelectedIndexChanged += edited;
            FlipHorizontalBox.CheckedChanged += edited;
            FlipVerticalBox.CheckedChanged += edited;
            BrightnessBar.ValueChanged += edited;
            foreach (var source in context.PreviewImageSources ?? new IPreviewImageSource[0]) SourceBox.Items.Add(source.Description);
            SourceBox.SelectedIndexChanged += (s, e) => Subscribe();
            if (SourceBox.Items.Count > 0) SourceBox.SelectedIndex = 0;
        }

        /// <summary>Whether Apply or OK handed new parameters to the source.</summary>
        public bool ParametersWereUpdated { get; private set; }

        /// <summary>The parameters the controls show (not applied yet).</summary>
        public ImageTransformParameters EditedParameters =>
            new ImageTransformParameters((int) (RotationBox.SelectedItem ?? 0), FlipHorizontalBox.Checked, FlipVerticalBox.Checked, BrightnessBar.Value);

        /// <summary>The preview shows each frame of the chosen source preprocessed with the edited parameters.</summary>
        public FrameImage Preview => _preview;

        protected ComboBox SourceBox { get; }
        protected ComboBox RotationBox { get; }
        protected CheckBox FlipHorizontalBox { get; }
        protected CheckBox FlipVerticalBox { get; }
        protected TrackBar BrightnessBar { get; }
        protected Button ApplyButton { get; }

        private T AddRow<T>(TableLayoutPanel panel, string labelId, string labelText, T control) where T : Control
        {
            if (labelId != null) panel.Controls.Add(new Label { Text = Locale.Current.GetString(Scope + labelId, labelText), AutoSize = true, Margin = new Padding(3, 8, 3, 0) });
            panel.Controls.Add(control);
            return control;
        }

        private void ShowParameters(ImageTransformParameters parameters)
        {
            RotationBox.SelectedItem = parameters.Rotation;
            FlipHorizontalBox.Checked = parameters.FlipHorizontal;
            FlipVerticalBox.Checked = parameters.FlipVertical;
            BrightnessBar.Value = Math.Max(BrightnessBar.Minimum, Math.Min(BrightnessBar.Maximum, parameters.Brightness));
        }

        private void ApplyParameters()
        {
            _parametersSource.Parameters = EditedParameters;
            ParametersWereUpdated = true;
        }

        private void Subscribe()
        {
            _subscription?.Dispose();
            var source = _context.PreviewImageSources[SourceBox.SelectedIndex];
            _subscription = source.Images.Subscribe(OnPreviewFrame);
        }

        private void OnPreviewFrame(IReadOnlyReference<ImageData> frame, IMetadataProvider metadata)
        {
            ImageData transformed;
            try
            {
                transformed = _edited.Apply(frame.Value, _context.ImageDataAllocatorReference?.Value);
            }
            catch (ObjectDisposedException)
            {
                // The allocator went away with its kernel; the dialog is closing.
                return;
            }
            _preview.UpdateImage(ReferenceEquals(transformed, frame.Value) ? frame : new Reference<ImageData>(transformed));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscription?.Dispose();
                _subscription = null;
            }
            base.Dispose(disposing);
        }
    }
}
