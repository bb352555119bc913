// Part of the stand-in device: the text screen. It walks what is on top (a page, modal or popup)
// and writes one line per visible control, keeping the controls for the typed commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace SmartAccount.Host
{
    /// <summary>One control on the screen: a view, a toolbar item, or a list row.</summary>
    public sealed class Control
    {
        public Element Element;
        public string Kind;
        public string Name;
        public string Text;
        public string Display;
        public ListView List;
        public Cell Cell;
        public int Group;
        public int Row;
        public int Number;
    }

    internal sealed class Screen
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly Dictionary<object, string> names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
        private readonly HashSet<object> scanned = new HashSet<object>(ReferenceEqualityComparer.Instance);

        public readonly List<Control> Controls = new List<Control>();

        public string Text => text.ToString();

        public void Line(string line) => text.AppendLine(line);

        /// <summary>Writes a page: its title, its toolbar (with those of the pages holding it) and
        /// its visible controls.</summary>
        public void Page(Page page, string what)
        {
            Line("== " + what + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title) + " ==");
            var items = new List<ToolbarItem>();
            for (Element e = page; e is Page p; e = e.Parent)
            {
                Names(p);
                items.AddRange(p.ToolbarItems);
                if (e.Parent is FlyoutPage flyout && flyout.Detail == e)
                {
                    Line("drawer: closed");
                }
            }
            if (items.Count > 0)
            {
                var labels = items.Select(i => string.IsNullOrEmpty(i.Text) ? NameOf(i) ?? Source(i.IconImageSource) : i.Text).ToList();
                for (int i = 0; i < items.Count; i++)
                {
                    Controls.Add(new Control { Element = items[i], Kind = "toolbar", Name = NameOf(items[i]), Text = items[i].Text, Display = labels[i] });
                }
                Line("toolbar: " + string.Join(" ", labels.Select(l => "[" + l + "]")));
            }
            if (page is ContentPage content && content.Content != null)
            {
                Walk(content.Content, "", null);
            }
        }

        private void Walk(Element element, string indent, List<string> rowTexts)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            Names(element);
            string name = NameOf(element);
            string kind = null, value = null, display = null;
            switch (element)
            {
                case Label label:
                    kind = "label";
                    value = label.Text ?? label.FormattedText?.ToString() ?? "";
                    display = value;
                    break;
                case Entry entry:
                    kind = "entry";
                    value = entry.Text ?? "";
                    display = Quote(entry.IsPassword ? new string('*', value.Length) : value) + Hint(entry.Placeholder);
                    break;
                case Editor editor:
                    kind = "editor";
                    value = editor.Text ?? "";
                    display = Quote(value) + Hint(editor.Placeholder);
                    break;
                case SearchBar search:
                    kind = "search";
                    value = search.Text ?? "";
                    display = Quote(value) + Hint(search.Placeholder);
                    break;
                case Button button:
                    kind = "button";
                    value = string.IsNullOrEmpty(button.Text) ? null : button.Text;
                    display = value ?? "(" + Source(button.ImageSource) + ")";
                    break;
                case ImageButton imageButton:
                    kind = "imagebutton";
                    display = Source(imageButton.Source);
                    break;
                case Image image when Tappable(image):
                    kind = "image";
                    display = Source(image.Source);
                    break;
                case Picker picker:
                    kind = "picker";
                    value = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    display = (value == "" ? "(" + (picker.Title ?? "none") + ")" : value)
                        + " [" + string.Join("|", picker.Items) + "]";
                    break;
                case DatePicker date:
                    kind = "date";
                    value = date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    display = value;
                    break;
                case TimePicker time:
                    kind = "time";
                    value = time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
                    display = value;
                    break;
                case CheckBox check:
                    kind = "check";
                    display = check.IsChecked ? "on" : "off";
                    break;
                case Switch toggle:
                    kind = "switch";
                    display = toggle.IsToggled ? "on" : "off";
                    break;
                case RadioButton radio:
                    kind = "radio";
                    value = radio.Content?.ToString();
                    display = (radio.IsChecked ? "on" : "off") + (value == null ? "" : " " + value);
                    break;
                case ListView list:
                    List(list, name, indent);
                    return;
            }
            if (kind == "label" && value == "" && name == null)
            {
                return;
            }
            if (kind != null)
            {
                Controls.Add(new Control { Element = element, Kind = kind, Name = name, Text = value, Display = display });
                if (rowTexts != null)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        rowTexts.Add(value);
                    }
                    else if (kind != "label")
                    {
                        rowTexts.Add("[" + (name ?? kind) + (string.IsNullOrEmpty(display) ? "" : " " + display) + "]");
                    }
                }
                else
                {
                    bool disabled = element is VisualElement ve && !ve.IsEnabled;
                    Line(indent + kind + (name == null ? "" : " " + name) + ": " + display
                        + (disabled ? " [disabled]" : "") + (kind != "image" && Tappable(element) ? " [tap]" : ""));
                }
                return;
            }
            string inner = indent;
            if (Tappable(element) && rowTexts == null)
            {
                Controls.Add(new Control { Element = element, Kind = "tap", Name = name });
                Line(indent + "tap" + (name == null ? "" : " " + name) + ":");
                inner = indent + "  ";
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, inner, rowTexts);
            }
        }

        private void List(ListView list, string name, string indent)
        {
            Controls.Add(new Control { Element = list, Kind = "list", Name = name });
            var templated = (ITemplatedItemsList<Cell>)list.TemplatedItems;
            int rows = 0;
            var lines = new List<string>();
            if (list.Header is View header)
            {
                Walk(header, indent, null);
            }
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    lines.Add(indent + "  group: " + string.Join(" | ", CellTexts(group.HeaderContent)));
                    for (int i = 0; i < group.Count; i++)
                    {
                        Row(list, group[i], g, i, ++rows, indent + "    ", lines);
                    }
                }
            }
            else
            {
                for (int i = 0; i < templated.Count; i++)
                {
                    Row(list, templated[i], 0, i, ++rows, indent + "  ", lines);
                }
            }
            Line(indent + "list" + (name == null ? "" : " " + name) + ": " + rows + " rows");
            foreach (var line in lines)
            {
                text.AppendLine(line);
            }
            if (list.Footer is View footer)
            {
                Walk(footer, indent, null);
            }
        }

        private void Row(ListView list, Cell cell, int group, int index, int number, string indent, List<string> lines)
        {
            int first = Controls.Count;
            Controls.Add(null);
            var texts = CellTexts(cell);
            string joined = string.Join(" | ", texts);
            Controls[first] = new Control { Element = cell, Kind = "row", List = list, Cell = cell, Group = group, Row = index, Number = number, Text = joined };
            for (int i = first + 1; i < Controls.Count; i++)
            {
                Controls[i].List = list;
                Controls[i].Cell = cell;
                Controls[i].Group = group;
                Controls[i].Row = index;
                Controls[i].Number = number;
            }
            lines.Add(indent + "row " + number + ": " + joined);
        }

        private List<string> CellTexts(Cell cell)
        {
            var texts = new List<string>();
            switch (cell)
            {
                case null:
                    break;
                case TextCell textCell:
                    texts.Add(textCell.Text);
                    if (!string.IsNullOrEmpty(textCell.Detail))
                    {
                        texts.Add(textCell.Detail);
                    }
                    break;
                case SwitchCell switchCell:
                    texts.Add(switchCell.Text + " " + (switchCell.On ? "on" : "off"));
                    break;
                case EntryCell entryCell:
                    texts.Add(entryCell.Label + " " + Quote(entryCell.Text));
                    break;
                case ViewCell viewCell when viewCell.View != null:
                    Names(viewCell);
                    Walk(viewCell.View, "", texts);
                    break;
            }
            return texts;
        }

        private static bool Tappable(Element element) =>
            element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case FontImageSource font:
                    return "glyph " + font.Glyph;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return source == null ? "no image" : "image";
            }
        }

        private static string Quote(string value) => "\"" + value + "\"";

        private static string Hint(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : " (" + placeholder + ")";

        /// <summary>Learns the x:Name of elements: the fields of the app's own classes (XAML and
        /// code-built pages and views alike) that hold them.</summary>
        private void Names(Element owner)
        {
            if (owner.GetType().Assembly == typeof(Element).Assembly || !scanned.Add(owner))
            {
                return;
            }
            for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(BindableObject).IsAssignableFrom(field.FieldType) && field.GetValue(owner) is object value && !names.ContainsKey(value))
                    {
                        names[value] = field.Name;
                    }
                }
            }
        }

        public string NameOf(Element element)
        {
            if (names.TryGetValue(element, out var name))
            {
                return name;
            }
            if (!string.IsNullOrEmpty(element.StyleId))
            {
                return element.StyleId;
            }
            return element is VisualElement visual && !string.IsNullOrEmpty(visual.AutomationId) ? visual.AutomationId : null;
        }
    }
}
