/*
 * Edits the general recognition-algorithm settings held by a configuration context. The
 * constructor fills the combo boxes with localized enum items, takes numeric ranges and default
 * states from the setting descriptors, and hides one of two sections depending on whether the
 * context is advanced. InternalUpdateControl and InternalSetDefaults push a context snapshot into
 * the controls through UpdateControls. InternalApply goes the other way: it rebuilds all six
 * parameter records, taking edited fields from the controls and every other field from the
 * context's current parameters, and stores them with SetSnapshot. Every edit event handler ends in
 * Modify.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Mallenom.Localization;
using Mallenom.Localization.WinForms;
using Mallenom.Setup;
using static Mallenom.Verify;

using Recar2.Core;
using Recar2.Core.UI;
using Recar2.Algorithms;
using Recar2.Algorithms.Settings;

using Recar2.UI;

namespace Recar2.Controls
{
    /// <summary>
    /// Визуальный компонент для редактирования конфигурации общих параметров
    /// алгоритмов распознавания.
    /// </summary>
    /// <ingroup KernelUICore_Settings
    /// @{
    ///   <p class="Title Group">Визуальные компоненты настройки общих параметров
    ///   алгоритмов распознавания<p>
    /// @}
    /// <ingroup KernelUI_Settings
    /// @{
    ///   <p class="Title Group">Визуальные компоненты настройки общих параметров
    ///   алгоритмов распознавания<p>
    /// @}
    /// </summary>
    sealed partial class GeneralAlgSetup : CommonSetupControl
    {
        /// <summary>
        /// The one object used both to read snapshots, defaults and setting descriptors and to
        /// write the applied parameters back.
        /// </summary>
        private readonly ProcessUnitConfigurationContext _context;

        #region Конструкторы

        /// <summary>
        /// Создает компонент для редактирования конфигурации общих параметров
        /// алгоритмов распознавания.
        /// </summary>
        /// <param name="context">Контекст конфигурирования.</param>
        /// <exception cref="ArgumentNullException">Значение <paramref 
        /// name="context"> null</paramref>.</exception>
        public GeneralAlgSetup(ProcessUnitConfigurationContext context)
        {
            Argument.IsNotNull(context, nameof(context));
            _context = context;
            
            // Must run before Localize and before any DataSource or range assignment, because the
            // control fields are null until InitializeComponent creates them.
            InitializeComponent();
            this.Localize(LocalizationScope);

            // The lists hold the localized items returned by Enums.GetItems, and UpdateControls
            // selects entries with Enums.GetItem for the same enum. Selection therefore depends on
            // both sides producing matching items.
            _cmbZoneSearchMethod.DataSource = Enums.GetItems<ZoneSearchMethod>(Locale.Current);
            _cmbBlockFromDecision.DataSource = Enums.GetItems<BlockByPrevDecisionMode>(Locale.Current);

            // IntPtr.Size is 8 only in a 64-bit process. In a 32-bit process every localization
            // strategy except MultiStage is offered.
            _cmbLocalizationStrategy.DataSource = IntPtr.Size == 8
                ? Enums.GetItems<LocalizationStrategy>(Locale.Current)
                : Enums.GetItems<LocalizationStrategy>(Locale.Current)
                    .Where(item => item.Value != LocalizationStrategy.MultiStage)
                    .ToArray();
            
            // In a 32-bit process the list is narrowed to the single DefineFraming method.
            _cmbRecognitionMethod.DataSource = IntPtr.Size == 8
                ? Enums.GetItems<RecognitionMethod>(Locale.Current)
                : Enums.GetItems<RecognitionMethod>(Locale.Current)
                    .Where(item => item.Value == RecognitionMethod.DefineFraming)
                    .ToArray();
            
            // In a 32-bit process only the Off detection type is offered.
            _cbxDetectionStrategy.DataSource = IntPtr.Size == 8
                ? Enums.GetItems<VehicleDetectionType>(Locale.Current)
                : Enums.GetItems<VehicleDetectionType>(Locale.Current)
                .Where(item => item.Value == VehicleDetectionType.Off)
                .ToArray();
            
            _trkProbabilityThreshold.BackColor = UIUtils.TrackBarOnTabBackColor;

            // Takes ranges and defaults from the decision algorithm setting descriptors. The InMs
            // and InSec variants match the conversions used later: TotalMilliseconds and
            // FromMilliseconds for the decision timeout, TotalSeconds and FromSeconds for the
            // motion timeout. Changing the unit in one of these places requires changing it in the
            // others.
            var snapshot = _context.GetDecisionAlgSettings();
            snapshot.DecisionTimeout.SetupControlInMs(_txtDecisionTimeout);
            snapshot.MotionTimeout.SetupControlInSec(_txtMotionTimeout);
            snapshot.MinDecisionFrames.SetupControl(_txtMinFrames);
            snapshot.MaxDecisionFrames.SetupControl(_txtMaxFrames);
            snapshot.FrameNumberFromDetectMotion.SetupControl(_txtFrameNumberFromDetectMotion);
            snapshot.MaxAllowedUnrecognizedChars.SetupControl(_txtMaxAllowedUnrecognizedChars);
            snapshot.MinUnrecogDecisionFrames.SetupControl(_txtMinUnrecogDecisionFrames);
            snapshot.MaxProbDifference.SetupControl(_txtMaxProbabilityDifference);
            
            // Only the default state is set here. The actual checked value is assigned later by
            // UpdateControls.
            _chkMakeUnrecogDecision.DefaultChecked = snapshot.MakeUnrecogDecisionByMotion.Default;

            var processUnitSettings = _context.GetProcessUnitSettings();
            processUnitSettings.FrameQueueSize.SetupControl(_txtFrameQueueSize);

            var decisionHelperSettings = _context.GetDecisionHelperSettings();
            _chkIgnoreMovementDirection.DefaultChecked = decisionHelperSettings.IgnoreMovementDirection.Default;
            _chkKnownPlateListEnabled.DefaultChecked = decisionHelperSettings.KnownPlateListEnabled.Default;
            _chkFrozenIsBlock.DefaultChecked = processUnitSettings.FrozenBlockEnabled.Default;
            var knownPlatesSettings = _context.GetKnownPlatesSettings();
            knownPlatesSettings.MinSimilarity.SetupControl(_txtMinPlateSimilarity);

            // The picker edits a duration rather than a date. A TimeSpan is added to
            // DateTimePicker.MinimumDateTime for display and read back as TimeOfDay. These lines
            // replace the designer's custom format with the localized one, and the Min and Max
            // bounds come from the DecisionKeepTimeout descriptor.
            _dtDecisionKeepTimeout.Format = DateTimePickerFormat.Custom;
            _dtDecisionKeepTimeout.CustomFormat = Locale.Current.GetString(LocalizationScope + "TimeFormat");
            _dtDecisionKeepTimeout.MinDate = DateTimePicker.MinimumDateTime.Add(processUnitSettings.DecisionKeepTimeout.Minimum);
            _dtDecisionKeepTimeout.MaxDate = DateTimePicker.MinimumDateTime.Add(processUnitSettings.DecisionKeepTimeout.Maximum);
                                    
            SetTooltips();
            
            Text = Locale.Current.GetString(LocalizationScope + "GeneralAlgSetupTab");

            // Only one of the two sections is kept, and the control is shrunk by the height of the
            // hidden one. For example, from the designer height of 743, the advanced case hides
            // the 88-pixel composite panel and leaves 655. The other case hides the 160-pixel
            // advanced group, moves the composite panel up into its place, and leaves 583.
            if (_context.IsAdvanced)
            {
                _pnlComposite.Visible = false;
                SetBounds(0, 0, 0, Height - _pnlComposite.Height, BoundsSpecified.Height);
            }
            else
            {
                _grpAdvanced.Visible = false;
                _pnlComposite.Location = _grpAdvanced.Location;
                SetBounds(0, 0, 0, Height - _grpAdvanced.Height, BoundsSpecified.Height);
            }
        }
        #endregion
                        
        #region Настройка
        /// <summary>
        /// Sets the tooltip for the keep-timeout picker, the only control that receives one, using
        /// a localization key.
        /// </summary>
        private void SetTooltips()
        {
            //Описания параметров
            _tooltip.SetLocalizedToolTip(_dtDecisionKeepTimeout, LocalizationScope, "DecisionKeepTimeoutTooltip");
        }

        /// <summary>
        /// Обновляет визуальный компонент, отражая значения конфигурации общих 
        /// параметров, которую описывает контекст конфигурирования.
        /// </summary>
        protected override void InternalUpdateControl()
        {
            // Reads the context's current snapshot and passes it to the overload that fills every
            // control.
            UpdateControls(_context.GetSnapshot());
        }
        
        /// <summary>
        /// Обновляет элементы управления на основе данных из снимка контекста конфигурирования.
        /// </summary>
        /// <param name="p">Снимок конфигурации основных настроек.</param>
        void UpdateControls(ProcessUnitConfigurationContext.Parameters p)
        {
            // Fills the two decision-helper checkboxes first, then the process-unit, decision,
            // stencil, composite and known-plate controls.
            UpdateControls(p.DecisionHelper);

            _txtFrameQueueSize.Value = p.ProcessUnit.FrameQueueSize;
            _cmbBlockFromDecision.SelectedItem = Enums.GetItem(p.ProcessUnit.BlockByPrevDecisionMode, Locale.Current);
            // Shows the duration as an offset from the picker's minimum date, the inverse of the
            // TimeOfDay read in GetProcessUnitParameters.
            _dtDecisionKeepTimeout.Value = DateTimePicker.MinimumDateTime.Add(p.ProcessUnit.DecisionKeepTimeout);
            _chkDirectionBlockUp.Checked = p.ProcessUnit.BlockUp;
            _chkDirectionBlockDown.Checked = p.ProcessUnit.BlockDown;
            _chkDirectionBlockUndefined.Checked = p.ProcessUnit.BlockUndefined;
            _chkFrozenIsBlock.Checked = p.ProcessUnit.FrozenBlockEnabled;

            _txtMotionTimeout.Value = (decimal)p.DecisionAlg.MotionTimeout.TotalSeconds;
            _chkMakeUnrecogDecision.Checked = p.DecisionAlg.MakeUnrecogDecisionByMotion;
            _txtFrameNumberFromDetectMotion.Value = p.DecisionAlg.FrameNumberFromDetectMotion;

            // The threshold is a fraction scaled onto the track bar range. With the designer range
            // 0 to 1000, a threshold of 0.7 shows the text "0.70" and the bar value 700. The int
            // cast truncates, so any precision finer than one step is dropped.
            _txtMinDecisionThreshold.Text = p.DecisionAlg.MinDecisionThreshold.ToString("0.00");
            _trkProbabilityThreshold.Value = (int)(_trkProbabilityThreshold.Minimum + p.DecisionAlg.MinDecisionThreshold * 
                (_trkProbabilityThreshold.Maximum - _trkProbabilityThreshold.Minimum));
            _txtDecisionTimeout.Value = (decimal)p.DecisionAlg.DecisionTimeout.TotalMilliseconds;
            _txtMaxFrames.Value = p.DecisionAlg.MaxDecisionFrames;
            _txtMinFrames.Value = p.DecisionAlg.MinDecisionFrames;
            _txtMaxAllowedUnrecognizedChars.Value = p.DecisionAlg.MaxAllowedUnrecognizedChars;
            _txtMaxProbabilityDifference.Value = (decimal)p.DecisionAlg.MaxProbDifference;
            _txtMinUnrecogDecisionFrames.Value = p.DecisionAlg.MinUnrecogDecisionFrames;

            _cmbZoneSearchMethod.SelectedItem = Enums.GetItem(p.RecogStencilAlg.ZoneSearchMethod, Locale.Current);
            
            _cmbLocalizationStrategy.SelectedItem = Enums.GetItem(p.CompositeAlg.ProcessingStrategy.Localization, 
                Locale.Current);
            
            _cmbRecognitionMethod.SelectedItem = Enums.GetItem(p.CompositeAlg.RecognitionMethod,
                Locale.Current);

            _cbxDetectionStrategy.SelectedItem = Enums.GetItem(p.CompositeAlg.VehicleDetectionStrategy.VehicleDetectionType,
                 Locale.Current);

            _txtMinPlateSimilarity.Value = (decimal)p.KnownPlatesAlgorithm.MinSimilarity;

            // Covers the case where the Checked assignment above left the value unchanged and so
            // raised no CheckedChanged event. The group's enabled state then still matches the
            // checkbox.
            _grpMakeUnrecogDecision.Enabled = _chkMakeUnrecogDecision.Checked;
        }

        /// <summary>
        /// Обновляет элементы управления на основе параметров помощника принятия решения.
        /// </summary>
        /// <param name="parameters">Параметры помощника принятия решения.</param>
        void UpdateControls(DecisionHelperParameters parameters)
        {
            // Only these two flags are edited here. DecisionHistoryLength is carried over
            // unchanged in GetDecisionHelperParameters.
            _chkIgnoreMovementDirection.Checked = parameters.IgnoreMovementDirection;
            _chkKnownPlateListEnabled.Checked = parameters.KnownPlateListEnabled;
        }
        #endregion
                
        #region Получение настроек

        /// <summary>
        /// Each Get method follows the same pattern. It starts from the context's current
        /// parameters and replaces only the fields shown in this control, so settings edited
        /// elsewhere keep their values.
        /// </summary>
        private DecisionHelperParameters GetDecisionHelperParameters()
        {
            var snapshot = _context.DecisionHelperParametersSource.Parameters;
            return new(
                _chkIgnoreMovementDirection.Checked,
                snapshot.DecisionHistoryLength,
                _chkKnownPlateListEnabled.Checked);
        }

        private ProcessUnitParameters GetProcessUnitParameters()
        {
            var snapshot = _context.ProcessUnitParametersSource.Parameters;
            // The keep timeout is recovered as TimeOfDay, which is the offset added to
            // MinimumDateTime in UpdateControls.
            return new(
                snapshot.MotionDetectMethod,
                _dtDecisionKeepTimeout.Value.TimeOfDay,
                (int)_txtFrameQueueSize.Value,
                snapshot.IsCopyImagesInMotionsFrames,
                Enums.ToEnum<BlockByPrevDecisionMode>(_cmbBlockFromDecision.SelectedItem),
                _chkDirectionBlockUp.Checked,
                _chkDirectionBlockDown.Checked,
                _chkDirectionBlockUndefined.Checked,
                _chkFrozenIsBlock.Checked,
                snapshot.FrozenCounter,
                snapshot.FrozenPlateZoneIntersection);
        }

        private DecisionAlgParameters GetDecisionAlgParameters()
        {
            var snapshot = _context.DecisionAlgParametersSource.Parameters;
            // Maps the track bar back to a fraction, the inverse of the mapping in UpdateControls.
            // A value of 700 on the 0 to 1000 range gives 0.7.
            return new(
                TimeSpan.FromMilliseconds((double)_txtDecisionTimeout.Value),
                (double)_txtMaxProbabilityDifference.Value,
                (double)(_trkProbabilityThreshold.Value - _trkProbabilityThreshold.Minimum) /
                    (_trkProbabilityThreshold.Maximum - _trkProbabilityThreshold.Minimum),
                (int)_txtMinFrames.Value,
                (int)_txtMinUnrecogDecisionFrames.Value,
                (int)_txtMaxFrames.Value,
                (int)_txtMaxAllowedUnrecognizedChars.Value,
                snapshot.SelectBestPlateForStencilStep,
                TimeSpan.FromSeconds((double)_txtMotionTimeout.Value),
                _chkMakeUnrecogDecision.Checked,
                (int)_txtFrameNumberFromDetectMotion.Value,
                snapshot.IsImproveBestResult,
                snapshot.IsImproveUnrecogSymbols,
                snapshot.IntersectionThreshold,
                snapshot.ValueSymbolCoef,
                snapshot.IsCoeffConfidenceEnabled,
                snapshot.ReductionConfidenceCoefficient);
        }


        private RecogStencilAlgParameters GetRecogStencilAlgParameters()
        {
            var snapshot = _context.RecogStencilAlgParametersSource.Parameters;
            // Of all the stencil parameters, only ZoneSearchMethod comes from this control.
            return new(
                snapshot.LocalizationBrightStep,
                snapshot.FirstGoodModelOut,
                Enums.ToEnum<ZoneSearchMethod>(_cmbZoneSearchMethod.SelectedItem),
                snapshot.MinPlateWidth,
                snapshot.MaxPlateWidth,
                snapshot.MinPlateHeight,
                snapshot.MaxPlateHeight,
                snapshot.SymbolProperties,
                snapshot.MinAllowRecogSymbolCount,
                snapshot.MaxAllowUnrecogSymbolCount,
                snapshot.SymbolRecogMinProbability,
                snapshot.SegmKDX,
                snapshot.SegmKDY,
                snapshot.ReplaceStencilSymbPosition,
                snapshot.ThSymbolsIntersection,
                snapshot.RecognitionBrightStep,
                snapshot.RecognTryRecoveryPlateNeuro);
        }

        private KnownPlatesAlgorithmParameters GetKnownPlatesAlgorithmParameters()
        {
            var snapshot = _context.KnownPlatesAlgorithmParametersSource.Parameters;
            // The minimum similarity comes from the control and MaxShift is carried over.
            return new((double)_txtMinPlateSimilarity.Value, snapshot.MaxShift);
        }

        private CompositeAlgorithmParameters GetCompositeAlgorithmParameters()
        {
            var snapshot = _context.CompositeAlgParametersSource.Parameters;
            // The localization strategy, detection type and recognition method come from the three
            // combo boxes. The image-resizing part of the processing strategy is kept from the
            // current parameters.
            return new(
                snapshot.IsVehicleTypeClassificationEnabled,
                snapshot.IsSpecialTransportClassificationEnabled,
                new ProcessingStrategy(
                    Enums.ToEnum<LocalizationStrategy>(_cmbLocalizationStrategy.SelectedItem),
                    snapshot.ProcessingStrategy.ImageResizing),
                new VehicleDetectionStrategy(
                    Enums.ToEnum<VehicleDetectionType>(_cbxDetectionStrategy.SelectedItem)),
                snapshot.AllowedUnrecognizedSymbolCount,
                snapshot.UsePlateSizeSpecifiedLimitsInRecognitionStage,
                Enums.ToEnum<RecognitionMethod>(_cmbRecognitionMethod.SelectedItem),
                snapshot.IsInvertingColorsOnLPRNet,
                snapshot.QuadWarpType,
                snapshot.ConfidenceCalcType);
        }

        /// <summary>
        /// Сохраняет параметры алгоритмов на основе снимка состояния элементов управления.
        /// </summary>
        /// <returns>Значение true, если параметры успешно сохранены, или значение false 
        /// в противном случае.</returns>
        protected override bool InternalApply()
        {           
            // All six records are rebuilt and stored as one snapshot. The argument order must
            // match the Parameters constructor.
            _context.SetSnapshot(new ProcessUnitConfigurationContext.Parameters(
                GetDecisionHelperParameters(),
                GetProcessUnitParameters(),
                GetDecisionAlgParameters(), 
                GetRecogStencilAlgParameters(),
                GetCompositeAlgorithmParameters(),
                GetKnownPlatesAlgorithmParameters()));

            // The result is true in every case, since no validation happens here.
            return true;
        }
        #endregion
                
        #region Дефолтные настройка
        /// <summary>
        /// Устанавливает дефолтные параметры в элементы управления и контекст конфигурирования.
        /// </summary>
        protected override void InternalSetDefaults()
        {
            // Shows the context's defaults in the controls only. The context itself is written
            // only by InternalApply.
            UpdateControls(_context.GetDefaultsSnapshot());
        }
        #endregion
        
        #region Обработка событий
        /// <summary>
        /// Wired to both Scroll and ValueChanged, so a programmatic change of Value, such as the
        /// one in UpdateControls, also refreshes the label and calls Modify.
        /// </summary>
        private void OnScroll(object sender, EventArgs a)
        {
            // The same fraction as in GetDecisionAlgParameters. The label shows it to two
            // decimals, so 695 becomes "0.70".
            double value = (double)(_trkProbabilityThreshold.Value - _trkProbabilityThreshold.Minimum) / 
                (_trkProbabilityThreshold.Maximum - _trkProbabilityThreshold.Minimum);
            _txtMinDecisionThreshold.Text = value.ToString("0.00");
            Modify();
        }

        /// <summary>
        /// Handles ValueChanged, KeyDown and KeyPress from the designer wiring. Its EventArgs
        /// parameter accepts KeyEventArgs and KeyPressEventArgs through delegate contravariance.
        /// </summary>
        private void SettingsChanged(object sender, EventArgs a)
        {
            Modify();
        }

        private void _chkMakeUnrecogDecisionByMotion_CheckedChanged(object sender, EventArgs args)
        {
            // The section's controls can be edited only while making decisions for unrecognized
            // plates is enabled.
            _grpMakeUnrecogDecision.Enabled = _chkMakeUnrecogDecision.Checked;
            Modify();
        }

        /// <summary>
        /// Behaves the same as SettingsChanged but is kept as a separate handler for the
        /// localization combo box.
        /// </summary>
        private void OnLocalizationStrategyChanged(object sender, EventArgs e)
        {
            Modify();
        }

        /// <summary>
        /// Same as SettingsChanged, wired only to the detection strategy combo box.
        /// </summary>
        private void OnDetectionStrategyChanged(object sender, EventArgs e)
        {
            Modify();
        }
        #endregion
                
        #region Публичные свойства

        /// <summary>
        /// Получает флаг поддержки дефолтных значений.
        /// </summary>
        public override bool SupportsSetDefaults { get { return true; } }
        #endregion
    }
}
