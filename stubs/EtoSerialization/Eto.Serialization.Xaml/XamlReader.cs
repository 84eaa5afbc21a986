// Stand-in for Eto.Serialization.Xaml's reader of .xeto markup (not served): a plain XAML reader. An element makes the
// Eto.Forms (or Eto.Drawing) type of its name; an attribute sets a property (through the type's converter), hands an
// event the root's method of that name, or binds a property to the data context ("{Binding Name}"); x:Name sets the
// root's property or field of that name; child elements go to the content property (a collection takes each, through
// its item type's conversion), "Type.Property" elements to that property.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Eto.Forms;

namespace Eto.Serialization.Xaml
{
  public static class XamlReader
  {
    const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

    /// <summary>Builds the instance from the markup embedded beside its type (its full name, then ".xeto").</summary>
    public static void Load<T>(T instance)
    {
      var type = instance.GetType();
      using (var stream = type.Assembly.GetManifestResourceStream(type.FullName + ".xeto"))
      {
        if (stream == null)
          throw new InvalidOperationException($"No markup \"{type.FullName}.xeto\" in {type.Assembly.GetName().Name}.");
        Apply(instance, XDocument.Load(stream).Root, instance);
      }
    }

    static void Apply(object target, XElement element, object root)
    {
      var type = target.GetType();
      foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
      {
        if (attribute.Name.Namespace == XamlNamespace)
        {
          if (attribute.Name.LocalName == "Name" && target != root)
            SetMember(root, attribute.Value, target);
          continue;
        }
        var name = attribute.Name.LocalName;
        var value = attribute.Value;
        var handler = type.GetEvent(name);
        if (handler != null)
        {
          var method = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?? throw new InvalidOperationException($"No method {value} for {type.Name}.{name}.");
          handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, method));
        }
        else if (value.StartsWith("{Binding ") && value.EndsWith("}") && target is IBindable bindable)
          bindable.BindDataContext<object>(name, value.Substring(9, value.Length - 10).Trim(), DualBindingMode.TwoWay);
        else
        {
          var property = type.GetProperty(name) ?? throw new InvalidOperationException($"{type.Name} has no property {name}.");
          try
          {
            property.SetValue(target, Convert(value, property.PropertyType));
          }
          catch (Exception e) when (!(e is InvalidOperationException) && !(e is TargetInvocationException))
          {
            throw new InvalidOperationException($"{type.Name}.{name}=\"{value}\": {e.Message}", e);
          }
        }
      }
      foreach (var child in element.Elements())
      {
        var dot = child.Name.LocalName.IndexOf('.');
        if (dot > 0)
        {
          var property = type.GetProperty(child.Name.LocalName.Substring(dot + 1));
          foreach (var item in child.Elements())
            Add(target, property, Create(item, root));
        }
        else
        {
          var content = type.GetCustomAttributes(typeof(ContentPropertyAttribute), true).OfType<ContentPropertyAttribute>().FirstOrDefault()
            ?? throw new InvalidOperationException($"{type.Name} takes no content.");
          Add(target, type.GetProperty(content.Name), Create(child, root));
        }
      }
    }

    static object Create(XElement element, object root)
    {
      var name = element.Name.LocalName;
      var type = typeof(Control).Assembly.GetType("Eto.Forms." + name) ?? typeof(Control).Assembly.GetType("Eto.Drawing." + name)
        ?? throw new InvalidOperationException($"No type {name}.");
      var instance = Activator.CreateInstance(type);
      Apply(instance, element, root);
      return instance;
    }

    /// <summary>Adds the item to a collection property, or sets the property to it.</summary>
    static void Add(object target, PropertyInfo property, object item)
    {
      if (property.GetValue(target) is IList list && !(item is string) && property.PropertyType != typeof(object))
      {
        var itemType = list.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.ICollection<>))?.GetGenericArguments()[0];
        list.Add(itemType == null || itemType.IsInstanceOfType(item) ? item : Implicit(item, itemType));
      }
      else
        property.SetValue(target, item);
    }

    static object Implicit(object value, Type to) =>
      to.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))?.Invoke(null, new[] { value })
        ?? throw new InvalidOperationException($"A {value.GetType().Name} can't go where a {to.Name} goes.");

    static object Convert(string value, Type type)
    {
      if (type == typeof(string))
        return value;
      if (type.IsEnum)
        return Enum.Parse(type, value);
      // System's converters (Eto's namespace has its own TypeDescriptor, which this namespace would find first).
      var converter = System.ComponentModel.TypeDescriptor.GetConverter(type);
      return converter.CanConvertFrom(typeof(string)) ? converter.ConvertFromInvariantString(value) : System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>Sets the root's property or field of that name (x:Name).</summary>
    static void SetMember(object root, string name, object value)
    {
      const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      var property = root.GetType().GetProperty(name, flags);
      if (property != null && property.CanWrite)
        property.SetValue(root, value);
      else
        root.GetType().GetField(name, flags)?.SetValue(root, value);
    }
  }
}
