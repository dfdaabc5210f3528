// Stand-in for the outside Mallenom framework: setup pages and the dialogs that host them, only the
// members Recar2 calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mallenom.Setup
{
    /// <summary>A setup page: a control that shows a configuration and writes it back on Apply.</summary>
    public interface ISetupControl : IDisposable
    {
        string Text { get; }

        bool SupportsSetDefaults { get; }

        /// <summary>Shows the configuration's current values.</summary>
        void UpdateControl();

        /// <summary>Writes the shown values to the configuration; false when they are not valid.</summary>
        bool Apply();

        /// <summary>Shows the default values (not applied yet).</summary>
        void SetDefaults();
    }

    /// <summary>What a setup dialog ended with and whether it changed the configuration.</summary>
    public struct SetupResult
    {
        public SetupResult(DialogResult dialogResult, bool applied)
        {
            DialogResult = dialogResult;
            Applied = applied;
        }

        public DialogResult DialogResult { get; }

        public bool Applied { get; }
    }

    /// <summary>
    /// A dialog with one setup page, or a tab per page, and OK, Cancel, Apply and (when a page
    /// supports it) Defaults buttons; OK and Apply apply every page.
    /// </summary>
    public class SetupForm : Form
    {
        private readonly ISetupControl[] _setupControls;

        public SetupForm(IEnumerable<ISetupControl> setupControls)
        {
            Verify.Argument.IsNotNull(setupControls, nameof(setupControls));
            _setupControls = setupControls.ToArray();

            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            var pages = _setupControls.Cast<Control>().ToArray();
            var size = pages.Aggregate(new Size(300, 200), (s, p) => new Size(Math.Max(s.Width, p.Width), Math.Max(s.Height, p.Height)));
            Control content;
            if (pages.Length == 1)
            {
                content = pages[0];
                Text = pages[0].Text;
            }
            else
            {
                var tabs = new TabControl();
                foreach (var page in pages)
                {
                    var tab = new TabPage(page.Text) { Padding = new Padding(3) };
                    page.Dock = DockStyle.Fill;
                    tab.Controls.Add(page);
                    tabs.TabPages.Add(tab);
                }
                content = tabs;
            }
            content.Dock = DockStyle.Fill;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
            ApplyButton = new Button { Name = "applyButton", Text = "Apply", AutoSize = true };
            ApplyButton.Click += (s, e) => ApplyAll();
            var cancel = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
            var ok = new Button { Name = "okButton", Text = "OK", AutoSize = true };
            ok.Click += (s, e) =>
            {
                if (ApplyAll()) DialogResult = DialogResult.OK;
            };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ApplyButton);
            buttons.Controls.Add(ok);
            if (_setupControls.Any(c => c.SupportsSetDefaults))
            {
                var defaults = new Button { Name = "defaultsButton", Text = "Defaults", AutoSize = true };
                defaults.Click += (s, e) => Array.ForEach(_setupControls.Where(c => c.SupportsSetDefaults).ToArray(), c => c.SetDefaults());
                buttons.Controls.Add(defaults);
            }
            Controls.Add(content);
            Controls.Add(buttons);
            // The page area is the largest page's own size (with the tab headers and the pages'
            // padding where there are tabs); the button bar takes its own height below it. Sized on
            // load, when a font that the caller sets has taken effect.
            Load += (s, e) =>
            {
                var tabsFrame = content is TabControl tabControl ? tabControl.Size - tabControl.DisplayRectangle.Size + tabControl.TabPages[0].Padding.Size : Size.Empty;
                ClientSize = size + tabsFrame + new Size(0, buttons.PreferredSize.Height);
            };
            AcceptButton = ok;
            CancelButton = cancel;

            foreach (var setupControl in _setupControls) setupControl.UpdateControl();
        }

        public IReadOnlyList<ISetupControl> SetupControls => _setupControls;

        protected Button ApplyButton { get; }

        /// <summary>Applies every page; stops at the first page whose values are not valid.</summary>
        public bool ApplyAll() => _setupControls.All(c => c.Apply());

        /// <summary>The pages are disposed with the form, as its children (disposing one again does nothing).</summary>
        protected override void Dispose(bool disposing) => base.Dispose(disposing);
    }
}
