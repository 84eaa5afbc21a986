// Stand-in for the host SDK's runtime data of a document: values plug-ins keep by key while it is open.
using System;
using System.Collections.Generic;

namespace Rhino
{
  public class RuntimeDocumentDataTable
  {
    readonly Dictionary<object, object> m_values = new Dictionary<object, object>();
    readonly RhinoDoc m_doc;

    internal RuntimeDocumentDataTable(RhinoDoc doc) { m_doc = doc; }

    /// <summary>The value kept under the key, made by the factory (with the document) the first time it is asked for.</summary>
    public T GetValue<T>(object key, Func<RhinoDoc, T> newT) where T : class
    {
      if (!m_values.TryGetValue(key, out var value))
        m_values[key] = value = newT(m_doc);
      return value as T;
    }

    public object GetValue(object key, Func<RhinoDoc, object> newT) => GetValue<object>(key, newT);

    public bool TryGetValue(object key, out object value) => m_values.TryGetValue(key, out value);

    /// <summary>The value kept under the key when it is a T; null otherwise.</summary>
    public T TryGetValue<T>(object key) where T : class => m_values.TryGetValue(key, out var value) ? value as T : null;

    public void Add(object key, object value) => m_values[key] = value;

    public bool Remove(object key) => m_values.Remove(key);
  }
}
