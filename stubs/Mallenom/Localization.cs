// Stand-in for the outside Mallenom framework: localization, only the members Recar2 calls, written
// from its callers. A scope "A.B.C" finds its strings in the manifest resource "A.B.C.resources"
// (a .resx compiled in with that logical name) of any loaded assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;

namespace Mallenom.Localization
{
    /// <summary>A named group of strings; scope + "Id" is the full id "Scope.Id".</summary>
    public sealed class LocalizationScope
    {
        public LocalizationScope(string name)
        {
            Verify.Argument.IsNeitherNullNorWhitespace(name, nameof(name));
            Name = name;
        }

        public string Name { get; }

        public string GetFullStringId(string stringId) => Name + "." + stringId;

        public static string operator +(LocalizationScope scope, string stringId) => scope.GetFullStringId(stringId);

        public override string ToString() => Name;
    }

    /// <summary>A string looked up when it is shown, so it follows the current locale.</summary>
    public sealed class LocalizedString
    {
        public LocalizedString(string stringId, string fallback)
        {
            StringId = stringId;
            Fallback = fallback;
        }

        public string StringId { get; }

        public string Fallback { get; }

        public override string ToString() => Locale.Current.GetString(StringId, Fallback);
    }

    /// <summary>Looks strings up by their full id in the resources of the loaded assemblies.</summary>
    public sealed class Locale
    {
        private readonly Dictionary<string, ResourceManager> _managers = new Dictionary<string, ResourceManager>();

        public Locale(CultureInfo culture) => Culture = culture;

        public static Locale Current { get; set; } = new Locale(CultureInfo.CurrentUICulture);

        public CultureInfo Culture { get; }

        /// <summary>The string of the id; the fallback (or, without one, the id) when none is found.</summary>
        public string GetString(string fullStringId, string fallback = null)
        {
            var dot = fullStringId?.LastIndexOf('.') ?? -1;
            if (dot > 0)
            {
                var text = GetManager(fullStringId.Substring(0, dot))?.GetString(fullStringId.Substring(dot + 1), Culture);
                if (text != null) return text;
            }
            return fallback ?? fullStringId;
        }

        private ResourceManager GetManager(string scope)
        {
            lock (_managers)
            {
                if (!_managers.TryGetValue(scope, out var manager))
                {
                    var assembly = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => !a.IsDynamic)
                        .FirstOrDefault(a => a.GetManifestResourceNames().Contains(scope + ".resources"));
                    manager = assembly == null ? null : new ResourceManager(scope, assembly);
                    _managers.Add(scope, manager);
                }
                return manager;
            }
        }
    }
}

namespace Mallenom.Localization.WinForms
{
    public static class LocalizationExtensions
    {
        /// <summary>
        /// Replaces every text of the form "%Id%" in the control, its children and its tool strip
        /// items with the string Id of the scope.
        /// </summary>
        public static void Localize(this Control control, LocalizationScope scope)
        {
            Verify.Argument.IsNotNull(control, nameof(control));
            Verify.Argument.IsNotNull(scope, nameof(scope));

            control.Text = Translate(control.Text, scope);
            foreach (Control child in control.Controls) child.Localize(scope);
            if (control is ToolStrip strip) Localize(strip.Items, scope);
        }

        public static void SetLocalizedToolTip(this ToolTip toolTip, Control control, LocalizationScope scope, string stringId) =>
            toolTip.SetToolTip(control, Locale.Current.GetString(scope + stringId));

        public static void SetLocalizedToolTip(this ToolTip toolTip, Control control, string fullStringId) =>
            toolTip.SetToolTip(control, Locale.Current.GetString(fullStringId));

        private static void Localize(ToolStripItemCollection items, LocalizationScope scope)
        {
            foreach (ToolStripItem item in items)
            {
                item.Text = Translate(item.Text, scope);
                if (item is ToolStripDropDownItem dropDown) Localize(dropDown.DropDownItems, scope);
            }
        }

        private static string Translate(string text, LocalizationScope scope) =>
            text != null && text.Length > 2 && text[0] == '%' && text[text.Length - 1] == '%'
                ? Locale.Current.GetString(scope + text.Substring(1, text.Length - 2), text.Substring(1, text.Length - 2))
                : text;
    }
}
