// Stands in for Xamarin.Forms.Xaml: builds a page from its embedded .xaml at run time.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public enum XamlCompilationOptions
    {
        Skip = 1,
        Compile = 2,
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; }
    }

    public static class Extensions
    {
        static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var assembly = callingType.Assembly;
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
            {
                var root = XDocument.Load(assembly.GetManifestResourceStream(name)).Root;
                if ((string)root.Attribute(x + "Class") == callingType.FullName)
                {
                    Build(root, view, view, assembly);
                    break;
                }
            }
            return view;
        }

        static void Build(XElement node, object target, object root, Assembly local)
        {
            var type = target.GetType();
            // Attributes with a dot in the name, such as attached properties, are skipped, unlike
            // Xamarin.Forms, which sets them.
            foreach (var attribute in node.Attributes().Where(a => !a.IsNamespaceDeclaration && !a.Name.LocalName.Contains(".")))
            {
                if (attribute.Name == x + "Name")
                {
                    ((Element)root).NameScope[attribute.Value] = target;
                    root.GetType().GetField(attribute.Value, Members)?.SetValue(root, target);
                    continue;
                }
                if (attribute.Name.Namespace != XNamespace.None)
                    continue;
                var handler = type.GetEvent(attribute.Name.LocalName);
                if (handler != null)
                {
                    var method = root.GetType().GetMethod(attribute.Value, Members);
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, method));
                    continue;
                }
                var property = type.GetProperty(attribute.Name.LocalName);
                if (property == null || !property.CanWrite)
                    continue;
                // A value in braces goes to a markup extension whose ProvideValue gets null for
                // its service provider, unlike Xamarin.Forms, which supplies one.
                if (!attribute.Value.StartsWith("{"))
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
                else if (Extension(attribute.Value, node, local) is IMarkupExtension extension)
                    property.SetValue(target, extension.ProvideValue(null));
            }
            foreach (var child in node.Elements())
            {
                if (child.Name.LocalName.EndsWith(".ToolbarItems"))
                {
                    foreach (var item in child.Elements())
                        ((Page)target).ToolbarItems.Add((ToolbarItem)Create(item, root, local));
                    continue;
                }
                // Property elements other than ToolbarItems, and elements whose type is not found,
                // are dropped silently, where Xamarin.Forms sets the former and throws a
                // XamlParseException for the latter.
                var created = child.Name.LocalName.Contains(".") ? null : Create(child, root, local);
                if (created == null)
                    continue;
                var content = type.GetProperty(type.GetCustomAttribute<ContentPropertyAttribute>().Name);
                if (content.GetValue(target) is IList list)
                    list.Add(created);
                else
                    content.SetValue(target, created);
            }
        }

        static object Create(XElement node, object root, Assembly local)
        {
            var type = Resolve(node.Name.Namespace, node.Name.LocalName, local);
            if (type == null)
                return null;
            var created = Activator.CreateInstance(type, true);
            Build(node, created, root, local);
            return created;
        }

        static object Extension(string markup, XElement node, Assembly local)
        {
            var parts = markup.Trim('{', '}').Split(new[] { ' ' }, 2);
            var name = parts[0].Split(':');
            var ns = name.Length > 1 ? node.GetNamespaceOfPrefix(name[0]) : node.GetDefaultNamespace();
            var type = Resolve(ns, name.Last() + "Extension", local) ?? Resolve(ns, name.Last(), local);
            if (type == null)
                return null;
            var extension = Activator.CreateInstance(type, true);
            foreach (var argument in parts.Length > 1 ? parts[1].Split(',') : new string[0])
            {
                var pair = argument.Split(new[] { '=' }, 2);
                var property = pair.Length > 1 ? type.GetProperty(pair[0].Trim()) : type.GetProperty(type.GetCustomAttribute<ContentPropertyAttribute>().Name);
                property.SetValue(extension, Convert(pair.Last().Trim(), property.PropertyType));
            }
            return extension;
        }

        static Type Resolve(XNamespace ns, string name, Assembly local)
        {
            if (!ns.NamespaceName.StartsWith("clr-namespace:"))
                return typeof(Element).Assembly.GetType("Xamarin.Forms." + name);
            var parts = ns.NamespaceName.Substring(14).Split(';');
            var assembly = parts.Length > 1 ? Assembly.Load(parts[1].Substring(9)) : local;
            return assembly.GetType(parts[0] + "." + name);
        }

        /// <summary>
        /// Only strings, enums, implicit string conversions and invariant-culture ChangeType are
        /// tried; TypeConverter attributes, which Xamarin.Forms uses for values such as colours,
        /// are not consulted.
        /// </summary>
        static object Convert(string value, Type type)
        {
            if (type.IsAssignableFrom(typeof(string)))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value);
            var conversion = type.GetMethod("op_Implicit", new[] { typeof(string) });
            if (conversion != null)
                return conversion.Invoke(null, new object[] { value });
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
