// Stand-in for the maker's UiKit library: plain objects that the host clicks and prints.
namespace MelsaNex.UiKit
{
    public static class UiKit
    {
        public static Dictionary<string, UiScope> Scopes { get; } = new();
        public static UiScope CreateScope(string id) => Scopes[id] = new UiScope();
        public static void Ready() { foreach (var scope in Scopes.Values) scope.MakeReady(); }
    }

    public class UiScope
    {
        private bool _ready;
        private Action<UiScope>? _waiting;
        public Native.NativeUi Native { get; } = new();
        public Custom.CustomUi Custom { get; } = new();
        public void WhenReady(Action<UiScope> action) { if (_ready) action(this); else _waiting += action; }
        internal void MakeReady() { _ready = true; _waiting?.Invoke(this); }
    }
}

namespace MelsaNex.UiKit.Native
{
    public class NativeUi { public TopBar TopBar { get; } = new(); }

    public class TopBar
    {
        public List<TopBarButtonHandle> Buttons { get; } = new();

        public TopBarButtonHandle AddIconButton(string icon, string tooltip, Action onClick, int order)
        {
            Buttons.Add(new(tooltip, onClick));
            return Buttons[^1];
        }
    }

    public class TopBarButtonHandle(string tooltip, Action onClick)
    {
        public string Tooltip { get; private set; } = tooltip;
        public bool Visible { get; private set; } = true;
        public void SetTooltip(string text) => Tooltip = text;
        public void SetVisible(bool visible) => Visible = visible;
        public void Click() => onClick();
    }
}

namespace MelsaNex.UiKit.Custom
{
    public class CustomUi
    {
        public List<UiWindow> Open { get; } = new();
        public UiWindow Window(Action<UiWindow> build) { var window = new UiWindow(this); build(window); Open.Add(window); return window; }
    }

    public class UiWindow(CustomUi ui)
    {
        private string _title = "";
        private Action? _onClose;
        public UiBody Body { get; } = new();
        public UiWindow Title(string title) { _title = title; return this; }
        public UiWindow Size(float width, float height) => this;
        public UiWindow Position(float x, float y) => this;
        public UiWindow Draggable() => this;
        public UiWindow Closable() => this;
        public UiWindow OnClose(Action action) { _onClose = action; return this; }
        public void Close() { ui.Open.Remove(this); _onClose?.Invoke(); }
        public override string ToString() => string.Join(Environment.NewLine, Body.Items.Prepend($"== {_title} =="));
    }

    public class UiBody
    {
        public List<object> Items { get; } = new();
        public UiText Paragraph(string text) => Add(new UiText { Value = text });
        public UiToggle Toggle(string label, bool value, Action<bool> onChange) => Add(new UiToggle(label, value, onChange));
        public void Separator() => Items.Add("--");
        public UiButton Button(string label, Action onClick) => Add(new UiButton(label, onClick));
        private T Add<T>(T item) where T : notnull { Items.Add(item); return item; }
    }

    public class UiText { public string Value { get; set; } = ""; public override string ToString() => Value; }

    public class UiToggle(string label, bool value, Action<bool> onChange)
    {
        public void Set(bool on) { value = on; onChange(on); }
        public override string ToString() => $"[{(value ? "x" : " ")}] {label}";
    }

    public class UiButton(string label, Action onClick)
    {
        public bool Active { get; private set; } = true;
        public void Interactable(bool active) => Active = active;
        public void Click() { if (Active) onClick(); }
        public override string ToString() => $"<{label}>" + (Active ? "" : " (inactive)");
    }
}
