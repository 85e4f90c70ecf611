// Stands in for Silverlight's XAML parser: System.Windows.Markup.XamlReader and the loader behind
// Application.LoadComponent. Elements of the presentation namespace and of clr-namespace prefixes
// become objects; attributes set properties or hook the root object's methods to events; child
// elements fill the content property or collection; Type.Property elements set properties, attached
// ones through the owner's Set method; x:Name goes into the root's name scope. StaticResource and
// {Binding Path, Source={StaticResource K}} are read once. What only lays out or styles (Grid.Row,
// Margin, Style, theme resources, ElementName bindings) is passed over.
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    public static class XamlReader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly string[] PresentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media",
            "System.Windows.Media.Imaging", "System.Windows.Ink", "System.Windows.Input"
        };

        public static object Load(string xaml)
        {
            return Load(xaml, null);
        }

        /// <summary>Builds the XAML onto the component, or onto a new root object when there is none.</summary>
        internal static object Load(string xaml, object component)
        {
            XElement root = XElement.Parse(xaml);
            object target = component ?? Activator.CreateInstance(TypeOf(root.Name));
            return Build(root, target, target);
        }

        private static object Build(XElement element, object target, object root)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None || name.Contains('.'))
                {
                    continue;
                }
                EventInfo handler = type.GetEvent(name);
                PropertyInfo property = type.GetProperty(name);
                // An attribute that names neither an event nor a writable property, or whose value
                // converts to null, is skipped silently here, where Silverlight's parser throws a
                // XamlParseException for an unknown attribute.
                if (handler != null)
                {
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, attribute.Value));
                }
                else if (property != null && property.CanWrite && Value(attribute.Value, property.PropertyType) is object value)
                {
                    property.SetValue(target, value);
                }
            }
            if (element.Attribute(X + "Name") is XAttribute xName && root is FrameworkElement scope)
            {
                scope.names[xName.Value] = target;
            }
            foreach (XElement child in element.Elements())
            {
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 1)
                {
                    Fill(target, type.GetProperty("Children") ?? type.GetProperty("Items") ?? type.GetProperty("Content"), child, root);
                    continue;
                }
                Type owner = TypeOf(child.Name.Namespace + parts[0]);
                if (!owner.IsInstanceOfType(target))
                {
                    XElement value = child.Elements().First();
                    owner.GetMethod("Set" + parts[1]).Invoke(null, new[] { target, Build(value, Activator.CreateInstance(TypeOf(value.Name)), root) });
                    continue;
                }
                PropertyInfo property = type.GetProperty(parts[1]);
                foreach (XElement value in property == null ? Enumerable.Empty<XElement>() : child.Elements())
                {
                    Fill(target, property, value, root);
                }
            }
            return target;
        }

        /// <summary>Sets the property to the child's object, or adds it to the collection it holds.</summary>
        private static void Fill(object target, PropertyInfo property, XElement child, object root)
        {
            object value = Build(child, Activator.CreateInstance(TypeOf(child.Name)), root);
            if (value is FrameworkElement element)
            {
                element.Parent = target as FrameworkElement;
            }
            object collection = property == null ? target : property.GetValue(target);
            if (property != null && property.PropertyType.IsInstanceOfType(value))
            {
                property.SetValue(target, value);
            }
            else if (collection is IDictionary dictionary)
            {
                dictionary.Add((string)child.Attribute(X + "Key"), value);
            }
            else
            {
                ((IList)collection).Add(value);
            }
        }

        private static Type TypeOf(XName name)
        {
            string ns = name.NamespaceName;
            string[] candidates = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : PresentationNamespaces;
            return candidates.SelectMany(c => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c + "." + name.LocalName)))
                .FirstOrDefault(t => t != null) ?? throw new InvalidOperationException("XAML: no type for " + name);
        }

        /// <summary>The attribute's text as a value of the type; null for what is passed over.</summary>
        private static object Value(string text, Type type)
        {
            Match markup = Regex.Match(text, @"^\{(?:StaticResource (\w+)|Binding (?:Path=)?([\w.]+), Source=\{StaticResource (\w+)\})\}$");
            if (text.StartsWith("{"))
            {
                Application.Current.Resources.TryGetValue(markup.Groups[1].Value + markup.Groups[3].Value, out object resource);
                foreach (string part in markup.Groups[2].Success && resource != null ? markup.Groups[2].Value.Split('.') : new string[0])
                {
                    resource = resource.GetType().GetProperty(part).GetValue(resource);
                }
                return resource;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Color) || type == typeof(Brush))
            {
                Color color = text.StartsWith("#") ? ParseColor(text) : (Color)typeof(Colors).GetProperty(text).GetValue(null);
                return type == typeof(Color) ? color : new SolidColorBrush(color);
            }
            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            // A Point or Rect part that does not parse becomes 0 here, while Silverlight's parser
            // rejects such text with an exception.
            double[] n = text.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0).ToArray();
            if (type == typeof(Point))
            {
                return new Point(n[0], n[1]);
            }
            if (type == typeof(Rect))
            {
                return new Rect(n[0], n[1], n[2], n[3]);
            }
            return type == typeof(object) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>#AARRGGBB, or #RRGGBB for an opaque colour.</summary>
        private static Color ParseColor(string text)
        {
            uint argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            if (text.Length == 7)
            {
                argb |= 0xFF000000;
            }
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
