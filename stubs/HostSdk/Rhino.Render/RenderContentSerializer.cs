// Stand-in for the host SDK's render content serializer: a plug-in's reader and writer of render content files of one
// extension. The registered ones are kept; the host hands them the files of their extension, and the contents a
// serializer reports for its files are the ones the host adds to the document.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderContentSerializer
  {
    /// <summary>The serializers the plug-ins registered.</summary>
    internal static readonly List<RenderContentSerializer> Registered = new List<RenderContentSerializer>();

    /// <summary>The contents reported for the files of the last load (deferred ones are only placeholders).</summary>
    internal readonly List<(RenderContent Content, string File, bool Deferred)> Reported = new List<(RenderContent, string, bool)>();

    public RenderContentSerializer(string fileExtension, RenderContentKind contentKind, bool canRead, bool canWrite)
    {
      FileExtension = fileExtension;
      ContentKind = contentKind;
    }

    /// <summary>The extension of the files it reads and writes (no dot).</summary>
    public string FileExtension { get; }

    public RenderContentKind ContentKind { get; }

    /// <summary>The plug-in that registered it.</summary>
    public Guid PlugInId { get; private set; }

    public void RegisterSerializer(Guid plugInId)
    {
      PlugInId = plugInId;
      if (!Registered.Contains(this))
        Registered.Add(this);
    }

    /// <summary>The content read from the file, for the host to add.</summary>
    public void ReportContentAndFile(RenderContent content, string pathToFile, int flags) => Reported.Add((content, pathToFile, false));

    /// <summary>A placeholder for a content the file will give when it is loaded later.</summary>
    public void ReportDeferredContentAndFile(RenderContent content, string pathToFile, int flags) => Reported.Add((content, pathToFile, true));

    public virtual bool Write(string pathToFile, RenderContent renderContent, CreatePreviewEventArgs previewArgs) => false;

    public virtual RenderContent Read(string pathToFile) => null;

    public virtual bool LoadMultiple(RhinoDoc doc, IEnumerable<string> file_names, RenderContentKind content_kind, LoadMultipleFlags flags) => false;

    public virtual bool CanLoadMultiple() => false;

    public virtual string EnglishDescription { get; set; }
  }
}
