using Mallenom;
using Mallenom.Localization;
using Mallenom.Setup;
using Mallenom.Video;
using Mallenom.Video.Services;
using System.ComponentModel;
using System.Windows.Forms;

namespace Recar2.Core.FramePresets.UI {
    /// <summary>
    /// Контрол настройки источника изображения с пресетами
    /// </summary>
    /// <typeparam name="T">Тип IImageSource</typeparam>
    public class PresetImageSourceSetupControl<T> : CommonSetupControl 
        where T : class, IImageSource {
        /// <summary>
        /// Области локализации
        /// </summary>
        private static readonly LocalizationScope LocalizationScope =
            new LocalizationScope("Recar2.Core.FramePresets.UI.PresetVideoSourceSetupControl");
        /// <summary>
        /// Возвращает локализованную строку для указанного идентификатора
        /// </summary>
        /// <param name="stringId">Идентификатор строки</param>
        /// <param name="fallback">Запасная строка в случае, если не удалось найти локализованную строку</param>
        /// <returns>Локализованная строка</returns>
        private static string GetLocalizedString(string stringId, string fallback = null) =>
            Locale.Current.GetString(LocalizationScope + stringId, fallback);
        /// <summary>
        /// Компоненты формы
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Контрол для настройки пресетов
        /// </summary>
        private readonly PresetsSetupControl<T> _presetsSetupControl;
        /// <summary>
        /// Контрол оригинальной настройки
        /// </summary>
        private CommonSetupControl _originalSourceSetupControl;
        /// <summary>
        /// Инициализирует форму
        /// </summary>
        /// <param name="imageSource">Источник изображения</param>
        public PresetImageSourceSetupControl(PresetImageSource<T> imageSource) {
            // The image source is required because both tabs are built from it.
            Verify.Argument.IsNotNull(imageSource, nameof(imageSource));

            this.InitializeComponent();

            this.Text = GetLocalizedString("Title");
            _tpOriginalSetupControl.Text = GetLocalizedString("OriginalSetupControl");
            _tpPresets.Text = GetLocalizedString("Presets");
            
            // Created after InitializeComponent so the presets tab page already exists to host it.
            _presetsSetupControl = new PresetsSetupControl<T>(imageSource) {
                Dock = DockStyle.Fill
            };
            _tpPresets.Controls.Add(_presetsSetupControl);

            // Invoke reports whether the original source offers IConfigurationUI. The callback
            // stores whatever setup control that service creates.
            var hasConfigurationUI = imageSource.OriginalImageSource.Services.Invoke<IConfigurationUI>(svc => {
                _originalSourceSetupControl = svc.CreateSetupControl() as CommonSetupControl;
            });
            // The created control is used only if it is a CommonSetupControl. Otherwise the
            // original settings tab stays empty and the calls below pass it by.
            if (hasConfigurationUI && _originalSourceSetupControl is not null) {
                _originalSourceSetupControl.Dock = DockStyle.Fill;
                _tpOriginalSetupControl.Controls.Add(_originalSourceSetupControl);
            }
            // Edits in either child mark this control as modified, so the host knows there is
            // something to apply.
            _presetsSetupControl.Modified += OnModify;
            if (_originalSourceSetupControl is not null)
                _originalSourceSetupControl.Modified += OnModify;
        }
        /// <summary>
        /// Forwards a child's modification to this control's own modified state.
        /// </summary>
        private void OnModify(object sender, ValueModifiedEventArg e) => this.Modify();
        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
                // Detaches the handlers attached in the constructor so the children no longer call
                // back into this control.
                _presetsSetupControl.Modified -= OnModify;
                if (_originalSourceSetupControl is not null)
                    _originalSourceSetupControl.Modified -= OnModify;
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Вызывается после применения настройки.
        /// </summary>
        protected override void InternalAfterSetup() {
            base.InternalAfterSetup();
            // Each lifecycle step runs on this control first, then on the presets control, then on
            // the original control.
            _presetsSetupControl.AfterSetup();
            _originalSourceSetupControl?.AfterSetup();
        }
        /// <summary>
        /// Переносит вводимую конфигурацию в источник видео
        /// </summary>
        /// <returns>
        /// Значение <see langword="true" />, если передача выполнена успешно; значение <see langword="false" /> в противном случае
        /// </returns>
        protected override bool InternalApply() =>
            _presetsSetupControl.Apply() && (_originalSourceSetupControl?.Apply() ?? true);
        /// <summary>
        /// Вызывается перед применением настройки.
        /// </summary>
        protected override void InternalBeforeSetup() {
            base.InternalBeforeSetup();
            _presetsSetupControl.BeforeSetup();
            _originalSourceSetupControl?.BeforeSetup();
        }
        /// <summary>
        /// Вызывается, когда контрол теряет видимость
        /// </summary>
        protected override void InternalControlHide() {
            base.InternalControlHide();
            _presetsSetupControl.ControlHide();
            _originalSourceSetupControl?.ControlHide();
        }
        /// <summary>
        /// Вызывается, когда контрол становится видимым
        /// </summary>
        protected override void InternalControlShow() {
            base.InternalControlShow();
            _presetsSetupControl.ControlShow();
            _originalSourceSetupControl?.ControlShow();
        }
        /// <summary>
        /// Вызывается при установке настроек по умолчанию
        /// </summary>
        protected override void InternalSetDefaults() {
            base.InternalSetDefaults();
            // Defaults are reset on both tabs together, so presets and source settings never mix
            // old and default values.
            _presetsSetupControl.SetDefaults();
            _originalSourceSetupControl?.SetDefaults();
        }
        /// <summary>
        /// Перенос свойств объекта на изображения формы
        /// </summary>
        protected override void InternalUpdateControl() {
            base.InternalUpdateControl();
            // Refreshes both children from their sources after this control's own refresh.
            _presetsSetupControl.UpdateControl();
            _originalSourceSetupControl?.UpdateControl();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this._tcSettings = new System.Windows.Forms.TabControl();
            this._tpOriginalSetupControl = new System.Windows.Forms.TabPage();
            this._tpPresets = new System.Windows.Forms.TabPage();
            this._tcSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tcSettings
            // 
            this._tcSettings.Controls.Add(this._tpOriginalSetupControl);
            this._tcSettings.Controls.Add(this._tpPresets);
            this._tcSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tcSettings.Location = new System.Drawing.Point(0, 0);
            this._tcSettings.Name = "_tcSettings";
            this._tcSettings.SelectedIndex = 0;
            this._tcSettings.Size = new System.Drawing.Size(593, 455);
            this._tcSettings.TabIndex = 0;
            // 
            // _tpOriginalSetupControl
            // 
            this._tpOriginalSetupControl.Location = new System.Drawing.Point(4, 22);
            this._tpOriginalSetupControl.Name = "_tpOriginalSetupControl";
            this._tpOriginalSetupControl.Padding = new System.Windows.Forms.Padding(3);
            this._tpOriginalSetupControl.Size = new System.Drawing.Size(585, 429);
            this._tpOriginalSetupControl.TabIndex = 0;
            this._tpOriginalSetupControl.Text = "//SetupControl//";
            this._tpOriginalSetupControl.UseVisualStyleBackColor = true;
            // 
            // _tpPresets
            // 
            this._tpPresets.Location = new System.Drawing.Point(4, 22);
            this._tpPresets.Name = "_tpPresets";
            this._tpPresets.Padding = new System.Windows.Forms.Padding(3);
            this._tpPresets.Size = new System.Drawing.Size(572, 733);
            this._tpPresets.TabIndex = 1;
            this._tpPresets.Text = "//Presets//";
            this._tpPresets.UseVisualStyleBackColor = true;
            // 
            // PresetVideoSourceSetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._tcSettings);
            this.Name = "PresetVideoSourceSetupControl";
            this.Size = new System.Drawing.Size(593, 455);
            this._tcSettings.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl _tcSettings;
        private System.Windows.Forms.TabPage _tpOriginalSetupControl;
        private System.Windows.Forms.TabPage _tpPresets;
    }
}
