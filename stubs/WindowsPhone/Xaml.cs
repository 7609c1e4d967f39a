// Stand-in for Silverlight's XAML reader: builds a page's or the application's element tree from
// its XAML resource, with the phone's (dark) theme resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Builds element trees from XAML resources embedded in the app's assembly, by reflection.
    /// Create reads a resource's x:Class and calls that type's parameterless constructor. Build
    /// creates the type that an element names, and Fill then sets its attributes, wires events to
    /// the component's methods, records x:Name entries and adds child elements recursively. Unlike
    /// Silverlight, a {Binding} is kept only as its text and a DataTemplate keeps its first child
    /// XElement unparsed. {StaticResource} is looked up only in the Theme table, not in the element
    /// tree's resource dictionaries.
    /// </summary>
    internal static class Xaml
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// The phone's theme resources that the app reads; the theme is dark.
        /// </summary>
        internal static readonly Dictionary<object, object> Theme = new Dictionary<object, object>
        {
            ["PhoneLightThemeVisibility"] = Visibility.Collapsed
        };

        internal static XElement Read(Assembly assembly, string name)
        {
            using (IO.Stream stream = assembly.GetManifestResourceStream(name))
            {
                return XElement.Load(stream);
            }
        }

        /// <summary>
        /// Creates the x:Class of the app's XAML file, as a navigation to it does.
        /// </summary>
        internal static object Create(string name)
        {
            Assembly app = Application.Current.GetType().Assembly;
            Type type = app.GetType(Read(app, name).Attribute(X + "Class").Value, true);
            return type.GetConstructor(Type.EmptyTypes).Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static object Build(XElement element, object component)
        {
            object created = Activator.CreateInstance(TypeOf(element.Name));
            Fill(created, element, component);
            return created;
        }

        /// <summary>
        /// The default xmlns maps to System.Windows.Controls and System.Windows, a clr-namespace
        /// xmlns to its namespace.
        /// </summary>
        private static Type TypeOf(XName name)
        {
            string ns = name.NamespaceName;
            string[] namespaces = ns == Presentation
                ? new[] { "System.Windows.Controls", "System.Windows" }
                : new[] { ns.Split(':', ';')[1] };
            return namespaces.Select(n => typeof(Xaml).Assembly.GetType(n + "." + name.LocalName)).First(t => t != null);
        }

        /// <summary>
        /// Sets the element's attributes on the target, wires its events to the component's
        /// methods, registers x:Name with the component and adds its child elements.
        /// </summary>
        internal static void Fill(object target, XElement element, object component)
        {
            if (target is DataTemplate template)
            {
                template.Content = element.Elements().First();
                return;
            }
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string value = attribute.Value;
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)target).Name = value;
                    ((FrameworkElement)component).Names[value] = target;
                    continue;
                }
                if (attribute.Name.Namespace != XNamespace.None)
                {
                    continue;
                }
                EventInfo handler = target.GetType().GetEvent(attribute.Name.LocalName);
                PropertyInfo property = target.GetType().GetProperty(attribute.Name.LocalName);
                if (handler != null)
                {
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, component, value));
                }
                else if (value.StartsWith("{Binding "))
                {
                    ((FrameworkElement)target).Bindings[property.Name] = value.Substring(9).TrimEnd('}');
                }
                else if (value.StartsWith("{StaticResource "))
                {
                    property?.SetValue(target, Theme[value.Substring(16).TrimEnd('}')]);
                }
                else if (property != null)
                {
                    property.SetValue(target, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, value) : value);
                }
            }
            foreach (XElement child in element.Elements())
            {
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 2)
                {
                    PropertyInfo property = target.GetType().GetProperty(parts[1]);
                    foreach (XElement item in child.Elements())
                    {
                        if (property.GetValue(target) is IList list)
                        {
                            list.Add(Build(item, component));
                        }
                        else
                        {
                            property.SetValue(target, Build(item, component));
                        }
                    }
                }
                else
                {
                    Add(target, Build(child, component));
                }
            }
        }

        private static void Add(object parent, object child)
        {
            ((FrameworkElement)child).Parent = (FrameworkElement)parent;
            if (parent is Panel panel)
            {
                panel.Children.Add((FrameworkElement)child);
            }
            else if (parent is ItemsControl items)
            {
                items.Items.Add(child);
            }
            else
            {
                ((ContentControl)parent).Content = child;
            }
        }
    }
}
