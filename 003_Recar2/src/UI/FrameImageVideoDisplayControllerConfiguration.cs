using System.Collections.Generic;
using System.Drawing;
using Mallenom;
using Mallenom.Storage;
using Recar2.Core.UI;

namespace Recar2.UI;

/// <summary>
/// Представляет конфигурацию <see cref="FrameImageVideoDisplayController"/>.
/// </summary>
internal sealed class FrameImageVideoDisplayControllerConfiguration
{
    /// <summary>
    /// Возвращает или задаёт значение, указывающее, должно ли отображаться имя канала.
    /// </summary>
    public bool ShowChannelName
    {
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задаёт значение, указывающее, должен ли отображаться FPS этапа распознавания.
    /// </summary>
    public bool ShowFps
    {
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задаёт состояние видимости визуального представления источника видеопотока.
    /// </summary>
    public OverlayVisibility VideoSourceWidgetsVisibility
    {
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задаёт значение, указывающее, должно ли отображаться видео.
    /// </summary>
    public bool ShowVideoStream
    {
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задаёт значение, указывающее, должен ли отображаться контрастный вид области распознавания.
    /// </summary>
    public bool ShowImageContrast
    {
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задаёт значение, указывающее, должны ли отображаться этапы распознавания.
    /// </summary>
    public bool ShowRecognitionStage
    {
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задаёт значение, указывающее, должны ли отображаться распознанные номера.
    /// </summary>
    public bool ShowRecognizedNumber
    {
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задаёт область кадра, выбранную для отображения в отдельном окне.
    /// </summary>
    public Rectangle ImageContrastBounds
    {
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задаёт значение, указывающее, должна ли отображаться информация алгоритма сопровождения.
    /// </summary>
    public bool ShowMotionData
    {
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задаёт значение, указывающее, должна ли отображаться информация принятия решения.
    /// </summary>
    public bool ShowDecisionInfo
    {
        get;
        set;
    }

    /// <summary>
    /// Возвращает значение, указывающее, отличаются ли текущие параметры настройки
    /// отображения видеопотока от значений, устанавливаемых по умолчанию.
    /// </summary>
    public bool IsNotDefault =>
        !ShowChannelName
        || !ShowFps
        || !ShowVideoStream
        || ShowImageContrast
        || ShowRecognitionStage
        || ShowMotionData
        || !ShowRecognizedNumber
        || VideoSourceWidgetsVisibility != OverlayVisibility.OnHover
        || ShowDecisionInfo;

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="FrameImageVideoDisplayControllerConfiguration"/>.
    /// </summary>
    public FrameImageVideoDisplayControllerConfiguration()
    {
        // The constructor starts from the same defaults that Save omits and Load falls back to.
        // ImageContrastBounds stays Rectangle.Empty.
        ShowChannelName = Default.ShowChannelName;
        ShowFps = Default.ShowFps;
        ShowRecognizedNumber = Default.ShowRecognizedNumber;
        ShowVideoStream = Default.ShowVideoStream;
        ShowImageContrast = Default.ShowImageContrast;
        ShowRecognitionStage = Default.ShowRecognitionStage;
        ShowMotionData = Default.ShowMotionData;
        VideoSourceWidgetsVisibility = Default.VideoSourceWidgetsVisibility;
        ShowDecisionInfo = Default.ShowDecisionInfo;
    }

    /// <summary>
    /// Получает параметры конфигурации из указанного <see cref="FrameImageVideoDisplayController"/>.
    /// </summary>
    public void FetchFrom(FrameImageVideoDisplayController controller)
    {
        // A null controller is rejected.
        Verify.Argument.IsNotNull(controller);

        ShowVideoStream = controller.ShowVideoStream;
        ShowChannelName = controller.ShowChannelName;
        // The FPS flag is stored on controller.Image rather than on the controller itself.
        ShowFps = controller.Image.FPSVisible;
        ShowImageContrast = controller.ShowImageContrast;
        // The bounds are copied even when the contrast view is off, so the last selected area is
        // kept in memory.
        ImageContrastBounds = controller.ImageContrastBounds;
        ShowRecognitionStage = controller.ShowRecognitionStage;
        ShowMotionData = controller.ShowMotionData;
        ShowRecognizedNumber = controller.ShowRecognizedNumber;
        VideoSourceWidgetsVisibility = controller.VideoSourceWidgetsVisibility;
        ShowDecisionInfo = controller.ShowDecisionInfo;
    }

    /// <summary>
    /// Применяет параметры конфигурации к указанному <see cref="FrameImageVideoDisplayController"/>.
    /// </summary>
    public void ApplyTo(FrameImageVideoDisplayController controller)
    {
        Verify.Argument.IsNotNull(controller);

        controller.ShowChannelName = ShowChannelName;
        controller.Image.FPSVisible = ShowFps;
        controller.ShowVideoStream = ShowVideoStream;
        controller.ShowRecognitionStage = ShowRecognitionStage;
        controller.ShowMotionData = ShowMotionData;
        controller.ShowRecognizedNumber = ShowRecognizedNumber;
        controller.VideoSourceWidgetsVisibility = VideoSourceWidgetsVisibility;

        // Bounds are applied only when the contrast view is on and they are not empty. Empty
        // bounds leave the controller's current area unchanged.
        if (ShowImageContrast)
        {
            if (!ImageContrastBounds.IsEmpty)
            {
                controller.ImageContrastBounds = ImageContrastBounds;
            }
        }

        // This is set after the bounds, so the controller already holds the restored area when the
        // contrast view is turned on.
        controller.ShowImageContrast = ShowImageContrast;
        controller.ShowDecisionInfo = ShowDecisionInfo;
    }

    /// <summary>
    /// Сериализует параметры конфигурации, значения которых не равны значениям по умолчанию, в указанное
    /// контекстное хранилище данных.
    /// </summary>
    /// <param name="writer">
    /// <see cref="IObjectStorageWriter"/>, открытый для записи.
    /// </param>
    public void Save(IObjectStorageWriter writer)
    {
        Verify.Argument.IsNotNull(writer);

        // Only values that differ from Default are written. Load treats a missing entry as the
        // default, so changing a Default constant changes the meaning of configurations that were
        // already saved.
        SaveIfNotDefault(writer, nameof(ShowChannelName), ShowChannelName, Default.ShowChannelName);
        SaveIfNotDefault(writer, nameof(ShowFps), ShowFps, Default.ShowFps);
        SaveIfNotDefault(writer, nameof(VideoSourceWidgetsVisibility), VideoSourceWidgetsVisibility, Default.VideoSourceWidgetsVisibility);
        SaveIfNotDefault(writer, nameof(ShowVideoStream), ShowVideoStream, Default.ShowVideoStream);
        SaveIfNotDefault(writer, nameof(ShowRecognitionStage), ShowRecognitionStage, Default.ShowRecognitionStage);
        SaveIfNotDefault(writer, nameof(ShowMotionData), ShowMotionData, Default.ShowMotionData);

        // The contrast flag is written only together with non-empty bounds. A true flag with empty
        // bounds is not stored and reads back as false.
        if (ShowImageContrast)
        {
            if (!ImageContrastBounds.IsEmpty)
            {
                writer.WriteParameter(nameof(ShowImageContrast), ShowImageContrast);

                // The bounds go into a child object whose attribute names must match the ones read
                // in Load.
                var child = writer.BeginChildObject(nameof(ImageContrastBounds));

                child.WriteAttribute(nameof(ImageContrastBounds.X), ImageContrastBounds.X);
                child.WriteAttribute(nameof(ImageContrastBounds.Y), ImageContrastBounds.Y);
                child.WriteAttribute(nameof(ImageContrastBounds.Width), ImageContrastBounds.Width);
                child.WriteAttribute(nameof(ImageContrastBounds.Height), ImageContrastBounds.Height);

                writer.EndChildObject(child);
            }
        }

        SaveIfNotDefault(writer, nameof(ShowRecognizedNumber), ShowRecognizedNumber, Default.ShowRecognizedNumber);
        SaveIfNotDefault(writer, nameof(ShowDecisionInfo), ShowDecisionInfo, Default.ShowDecisionInfo);
    }

    /// <summary>
    /// Десериализует параметры конфигурации из указанного контекстного хранилища данных.
    /// </summary>
    /// <param name="reader">
    /// <see cref="IObjectStorageReader"/>, открытый для чтения.
    /// </param>
    public void Load(IObjectStorageReader reader)
    {
        Verify.Argument.IsNotNull(reader);

        ShowChannelName = reader.TryReadParameter(nameof(ShowChannelName), Default.ShowChannelName);
        ShowFps = reader.TryReadParameter(nameof(ShowFps), Default.ShowFps);
        ShowVideoStream = reader.TryReadParameter(nameof(ShowVideoStream), Default.ShowVideoStream);
        ShowRecognitionStage = reader.TryReadParameter(nameof(ShowRecognitionStage), Default.ShowRecognitionStage);
        ShowMotionData = reader.TryReadParameter(nameof(ShowMotionData), Default.ShowMotionData);
        // A missing entry gives false, and then the bounds below are not read.
        ShowImageContrast = reader.TryReadParameter(nameof(ShowImageContrast), Default.ShowImageContrast);
        ShowRecognizedNumber = reader.TryReadParameter(nameof(ShowRecognizedNumber), Default.ShowRecognizedNumber);
        ShowDecisionInfo = reader.TryReadParameter(nameof(ShowDecisionInfo), Default.ShowDecisionInfo);

        VideoSourceWidgetsVisibility = reader.TryReadParameter(nameof(VideoSourceWidgetsVisibility), Default.VideoSourceWidgetsVisibility);

        // When the flag is false, ImageContrastBounds keeps its previous value. When the flag is
        // true but the child is missing, the bounds become Empty, which ApplyTo then skips.
        if (ShowImageContrast)
        {
            var child = reader.TryGetChildStorage(nameof(ImageContrastBounds));

            if (child is not null)
            {
                ImageContrastBounds = new Rectangle(
                    child.ReadAttribute<int>(nameof(ImageContrastBounds.X)),
                    child.ReadAttribute<int>(nameof(ImageContrastBounds.Y)),
                    child.ReadAttribute<int>(nameof(ImageContrastBounds.Width)),
                    child.ReadAttribute<int>(nameof(ImageContrastBounds.Height)));
            }
            else
            {
                ImageContrastBounds = Rectangle.Empty;
            }
        }
    }

    /// <summary>
    /// EqualityComparer&lt;T&gt;.Default compares bool and enum values without boxing. Equal values
    /// are skipped, so nothing is written for them.
    /// </summary>
    private static void SaveIfNotDefault<T>(IObjectStorageWriter writer, string name, T value, T defaultValue)
    {
        if (!EqualityComparer<T>.Default.Equals(value, defaultValue))
        {
            writer.WriteParameter(name, value);
        }
    }

    /// <summary>
    /// IsNotDefault repeats these values as literals, so any change here must also be made there.
    /// </summary>
    private static class Default
    {
        public const bool ShowChannelName = true;
        public const bool ShowFps = true;
        public const OverlayVisibility VideoSourceWidgetsVisibility = OverlayVisibility.OnHover;
        public const bool ShowVideoStream = true;
        public const bool ShowImageContrast = false;
        public const bool ShowRecognitionStage = false;
        public const bool ShowRecognizedNumber = true;
        public const bool ShowMotionData = false;
        public const bool ShowDecisionInfo = false;
    }
}
