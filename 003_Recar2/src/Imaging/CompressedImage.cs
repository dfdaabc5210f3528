using Mallenom;

namespace Recar2.Imaging;

/// <summary>
/// Представляет легковесный контейнер для изображения в сжатом формате.
/// </summary>
public sealed class CompressedImage
{
    /// <summary>
    /// Возвращает формат сжатого изображения.
    /// </summary>
    /// <remarks>Формат подразумевает расширение файла без точки.</remarks>
    [NotNull]
    public string Format
    {
        get;
    }

    /// <summary>
    /// Возвращает бинарное содержимое файла изображения.
    /// </summary>
    [NotNull]
    public byte[] ImageData
    {
        get;
    }

    /// <summary>
    /// Возвращает ширину изображения в пикселях.
    /// </summary>
    public int Width
    {
        get;
    }

    /// <summary>
    /// Возвращает высоту изображения в пикселях.
    /// </summary>
    public int Height
    {
        get;
    }

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="CompressedImage"/>.
    /// </summary>
    public CompressedImage(string format, byte[] imageData, int width, int height)
    {
        // The format is a file extension without a dot and must contain non-whitespace text.
        Verify.Argument.IsNeitherNullNorWhitespace(format);
        Verify.Argument.IsNotNull(imageData);
        // Zero sizes are allowed; only negative ones are rejected. The sizes are not checked
        // against ImageData.
        Verify.Argument.IsNotNegative(width);
        Verify.Argument.IsNotNegative(height);

        Format = format;
        // The array reference is kept as passed, so later changes by the caller are visible here.
        ImageData = imageData;
        Width = width;
        Height = height;
    }
}
