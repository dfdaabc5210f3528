/*
 * Adapts ConvenientAlgorithmParameters to the setup-settings model and back. The constructor
 * creates six setting objects and registers them in Settings. Fetch copies an existing parameter
 * set into those settings and into two plain properties. GetSnapshot builds a new parameter set
 * from the current values. Setting names and defaults come from the nested Metadata class, so a
 * setting left at its default matches ConvenientAlgorithmParameters.Defaults.
 */
using Mallenom;
using Mallenom.IPL.Primitives;
using Mallenom.Primitives;
using Mallenom.Setup.Settings;
using Recar2.Algorithms;
using Recar2.Algorithms.Settings;

namespace Recar2.Internal;

/// <summary>
/// Предоставляет набор настроек для алгоритма удобного распознавания.
/// </summary>
internal sealed class ConvenientAlgorithmSettings : AlgorithmSettingsBase<ConvenientAlgorithmParameters>
{
    /// <summary>
    /// Возвращает настройку, соотвествующую параметру размера зоны обработки.
    /// </summary>
    public ISetting<AreaF> Roi
    {
        get;
    }

    /// <summary>
    /// Возвращает настройку, соотвествующую параметру способа обработки размера номерного знака.
    /// </summary>
    public IRestrictedSetting<PlateSizeMode> PlateSizeMode
    {
        get;
    }

    /// <summary>
    /// Возвращает настройку, соотвествующую параметру предварительной ширины номерного знака.
    /// </summary>
    public ISetting<SizeD> RealZone1
    {
        // Holds only the size of RealPlateSize1's rectangle; Fetch drops the rectangle's position.
        get;
    }

    /// <summary>
    /// Возвращает настройку, соотвествующую параметру окончательной ширины номерного знака.
    /// </summary>
    public ISetting<SizeD> RealZone2
    {
        get;
    }

    /// <summary>
    /// Возвращает или задаёт параметр, указывающий сочетание для визуального представления номерного знака.
    /// </summary>
    public Size ConvenientPlateSize
    {
        // This is a plain property, not an ISetting, so it is not in Settings. Its value moves
        // only through Fetch and GetSnapshot.
        get;
        set;
    }

    /// <summary>
    /// Возвращает настройку, соотвествующую параметру, указывающему способ сочетания матрицы.
    /// </summary>
    public IRestrictedSetting<bool> IsProcessAllMatrixes
    {
        get;
    }

    /// <summary>
    /// Возвращает или задаёт параметр, указывающий число сочетаемых матриц.
    /// </summary>
    public int MatrixesCount
    {
        // Like ConvenientPlateSize, this is kept outside Settings and has no metadata or default
        // of its own. A new instance holds 0 until Fetch runs.
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задаёт значение, указывающее, должно ли использоваться 
    /// нативное разрешение при обработке.
    /// </summary>
    public IRestrictedSetting<bool> UseNativeResolution
    {
        get;
        set;
    }

    /// <inheritdoc />
    public override void Fetch(ConvenientAlgorithmParameters parameters)
    {
        IsProcessAllMatrixes.Value = parameters.IsProcessAllMatrixes;
        MatrixesCount = parameters.MatrixesCount;
        Roi.Value = parameters.Roi;
        // The mode is read from RealPlateSize1 only. GetSnapshot gives this one mode to both plate
        // sizes, so a different mode on RealPlateSize2 does not survive a Fetch and GetSnapshot
        // round trip.
        PlateSizeMode.Value = parameters.RealPlateSize1.Mode;
        RealZone1.Value = parameters.RealPlateSize1.Position.Size;
        RealZone2.Value = parameters.RealPlateSize2.Position.Size;
        ConvenientPlateSize = parameters.ConvenientPlateSize;
        UseNativeResolution.Value = parameters.UseNativeResolution;
    }

    public ConvenientAlgorithmSettings()
    {
        // Each assignment inside the initializer stores the setting in its property and also
        // yields it as an array element. One expression both exposes and registers each of the six
        // settings, and Fetch relies on all of them existing.
        Settings = new ISetting[]
                   {
                       PlateSizeMode = new EnumSetting<PlateSizeMode>(Metadata.PlateSizeMode),
						RealZone1 = new Setting<SizeD>(Metadata.RealZone1),
                       RealZone2 = new Setting<SizeD>(Metadata.RealZone2),
						Roi = new Setting<AreaF>(Metadata.Roi),
                       IsProcessAllMatrixes = new BooleanSetting(Metadata.IsProcessAllMatrixes),
                       UseNativeResolution = new BooleanSetting(Metadata.UseNativeResolution)
                   };
    }

    /// <inheritdoc />
    public override ConvenientAlgorithmParameters GetSnapshot()
    {
        var matrixesCount = MatrixesCount;
        var isProcessAllMatrixes = IsProcessAllMatrixes.Value;
        var roi = Roi.Value;
        // Plate rectangles are rebuilt at the origin. A stored zone of 520 by 112 becomes a
        // RectangleD at (0, 0) with size 520 by 112, whatever position the fetched parameters had.
        var plateSize1 = new PlateSize(PlateSizeMode.Value, new RectangleD(PointD.Empty, RealZone1.Value));
        var plateSize2 = new PlateSize(PlateSizeMode.Value, new RectangleD(PointD.Empty, RealZone2.Value));

        return new ConvenientAlgorithmParameters(
            matrixesCount,
            isProcessAllMatrixes,
            roi,
            ConvenientPlateSize,
            plateSize1,
            plateSize2,
            UseNativeResolution.Value);
    }

    /// <summary>
    /// Each metadata entry pairs the setting's name with a default taken from
    /// ConvenientAlgorithmParameters.Defaults.
    /// </summary>
    private static class Metadata
    {
        [NotNull]
        public static SettingMetadata<AreaF> Roi
        {
            get;
        } = new()
            {
                Name = "Roi",
                DefaultValue = ConvenientAlgorithmParameters.Defaults.Roi
            };

        [NotNull]
        public static RestrictedSettingMetadata<PlateSizeMode> PlateSizeMode
        {
            get;
        } = new()
            {
                Name = "PlateSizeMode",
                DefaultValue = ConvenientAlgorithmParameters.Defaults.RealPlateSize1.Mode
            };

        public static SettingMetadata<SizeD> RealZone1
        {
            get;
        } = new()
            {
                Name = "RealZone1",
                DefaultValue = ConvenientAlgorithmParameters.Defaults.RealPlateSize1.Position.Size
            };

        public static SettingMetadata<SizeD> RealZone2
        {
            get;
        } = new()
            {
                Name = "RealZone2",
                DefaultValue = ConvenientAlgorithmParameters.Defaults.RealPlateSize2.Position.Size
            };

        [NotNull]
        public static RestrictedSettingMetadata<bool> IsProcessAllMatrixes
        {
            get;
        } = new()
            {
                Name = "IsProcessAllMatrixes",
                DefaultValue = ConvenientAlgorithmParameters.Defaults.IsProcessAllMatrixes
            };

        [NotNull]
        public static RestrictedSettingMetadata<bool> UseNativeResolution
        {
            get;
        } = new()
            {
                Name = "UseNativeResolution",
                DefaultValue = ConvenientAlgorithmParameters.Defaults.UseNativeResolution
            };
    }
}
