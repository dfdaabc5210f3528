/*
 * Checks how a video slot's display options are stored in XmlObjectStorage. A configuration left
 * at its defaults writes nothing, and options fetched from one controller, then saved, loaded and
 * applied to another controller, reach it unchanged.
 */
using System.Drawing;
using Mallenom.Imaging;
using Mallenom.Storage;
using Recar2.Core.UI;
using Recar2.UI;
using Xunit;

namespace Recar2.Tests
{
    public class DisplayConfigurationTests
    {
        [Fact]
        public void DefaultsAreNotWritten()
        {
            var storage = new XmlObjectStorage("Display");
            var configuration = new FrameImageVideoDisplayControllerConfiguration();

            configuration.Save(storage);

            // Parameters become child elements of the storage element, so having no child elements
            // means no option was written.
            Assert.False(configuration.IsNotDefault);
            Assert.False(storage.Element.HasElements);
        }

        [Fact]
        public void SavedOptionsComeBackOnAController()
        {
            using var image = new FrameImage();
            var source = new FrameImageVideoDisplayController(image, new KernelUIConfiguration())
            {
                ShowFps = false,
                ShowVideoStream = false,
                ShowMotionData = true,
                ShowImageContrast = true,
                ImageContrastBounds = new Rectangle(1, 2, 30, 40),
                VideoSourceWidgetsVisibility = OverlayVisibility.Never
            };
            var saved = new FrameImageVideoDisplayControllerConfiguration();
            // FetchFrom copies the source controller's current options into the configuration
            // before it is saved.
            saved.FetchFrom(source);
            var storage = new XmlObjectStorage("Display");
            saved.Save(storage);

            var loaded = new FrameImageVideoDisplayControllerConfiguration();
            loaded.Load(storage);
            using var otherImage = new FrameImage();
            var target = new FrameImageVideoDisplayController(otherImage, new KernelUIConfiguration());
            loaded.ApplyTo(target);

            Assert.False(target.ShowFps);
            Assert.False(target.ShowVideoStream);
            Assert.True(target.ShowMotionData);
            Assert.True(target.ShowImageContrast);
            Assert.Equal(new Rectangle(1, 2, 30, 40), target.ImageContrastBounds);
            Assert.Equal(OverlayVisibility.Never, target.VideoSourceWidgetsVisibility);
            // ShowRecognizedNumber was never set on the source, so the target keeps the
            // controller's default, true.
            Assert.True(target.ShowRecognizedNumber);
        }
    }
}
