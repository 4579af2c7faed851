// Stand-in for the host's renderer: an Eto platform that shows dialogs on standard output and
// takes their clicks, one line at a time, from standard input. Eto.Forms itself is the real package.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Eto;
using Eto.Forms;

namespace Rhino.UI
{
    public class ConsolePlatform : Platform
    {
        public override string ID => "console";

        public ConsolePlatform()
        {
            foreach (var type in new[] { typeof(Application), typeof(Dialog), typeof(Panel), typeof(TableLayout),
                                         typeof(Label), typeof(Button), typeof(CheckBox), typeof(RadioButton) })
            {
                var handler = type.GetNestedType("IHandler");
                Add(handler, () => DispatchProxy.Create(handler, typeof(ConsoleHandler)));
            }
        }

        /// <summary>Sets up Eto's application with this platform, as the host does at its start.</summary>
        public static void Start()
        {
            if (Application.Instance == null) new Application(new ConsolePlatform());
        }
    }

    /// <summary>
    /// One handler for every widget: it keeps each property that is set and gives it back.
    /// </summary>
    public class ConsoleHandler : DispatchProxy
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        bool m_closed;

        Widget Widget => m_values.TryGetValue("Widget", out var w) ? (Widget)w : null;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var name = method.Name;
            if (name.StartsWith("set_") && args.Length == 1)
            {
                m_values[name.Substring(4)] = args[0];
                return null;
            }
            if (name.StartsWith("get_") && args.Length == 0)
            {
                var key = name.Substring(4);
                if (m_values.TryGetValue(key, out var value)) return value;
                if (key == "Enabled" || key == "Visible" || key == "RecurseToChildren") return true;
                if (key == "VisualControls") return (Widget as Container)?.Controls ?? Enumerable.Empty<Control>();
            }
            else if (name == "Close") m_closed = true;
            else if (name == "ShowModal") ShowModal((Dialog)Widget);
            // Methods not handled above do nothing and return the default value here, unlike a
            // real Eto platform's handlers, which build and drive native controls.
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }

        void ShowModal(Dialog dialog)
        {
            m_closed = false;
            while (!m_closed)
            {
                var controls = Walk(dialog).ToList();
                Console.WriteLine("== " + dialog.Title + " ==");
                foreach (var control in controls)
                {
                    var text = control switch
                    {
                        Label label => label.Text,
                        RadioButton radio => (radio.Checked ? "(*) " : "( ) ") + radio.Text,
                        CheckBox check => (check.Checked == true ? "[x] " : "[ ] ") + check.Text,
                        Button button => "<" + button.Text + ">",
                        _ => null
                    };
                    if (text != null) Console.WriteLine(text + (control.Enabled ? "" : " (disabled)"));
                }
                var line = Console.In.ReadLine()?.Trim();
                // Returning here skips Close, unlike Eto's ShowModal, which blocks until the
                // dialog is closed.
                if (line == null) return; // the end of input closes the window
                var target = line.Length == 0 ? dialog.DefaultButton
                    : line.Equals("Esc", StringComparison.OrdinalIgnoreCase) ? dialog.AbortButton
                    : controls.FirstOrDefault(c => c.Enabled && c is TextControl t && !(c is Label) && string.Equals(t.Text, line, StringComparison.OrdinalIgnoreCase));
                switch (target)
                {
                    case Button button: button.PerformClick(); break;
                    case CheckBox check: check.Checked = check.Checked != true; break;
                    case RadioButton radio: Select(radio); break;
                    default: Console.WriteLine($"\"{line}\" is not a control."); break;
                }
            }
        }

        static void Select(RadioButton radio)
        {
            foreach (var sibling in radio.Parent.Controls.OfType<RadioButton>()) sibling.Checked = sibling == radio;
            var callback = (RadioButton.ICallback)((ICallbackSource)radio).Callback;
            callback.OnCheckedChanged(radio, EventArgs.Empty);
        }

        static IEnumerable<Control> Walk(Control control)
        {
            yield return control;
            if (control is Container container)
                foreach (var child in container.Controls.SelectMany(Walk)) yield return child;
        }
    }
}
