using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Mallenom;
using Recar2.Controls;
using Recar2.Core;

namespace Recar2.Utility;

/// <summary>
/// Предоставляет метод для создания изображений из эталонов.
/// </summary>
public sealed class StencilsImagesCreater
{
    /// <summary>
    /// Создаёт изображения эталонов в указанном каталоге.
    /// </summary>
    public void SaveImages(string destDirectory)
    {
        // A null or empty destination is rejected before the kernel is created.
        Verify.Argument.IsNeitherNullNorEmpty(destDirectory);

        // A new kernel is created and disposed on every call, so each call reads the current
        // models afresh.
        var kernelSetup = new KernelInitializationParameters();
        using var kernel = new Kernel(kernelSetup);

        foreach (var model in kernel.ModelsSettings.Models)
        {
            foreach (var stencil in model.Stencils)
            {
                // Each model gets one subdirectory named by its id, and all of that model's
                // stencils are written into it.
                var directory = Path.Combine(destDirectory, model.Id);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                using var stencilImage = new PlateImage
                {
                    StencilId = stencil.Id,
                    Number = stencil.Description.Sample,
                    BackColor = BackColor,
                    Opacity = Opacity
                };
                
                using var image = new Bitmap(ImageWidth, ImageHeight);
                // The Graphics is disposed before Save so that all drawing is finished on the
                // bitmap when it is written.
                using (var graphics = Graphics.FromImage(image))
                {
                    stencilImage.Paint(graphics, new Rectangle(0, 0, image.Width, image.Height));
                }

                // The extension is the lower-cased format name: with the default Png, stencil "A"
                // becomes "A.png".
                var fileName = Path.Combine(directory, stencil.Id + "." + ImageFormat.ToString().ToLower());

                image.Save(fileName, ImageFormat);
            }
        }
    }

    /// <summary>
    /// Возвращает или задаёт формат файлов изображений.
    /// </summary>
    public ImageFormat ImageFormat
    {
        get;
        set;
    } = ImageFormat.Png;

    /// <summary>
    /// Возвращает или задаёт ширину создаваемых изображений в пикселях.
    /// </summary>
    public int ImageWidth
    {
        get;
        set;
    } = 400;

    /// <summary>
    /// Возвращает или задаёт высоту создаваемых изображений в пикселях.
    /// </summary>
    public int ImageHeight
    {
        get;
        set;
    } = 200;

    /// <summary>
    /// Возвращает или задаёт цвет фона создаваемых изображений.
    /// </summary>
    public Color BackColor
    {
        get;
        set;
    } = Color.Transparent;

    /// <summary>
    /// Возвращает или задаёт значение прозрачности создаваемых изображений.
    /// </summary>
    public float Opacity
    {
        get;
        set;
    } = 1.0f;
}
